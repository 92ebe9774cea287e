/*
 * Defines a record that the Realm database can store, holding driver, vehicle, position, event
 * time and the outcome of sending it and replicating it. Every property reads and writes the
 * database when the object is managed, and a private backing field when it is not. While
 * unmanaged, each assignment also raises a property-changed notification. The nested helper builds
 * fresh instances, moves the backing-field values into the database once the object becomes
 * managed, and reports the key value. Values set before the object is added live only in the
 * fields until CopyToRealm runs.
 */
using System;
using System.Reflection;
using Realms;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// The Woven attribute ties this class to the nested RealmHelper. Preserve with AllMembers
    /// keeps every member from being stripped by the linker, because Realm reaches them by name.
    /// </summary>
    [Woven(typeof(RealmHelper))]
    [Preserve(AllMembers = true)]
    public class LogInicioFimViagemFretamento : RealmObject, ILogAntt, ILogAnttReplicacao, IReflectableType
    {
        /// <summary>
        /// Each new instance gets its own GUID text as the key, so two records created in a row
        /// never share a key unless one is overwritten.
        /// </summary>
        private string _IdLogDispositivo = Guid.NewGuid().ToString();
        /// <summary>
        /// The fields below hold values only while the object is unmanaged. After the object
        /// becomes managed, the getters skip them, and CopyToRealm is the only code here that reads
        /// them again.
        /// </summary>
        private bool _Atualizacao;
        private string _NomeMotorista;
        private bool _SincronizadoAntt;
        private bool _SincronizadoReplicacao;
        private string _CodigoAutorizacao;
        private string _CPFMotorista;
        private string _MatriculaMotorista;
        private string _PlacaVeiculo;
        private string _CnpjServico;
        private int _TipoRegistroViagem;
        private int _SentidoLinha;
        private double _Latitude;
        private double _Longitude;
        private double _Pdop;
        /// <summary>
        /// Stamped with the current UTC time at construction, so a record built and never given an
        /// event time still carries its creation moment.
        /// </summary>
        private DateTimeOffset _DataHoraEvento = DateTimeOffset.UtcNow;
        private string _Imei;
        private string _GuidSessao;
        private int _RespostaAnttCodigo;
        private string _RespostaAnttMensagem;
        private string _RespostaAnttId;
        private string _RespostaAnttErros;
        private string _StackTrace;
        /// <summary>
        /// Starts at default(DateTimeOffset), not at the current time, so an unsent record holds
        /// that minimum value until it is set.
        /// </summary>
        private DateTimeOffset _DataHoraEnvioAntt;
        private bool _ReplicacaoHabilitada;
        private string _ExceptionType;
        private string _ExceptionMessage;

        #region Properties

        /// <summary>
        /// The key is written with SetStringValueUnique when managed, which differs from the plain
        /// string setter the other text properties use.
        /// </summary>
        [PrimaryKey, Preserve]
        [WovenProperty()]
        public string IdLogDispositivo { get { if (IsManaged) { return GetStringValue("IdLogDispositivo"); } return _IdLogDispositivo; } set { if (IsManaged) { SetStringValueUnique("IdLogDispositivo", value); } else { _IdLogDispositivo = value; RaisePropertyChanged("IdLogDispositivo"); } } }

        /// <summary>
        /// The same branch repeats in every property: the database accessor when IsManaged is true,
        /// otherwise the field plus a RaisePropertyChanged call with the property's own name.
        /// </summary>
        [Preserve]
        [WovenProperty()]
        public bool Atualizacao { get { if (IsManaged) { return GetBooleanValue("Atualizacao"); } return _Atualizacao; } set { if (IsManaged) { SetBooleanValue("Atualizacao", value); } else { _Atualizacao = value; RaisePropertyChanged("Atualizacao"); } } }

        [Preserve]
        [WovenProperty()]
        public string NomeMotorista { get { if (IsManaged) { return GetStringValue("NomeMotorista"); } return _NomeMotorista; } set { if (IsManaged) { SetStringValue("NomeMotorista", value); } else { _NomeMotorista = value; RaisePropertyChanged("NomeMotorista"); } } }

        [Preserve]
        [WovenProperty()]
        public bool SincronizadoAntt { get { if (IsManaged) { return GetBooleanValue("SincronizadoAntt"); } return _SincronizadoAntt; } set { if (IsManaged) { SetBooleanValue("SincronizadoAntt", value); } else { _SincronizadoAntt = value; RaisePropertyChanged("SincronizadoAntt"); } } }

        [Preserve]
        [WovenProperty()]
        public bool SincronizadoReplicacao { get { if (IsManaged) { return GetBooleanValue("SincronizadoReplicacao"); } return _SincronizadoReplicacao; } set { if (IsManaged) { SetBooleanValue("SincronizadoReplicacao", value); } else { _SincronizadoReplicacao = value; RaisePropertyChanged("SincronizadoReplicacao"); } } }

        [Preserve]
        [WovenProperty()]
        public string CodigoAutorizacao { get { if (IsManaged) { return GetStringValue("CodigoAutorizacao"); } return _CodigoAutorizacao; } set { if (IsManaged) { SetStringValue("CodigoAutorizacao", value); } else { _CodigoAutorizacao = value; RaisePropertyChanged("CodigoAutorizacao"); } } }

        [Preserve]
        [WovenProperty()]
        public string CPFMotorista { get { if (IsManaged) { return GetStringValue("CPFMotorista"); } return _CPFMotorista; } set { if (IsManaged) { SetStringValue("CPFMotorista", value); } else { _CPFMotorista = value; RaisePropertyChanged("CPFMotorista"); } } }

        [Preserve]
        [WovenProperty()]
        public string MatriculaMotorista { get { if (IsManaged) { return GetStringValue("MatriculaMotorista"); } return _MatriculaMotorista; } set { if (IsManaged) { SetStringValue("MatriculaMotorista", value); } else { _MatriculaMotorista = value; RaisePropertyChanged("MatriculaMotorista"); } } }

        [Preserve]
        [WovenProperty()]
        public string PlacaVeiculo { get { if (IsManaged) { return GetStringValue("PlacaVeiculo"); } return _PlacaVeiculo; } set { if (IsManaged) { SetStringValue("PlacaVeiculo", value); } else { _PlacaVeiculo = value; RaisePropertyChanged("PlacaVeiculo"); } } }

        [Preserve]
        [WovenProperty()]
        public string CnpjServico { get { if (IsManaged) { return GetStringValue("CnpjServico"); } return _CnpjServico; } set { if (IsManaged) { SetStringValue("CnpjServico", value); } else { _CnpjServico = value; RaisePropertyChanged("CnpjServico"); } } }

        /// <summary>
        /// Realm stores integers through GetRealmIntegerValue, so the result is cast back to int on
        /// read, and the setter passes the int through SetRealmIntegerValue.
        /// </summary>
        [Preserve]
        [WovenProperty()]
        public int TipoRegistroViagem { get { if (IsManaged) { return (int)GetRealmIntegerValue<int>("TipoRegistroViagem"); } return _TipoRegistroViagem; } set { if (IsManaged) { SetRealmIntegerValue<int>("TipoRegistroViagem", value); } else { _TipoRegistroViagem = value; RaisePropertyChanged("TipoRegistroViagem"); } } }

        [Preserve]
        [WovenProperty()]
        public int SentidoLinha { get { if (IsManaged) { return (int)GetRealmIntegerValue<int>("SentidoLinha"); } return _SentidoLinha; } set { if (IsManaged) { SetRealmIntegerValue<int>("SentidoLinha", value); } else { _SentidoLinha = value; RaisePropertyChanged("SentidoLinha"); } } }

        [Preserve]
        [WovenProperty()]
        public double Latitude { get { if (IsManaged) { return GetDoubleValue("Latitude"); } return _Latitude; } set { if (IsManaged) { SetDoubleValue("Latitude", value); } else { _Latitude = value; RaisePropertyChanged("Latitude"); } } }

        [Preserve]
        [WovenProperty()]
        public double Longitude { get { if (IsManaged) { return GetDoubleValue("Longitude"); } return _Longitude; } set { if (IsManaged) { SetDoubleValue("Longitude", value); } else { _Longitude = value; RaisePropertyChanged("Longitude"); } } }

        [Preserve]
        [WovenProperty()]
        public double Pdop { get { if (IsManaged) { return GetDoubleValue("Pdop"); } return _Pdop; } set { if (IsManaged) { SetDoubleValue("Pdop", value); } else { _Pdop = value; RaisePropertyChanged("Pdop"); } } }

        /// <summary>
        /// Once managed, this returns the stored value, not the construction-time default held in
        /// _DataHoraEvento.
        /// </summary>
        [Preserve]
        [WovenProperty()]
        public DateTimeOffset DataHoraEvento { get { if (IsManaged) { return GetDateTimeOffsetValue("DataHoraEvento"); } return _DataHoraEvento; } set { if (IsManaged) { SetDateTimeOffsetValue("DataHoraEvento", value); } else { _DataHoraEvento = value; RaisePropertyChanged("DataHoraEvento"); } } }

        [Preserve]
        [WovenProperty()]
        public string Imei { get { if (IsManaged) { return GetStringValue("Imei"); } return _Imei; } set { if (IsManaged) { SetStringValue("Imei", value); } else { _Imei = value; RaisePropertyChanged("Imei"); } } }

        [Preserve]
        [WovenProperty()]
        public string GuidSessao { get { if (IsManaged) { return GetStringValue("GuidSessao"); } return _GuidSessao; } set { if (IsManaged) { SetStringValue("GuidSessao", value); } else { _GuidSessao = value; RaisePropertyChanged("GuidSessao"); } } }

        [Preserve]
        [WovenProperty()]
        public int RespostaAnttCodigo { get { if (IsManaged) { return (int)GetRealmIntegerValue<int>("RespostaAnttCodigo"); } return _RespostaAnttCodigo; } set { if (IsManaged) { SetRealmIntegerValue<int>("RespostaAnttCodigo", value); } else { _RespostaAnttCodigo = value; RaisePropertyChanged("RespostaAnttCodigo"); } } }

        [Preserve]
        [WovenProperty()]
        public string RespostaAnttMensagem { get { if (IsManaged) { return GetStringValue("RespostaAnttMensagem"); } return _RespostaAnttMensagem; } set { if (IsManaged) { SetStringValue("RespostaAnttMensagem", value); } else { _RespostaAnttMensagem = value; RaisePropertyChanged("RespostaAnttMensagem"); } } }

        [Preserve]
        [WovenProperty()]
        public string RespostaAnttId { get { if (IsManaged) { return GetStringValue("RespostaAnttId"); } return _RespostaAnttId; } set { if (IsManaged) { SetStringValue("RespostaAnttId", value); } else { _RespostaAnttId = value; RaisePropertyChanged("RespostaAnttId"); } } }

        [Preserve]
        [WovenProperty()]
        public string RespostaAnttErros { get { if (IsManaged) { return GetStringValue("RespostaAnttErros"); } return _RespostaAnttErros; } set { if (IsManaged) { SetStringValue("RespostaAnttErros", value); } else { _RespostaAnttErros = value; RaisePropertyChanged("RespostaAnttErros"); } } }

        [Preserve]
        [WovenProperty()]
        public string StackTrace { get { if (IsManaged) { return GetStringValue("StackTrace"); } return _StackTrace; } set { if (IsManaged) { SetStringValue("StackTrace", value); } else { _StackTrace = value; RaisePropertyChanged("StackTrace"); } } }

        /// <summary>
        /// CopyToRealm always copies this value, even when it is still default(DateTimeOffset).
        /// </summary>
        [Preserve]
        [WovenProperty()]
        public DateTimeOffset DataHoraEnvioAntt { get { if (IsManaged) { return GetDateTimeOffsetValue("DataHoraEnvioAntt"); } return _DataHoraEnvioAntt; } set { if (IsManaged) { SetDateTimeOffsetValue("DataHoraEnvioAntt", value); } else { _DataHoraEnvioAntt = value; RaisePropertyChanged("DataHoraEnvioAntt"); } } }

        [Preserve]
        [WovenProperty()]
        public bool ReplicacaoHabilitada { get { if (IsManaged) { return GetBooleanValue("ReplicacaoHabilitada"); } return _ReplicacaoHabilitada; } set { if (IsManaged) { SetBooleanValue("ReplicacaoHabilitada", value); } else { _ReplicacaoHabilitada = value; RaisePropertyChanged("ReplicacaoHabilitada"); } } }

        [Preserve]
        [WovenProperty()]
        public string ExceptionType { get { if (IsManaged) { return GetStringValue("ExceptionType"); } return _ExceptionType; } set { if (IsManaged) { SetStringValue("ExceptionType", value); } else { _ExceptionType = value; RaisePropertyChanged("ExceptionType"); } } }

        [Preserve]
        [WovenProperty()]
        public string ExceptionMessage { get { if (IsManaged) { return GetStringValue("ExceptionMessage"); } return _ExceptionMessage; } set { if (IsManaged) { SetStringValue("ExceptionMessage", value); } else { _ExceptionMessage = value; RaisePropertyChanged("ExceptionMessage"); } } }

        #endregion

        /// <summary>
        /// This parameterless constructor is what CreateInstance calls, and Preserve keeps it for
        /// that call.
        /// </summary>
        [Preserve]
        public LogInicioFimViagemFretamento()
        {
        }

        /// <summary>
        /// Answers reflection requests with whatever TypeInfoHelper gives for this exact type,
        /// rather than the runtime default.
        /// </summary>
        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<LogInicioFimViagemFretamento>();
        }

        /// <summary>
        /// Realm reaches this helper through the Woven attribute to create, populate and key
        /// instances of the outer class. Because it is nested, it can read the private backing
        /// fields directly.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            /// <summary>
            /// Returns a new unmanaged instance, so its key is a fresh GUID and DataHoraEvento is
            /// the current time.
            /// </summary>
            public RealmObject CreateInstance()
            {
                return new LogInicioFimViagemFretamento();
            }

            /// <summary>
            /// Each assignment goes through a property setter, so it writes to the database only if
            /// the instance is already managed. If it is not, the value just goes back into its own
            /// field. With skipDefaults, fields still at their type default (false, null, 0 or 0d)
            /// are not written, and the stored value stays as it is. IdLogDispositivo is not copied
            /// here.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // Throws InvalidCastException if Realm passes an object of any other type.
                var typedInstance = (LogInicioFimViagemFretamento)instance;
                // For example, with skipDefaults true and _Atualizacao false, nothing is written.
                // With skipDefaults false, false is written and overwrites any stored true.
                if ((!skipDefaults || typedInstance._Atualizacao != false)) typedInstance.Atualizacao = typedInstance._Atualizacao;
                if ((!skipDefaults || typedInstance._NomeMotorista != null)) typedInstance.NomeMotorista = typedInstance._NomeMotorista;
                if ((!skipDefaults || typedInstance._SincronizadoAntt != false)) typedInstance.SincronizadoAntt = typedInstance._SincronizadoAntt;
                if ((!skipDefaults || typedInstance._SincronizadoReplicacao != false)) typedInstance.SincronizadoReplicacao = typedInstance._SincronizadoReplicacao;
                if ((!skipDefaults || typedInstance._CodigoAutorizacao != null)) typedInstance.CodigoAutorizacao = typedInstance._CodigoAutorizacao;
                if ((!skipDefaults || typedInstance._CPFMotorista != null)) typedInstance.CPFMotorista = typedInstance._CPFMotorista;
                if ((!skipDefaults || typedInstance._MatriculaMotorista != null)) typedInstance.MatriculaMotorista = typedInstance._MatriculaMotorista;
                if ((!skipDefaults || typedInstance._PlacaVeiculo != null)) typedInstance.PlacaVeiculo = typedInstance._PlacaVeiculo;
                if ((!skipDefaults || typedInstance._CnpjServico != null)) typedInstance.CnpjServico = typedInstance._CnpjServico;
                if ((!skipDefaults || typedInstance._TipoRegistroViagem != 0)) typedInstance.TipoRegistroViagem = typedInstance._TipoRegistroViagem;
                if ((!skipDefaults || typedInstance._SentidoLinha != 0)) typedInstance.SentidoLinha = typedInstance._SentidoLinha;
                if ((!skipDefaults || typedInstance._Latitude != 0d)) typedInstance.Latitude = typedInstance._Latitude;
                if ((!skipDefaults || typedInstance._Longitude != 0d)) typedInstance.Longitude = typedInstance._Longitude;
                if ((!skipDefaults || typedInstance._Pdop != 0d)) typedInstance.Pdop = typedInstance._Pdop;
                // There is no default check here, so the event time is always written; it already
                // holds the construction time unless changed.
                typedInstance.DataHoraEvento = typedInstance._DataHoraEvento;
                if ((!skipDefaults || typedInstance._Imei != null)) typedInstance.Imei = typedInstance._Imei;
                if ((!skipDefaults || typedInstance._GuidSessao != null)) typedInstance.GuidSessao = typedInstance._GuidSessao;
                if ((!skipDefaults || typedInstance._RespostaAnttCodigo != 0)) typedInstance.RespostaAnttCodigo = typedInstance._RespostaAnttCodigo;
                if ((!skipDefaults || typedInstance._RespostaAnttMensagem != null)) typedInstance.RespostaAnttMensagem = typedInstance._RespostaAnttMensagem;
                if ((!skipDefaults || typedInstance._RespostaAnttId != null)) typedInstance.RespostaAnttId = typedInstance._RespostaAnttId;
                if ((!skipDefaults || typedInstance._RespostaAnttErros != null)) typedInstance.RespostaAnttErros = typedInstance._RespostaAnttErros;
                if ((!skipDefaults || typedInstance._StackTrace != null)) typedInstance.StackTrace = typedInstance._StackTrace;
                // Also unconditional: with skipDefaults true and a never-set send time,
                // default(DateTimeOffset) still replaces whatever was stored before.
                typedInstance.DataHoraEnvioAntt = typedInstance._DataHoraEnvioAntt;
                if ((!skipDefaults || typedInstance._ReplicacaoHabilitada != false)) typedInstance.ReplicacaoHabilitada = typedInstance._ReplicacaoHabilitada;
                if ((!skipDefaults || typedInstance._ExceptionType != null)) typedInstance.ExceptionType = typedInstance._ExceptionType;
                if ((!skipDefaults || typedInstance._ExceptionMessage != null)) typedInstance.ExceptionMessage = typedInstance._ExceptionMessage;
            }

            /// <summary>
            /// Reads the key through the property, so it returns the stored value if the instance
            /// is managed and the backing-field GUID if it is not.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (LogInicioFimViagemFretamento)instance;
                value = typedInstance.IdLogDispositivo;
                // Returns true for every instance, because this type always declares
                // IdLogDispositivo as its key, even if its value is null.
                return true;
            }

        }
    }
}
