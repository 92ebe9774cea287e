/*
 * Tracks which step of device setup the user has reached and reads session data through
 * IOpAssistUserSessionService. The step is a SessionState kept in memory and persisted in local
 * storage as an integer string. Each setter stores its data and then advances the step: IpPorta
 * leads to CnpjEmpresa, CnpjEmpresa to ConfigInicial, download complete to Motorista, and a driver
 * to Operacao when the AVL is connected or to Veiculo otherwise. A vehicle leads to Operacao, and
 * an ended session returns to Motorista.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Configuracao
{
    public class SessionService : ISessionService
    {
        readonly ILocalStorageService _localStorageService;
        readonly IOpAssistUserSessionService _userSessionService;
        /// <summary>
        /// Local storage key under which the numeric step is saved; LoadData and SetSessionState
        /// must use the same key to round-trip.
        /// </summary>
        public const string SessionStateKey = "config_session_state_key";

        /// <summary>
        /// Holds the enum's default value until a stored step is loaded or a setter runs.
        /// </summary>
        private SessionState _sessionState;

        public SessionState SessionState => _sessionState;

        public string IpPorta => _userSessionService.IpPorta;

        public string CnpjEmpresa => _userSessionService.CnpjEmpresa;

        public MotoristaWrapper Motorista => _userSessionService.Motorista;

        public MotoristaWrapper MotoristaAnterior => _userSessionService.MotoristaAnterior;

        public VeiculoWrapper Veiculo => _userSessionService.Veiculo;

        public VeiculoWrapper VeiculoAnterior => _userSessionService.VeiculoAnterior;

        public string SerialAvl => _userSessionService.SerialAVL;

        public bool IsAvlConectado => _userSessionService.AvlConectado;

        public DateTimeOffset? DataAtualizacaoVeiculo => _userSessionService.DataAtualizacaoVeiculo;

        public DateTimeOffset? DataAtualizacaoMotorista => _userSessionService.DataAtualizacaoMotorista;

        public SessionService(ILocalStorageService localStorageService, IOpAssistUserSessionService userSessionService)
        {
            _localStorageService = localStorageService;
            _userSessionService = userSessionService;
            // Restores the persisted step so that a new instance resumes where the previous one
            // stopped.
            LoadData();
        }

        void LoadData()
        {
            var state = _localStorageService[SessionStateKey];

            if (!string.IsNullOrEmpty(state))
            {
                // A stored "3" becomes (SessionState)3. A missing or empty value leaves the
                // default. A non-numeric value makes Convert.ToInt16 throw a FormatException from
                // the constructor.
                _sessionState = (SessionState)Convert.ToInt16(state);
            }
        }

        public void SetIpPorta(string value)
        {
            _userSessionService.SetIpPorta(value);
            SetSessionState(SessionState.CnpjEmpresa);
        }

        public void SetCnpjEmpresa(string value)
        {
            _userSessionService.SetCnpjEmpresa(value);
            SetSessionState(SessionState.ConfigInicial);
        }

        /// <summary>
        /// With saveState false, the driver is replaced without moving the setup step.
        /// </summary>
        public void SetMotorista(MotoristaWrapper value, bool saveState = true)
        {
            _userSessionService.SetMotorista(value);

            if (saveState)
            {
                if (_userSessionService.AvlConectado)
                {
                    SetSessionState(SessionState.Operacao);
                }
                else
                {
                    SetSessionState(SessionState.Veiculo);
                }
            }
        }

        public void SetVeiculo(VeiculoWrapper value, bool saveState = true)
        {
            _userSessionService.SetVeiculo(value);
            // The AVL serial always follows the chosen vehicle, so a null value here fails on
            // value.SerialAvl.
            _userSessionService.SetSerialAVL(value.SerialAvl);

            if (saveState)
            {
                SetSessionState(SessionState.Operacao);
            }
        }

        public void SetDownloadComplete()
        {
            this.SetSessionState(SessionState.Motorista);
        }
        
        public void SetSessionEnded()
        {
            // Ending a session and finishing the download both send the flow back to driver
            // selection.
            this.SetSessionState(SessionState.Motorista);
        }

        private void SetSessionState(SessionState state)
        {
            _sessionState = state;
            // The enum is saved as its integer text, which is the form LoadData parses back.
            _localStorageService[SessionStateKey] = ((int)state).ToString();
        }
    }
}
