/*
 * Contract to fetch a MotoristaWrapper by matricula and to write one back through Update.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IMotoristaService
    {
        MotoristaWrapper Get(string matricula);

        void Update(MotoristaWrapper motorista);
    }
}
