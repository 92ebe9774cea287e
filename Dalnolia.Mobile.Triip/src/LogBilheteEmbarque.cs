/*
 * Realm-persisted record of a boarding ticket. Its fare, discount, reason, origin and destination
 * are nullable and may be left unset.
 */
using System;
using Realms;

namespace Dalnolia.Mobile.Triip
{
	[Preserve(AllMembers = true)]
    public class LogBilheteEmbarque : RealmObject
	{
		/// <summary>
		/// Each new instance gets a fresh GUID string as its key, so objects never given an Id do
		/// not collide.
		/// </summary>
		[PrimaryKey]
		public string Id { get; set; } = Guid.NewGuid().ToString();

		public int CodigoAnttTipoEntrada { get; set; }

		public string Serie { get; set; }

		public string NumBilheteEmbarque { get; set; }

		public string CodigoServico { get; set; }

		public string Linha { get; set; }

		public string GuidViagem { get; set; }

		public DateTimeOffset DataViagem { get; set; }

		public int? MotivoDesconto { get; set; }

		public double? Tarifa { get; set; }

		public double? PerDesconto { get; set; }

		public string CelularPassageiro { get; set; }

		public int? Origem { get; set; }

		public int? Destino { get; set; }

		[Preserve]
		public LogBilheteEmbarque()
		{
		}
	}
}
