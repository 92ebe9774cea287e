/*
 * Keeps session state for the Resumo module. IpPorta, Veiculo, Motorista and AccessToken pass
 * straight through to the injected user session service. DadosTempoReal and the
 * CarregarDadosServidor flag are cached in fields and mirrored in local storage under fixed keys.
 * The constructor calls LoadData, so storage is read before any member is used. Setters write the
 * field and storage together, and CleanData wipes both keys and reloads.
 */
using System;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class SessionService : ISessionService
    {
        
        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly ILocalStorageService _localStorageService;


        private const string DadosTempoRealKey = "dados_tempo_real_key";
        private const string CarregarDadosServidorKey = "carregar__dados_servidor_key";


        private DadosTempoReal _dadosTempoReal;
        private bool _carregarDadosServidor;


        public string IpPorta => _userSessionService.IpPorta;
        public DadosTempoReal DadosTempoReal => _dadosTempoReal;
        public bool CarregarDadosServidor => _carregarDadosServidor;

        public  VeiculoWrapper Veiculo => _userSessionService.Veiculo;
        public  MotoristaWrapper Motorista => _userSessionService.Motorista;
        public  string AccessToken => _userSessionService.AccessToken;
       

        public SessionService(
            ILocalStorageService localStorageService,
            IOpAssistUserSessionService userSessionService)
        {
           
            _userSessionService = userSessionService;
            _localStorageService = localStorageService;
            

            LoadData();
        }

        private void LoadData()
        {
            // A missing or empty entry makes GetValue return null, so a new DadosTempoReal is used
            // and the field is never null after loading.
            _dadosTempoReal = GetValue<DadosTempoReal>(DadosTempoRealKey) ?? new DadosTempoReal();

            // Defaults to true when no flag was stored; a stored "False" written by
            // DadosCarregados parses back to false.
            _carregarDadosServidor = true;
            var value = _localStorageService[CarregarDadosServidorKey];
            if (!string.IsNullOrEmpty(value))
            {
                _carregarDadosServidor = Convert.ToBoolean(value);
            }
        }

        public void DadosCarregados()
        {
            // bool.ToString() writes "False", the text that Convert.ToBoolean reads back in
            // LoadData.
            _localStorageService[CarregarDadosServidorKey] = false.ToString();
            _carregarDadosServidor = false;
        }





        public void SetDadosTempoReal(DadosTempoReal value)
        {
            SetValue(ref _dadosTempoReal, DadosTempoRealKey, value);
        }


        private void SetValue(ref string property, string key, string value)
        {
            property = value;
            _localStorageService[key] = value;
        }

        private void SetValue<T>(ref T property, string key, T value)
        {
            property = value;
            
            // A null value clears the storage entry instead of serializing it, so the next
            // LoadData substitutes a new DadosTempoReal.
            if (value == null)
                _localStorageService[key] = null;
            else
                _localStorageService[key] = JsonConvert.SerializeObject(value);
        }


        private T GetValue<T>(string key)
        {
            var value = _localStorageService[key];
            if (!string.IsNullOrEmpty(value))
            {
                return JsonConvert.DeserializeObject<T>(value);
            }

            return default(T);
        }


        private string GetValue(string key)
        {
            return _localStorageService[key];
        }


        public void CleanData()
        {
            _localStorageService[DadosTempoRealKey] = null;
            _localStorageService[CarregarDadosServidorKey] = null;

            // Reloading after clearing resets the fields to their defaults: a new DadosTempoReal,
            // and the flag set back to true.
            LoadData();
        }

       
    }
}
