/*
 * Defines a Realm-persisted ticket record with a generated string key, fields for issue data,
 * route, fare and passenger, and a read-only issue timestamp. That timestamp is computed from
 * DataEmissao and HoraEmissao each time it is read and has no setter.
 */
using Realms;
using Realms.Schema;
using System;
using Dalnolia.Mobile.Base;

namespace Dalnolia.Mobile.Triip 
{
    public class Bilhete : RealmObject
    {
        /// <summary>
        /// The initializer gives every instance created in code a new GUID string as its key,
        /// unless it is overwritten before the object is added to a realm.
        /// </summary>
        [PrimaryKey]
        [PreserveAttribute]
        public string Codigo { get; set; } = Guid.NewGuid().ToString();

        [PreserveAttribute]
        public int IdentificadorBilhete { get; set; }
        [PreserveAttribute]
        public string NumBilheteEmbarque { get; set; }
        [PreserveAttribute]
        public DateTimeOffset DataEmissao { get; set; }
	    [PreserveAttribute]	    
        public string NumSerie { get; set; }
        [PreserveAttribute]	    
        public string HoraEmissao { get; set; }
        [PreserveAttribute]	    
        public string Linha { get; set; }
        [PreserveAttribute]
   	    public int? Origem { get; set; }    
        [PreserveAttribute]
   	    public int? Destino { get; set; }
        [PreserveAttribute]
   	    public double? Tarifa { get; set; }
        [PreserveAttribute]
   	    public double? PerDesconto { get; set; }
        [PreserveAttribute]
   	    public double? ValorTotal { get; set; }
        [PreserveAttribute]
   	    public int? MotivoDesconto { get; set; }
        [PreserveAttribute]
   	    public string Poltrona { get; set; }
        [PreserveAttribute]
   	    public string NomePassageiro { get; set; }
        [PreserveAttribute]
   	    public string DocPassageiro { get; set; }
        [PreserveAttribute]
   	    public string CpfPassageiro { get; set; }
        [PreserveAttribute]
   	    public string CelularPassageiro { get; set; }

        /// <summary>
        /// Takes the date part of DataEmissao and adds HoraEmissao parsed exactly as hh:mm:ss. For
        /// example, "10:05:30" gives that day at 10:05:30. Null or empty text returns
        /// DateTime.MinValue. Text in any other format makes ParseExact throw a FormatException.
        /// </summary>
        public DateTime DataHoraEmissao
        {
            get
            {
                if (string.IsNullOrEmpty(HoraEmissao))
                    return DateTime.MinValue;

                return DataEmissao.Date.Add(TimeSpan.ParseExact(HoraEmissao, @"hh\:mm\:ss", null));
            }
        }
    }

}
