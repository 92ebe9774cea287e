using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// The configuration screens and checks the modules reach through the app.
    /// </summary>
    public interface IConfiguracaoSharedService
    {
        Task OpenChangeMotorista(string matricula = null);

        Task OpenChangeVeiculo();

        Task OpenAdicionarLinha();

        Task OpenQrcodeReader();

        bool PossuiChat();

        bool PossuiNavegador();

        void RegisterAVLUser(string matricula);

        bool VincularDeviceAvl(int operacaoId);

        Task EfetuarVinculoDeviceAvl(int operacaoId);

        Task MacroFinalizada();
    }
}
