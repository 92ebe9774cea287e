/*
 * Opens and closes a driver's work session on the server. CreateUserSession first closes the
 * previous driver's session if that driver differs from the current one, and it requires the
 * current driver's matricula. It then sends the session request; if the request throws, it falls
 * back to a local response built from the matricula alone. It records the start time and registers
 * the driver with the AVL when one is connected. FinishUserSession records the end time and sends
 * the close request, ignoring any failure.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    public class UserServerSessionService : BaseService, IUserServerSessionService
    {
        readonly IOpAssistUserSessionService _userSessionService;
        readonly IConfiguracaoSharedService _configuracaoSharedService;

        /// <summary>
        /// The base service receives the session's IpPorta as it is when this instance is built; a
        /// later IpPorta change does not reach this instance.
        /// </summary>
        public UserServerSessionService(IOpAssistUserSessionService userSessionService, IConfiguracaoSharedService configuracaoSharedService) : base(userSessionService.IpPorta)
        {
            _userSessionService = userSessionService;
            _configuracaoSharedService = configuracaoSharedService;

        }

        public async Task CreateUserSession()
        {
            // Examples: previous "123" and current "456" close the session of "123"; equal
            // matriculas close nothing; a null current driver compares as null, so the previous
            // session is closed.
            if (this._userSessionService.MotoristaAnterior?.Matricula != null)
            {
                if (_userSessionService.MotoristaAnterior.Matricula != _userSessionService.Motorista?.Matricula)
                {
                    await FinishUserSession(_userSessionService.MotoristaAnterior.Matricula);
                }
            }

            if (string.IsNullOrEmpty(_userSessionService.Motorista.Matricula))
                throw new ArgumentNullException("A matricula não pode ser nula");

            UserSessionResponse response = null;

            try
            {
                // envia a sessao para o servidor
                response = await Api.CreateUserSessionAsync(this._userSessionService.AccessToken, this._userSessionService.AppType, this.GetUserSessionRequest(_userSessionService.Motorista.Matricula));
            }
            catch (Exception)
            {
                // cria sessao falsa apenas com a matricula
                response = this.CreateFakeSession(_userSessionService.Motorista.Matricula);
            }

            // The start time is recorded whether the server accepted the session or the local
            // fallback was used.
            _userSessionService.SetHoraInicioSessao();
            
            try
            {
                // A failure while registering the AVL user is swallowed and does not stop session
                // creation.
                if(_userSessionService.AvlConectado){
                    _configuracaoSharedService.RegisterAVLUser(_userSessionService.Motorista.Matricula);
                }
            }
            catch{}

            if (_userSessionService.Motorista == null)
            {
                _userSessionService.SetMotorista(new MotoristaWrapper
                {
                    Codigo = response.Id,
                    Cpf = response.Cpf,
                    Matricula = response.Identificador,
                    Nome = response.Nome
                });
            }
        }

        async Task FinishUserSession(string matricula)
        {
            try
            {
                // The end time is set before the request, so it is recorded even when the close
                // call fails; all exceptions here are discarded.
                _userSessionService.SetHoraFimSessao();

               await Api.CloseUserSessionAsync( 
                    this._userSessionService.AccessToken,
                                          this._userSessionService.AppType,
                                          this.GetUserSessionRequest(matricula)
                                        );
            }

            catch
            {
            }
        }

        public async Task FinishUserSession()
        {
            await FinishUserSession(_userSessionService.Motorista.Matricula);
        }

        /// <summary>
        /// Builds the payload shared by open and close. It carries the given matricula, the
        /// operation code converted with Convert.ToInt16, the AVL serial and the device id from the
        /// session.
        /// </summary>
        UserSessionRequest GetUserSessionRequest(string matricula)
        {
            return new UserSessionRequest
            {
                MatriculaMotorista = matricula,
                CodigoOperacao = Convert.ToInt16(_userSessionService.IdOperacao),
                AvlId = _userSessionService.SerialAVL,
                TabletId = _userSessionService.DeviceId,
            };
        }

        /// <summary>
        /// The fallback response has no Id, so a driver built from it gets the default Codigo, an
        /// empty CPF and the resource's placeholder name.
        /// </summary>
        UserSessionResponse CreateFakeSession(string matricula)
        {
            return new UserSessionResponse
            {
                Identificador = matricula,
                Cpf = string.Empty,
                Nome = Configuracao.ConfiguracaoResource.FakeSessionUserName,
            };
        }
    }
}
