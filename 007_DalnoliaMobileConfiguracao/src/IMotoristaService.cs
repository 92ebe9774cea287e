using Dalnolia.Mobile.LocalStorage;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Dalnolia.Mobile.Extension;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Looks up and updates a driver by registration.
    /// </summary>
    public interface IMotoristaService
    {
        MotoristaWrapper Get(string matricula);

        void Update(MotoristaWrapper motorista);
    }
}
