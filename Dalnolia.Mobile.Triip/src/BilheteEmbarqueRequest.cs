/*
 * Builds a boarding-ticket request through one static factory that normalizes its inputs before
 * they are sent. Money and percentage values are rounded to two decimals, and the trip date-time
 * is split into separate date and time strings. The private constructor forces every instance
 * through Create, which is also the only place CodigoServico can be set.
 */
using System;

namespace Dalnolia.Mobile.Triip
{
    public class BilheteEmbarqueRequest
    {
        public string NumeroEquipamento { get; set; }
        public string NumeroBilheteEmbarque { get; set; }
        public string IdentificacaoLinha { get; set; }
        public string GuidViagem { get; set; }
        public string DataPrevistaViagem { get; set; }
        public string HoraPrevistaViagem { get; set; }
        public string GuidSessao { get; set; }
        public int CodigoAnttTipoEntrada { get; set; }
        public string CodigoServico { get; private set; }
        public int? CodigoDesconto { get; set; }
        public double? ValorTarifa { get; set; }
        public double? PercentualDesconto { get; set; }
        public string CelularPassageiro { get; set; }
        public int? IdPontoOrigemViagem { get; set; }
        public int? IdPontoDestinoViagem { get; set; }

        private BilheteEmbarqueRequest() { }
        public static BilheteEmbarqueRequest Create(int tipoEntrada, string codigoServico, string numeroEquipamento, string numeroBilhete, string linha, DateTimeOffset dataHoraViagem, int? codigoDesconto, double? valorTarifa, double? percentualDesconto, string celular, int? origem, int? destino, string guidSessao, string guidViagem)
        {
            // A null valorTarifa or percentualDesconto becomes 0 rather than null, and values
            // round to two places, so 12.3456 becomes 12.35. Date and time use the offset's own
            // clock time with a 24-hour clock, so a 14:05:09 departure gives HoraPrevistaViagem
            // "140509". The remaining arguments pass through unchanged.
            return new BilheteEmbarqueRequest
            {
                CelularPassageiro = celular,
                CodigoAnttTipoEntrada = tipoEntrada,
                CodigoServico = codigoServico,
                CodigoDesconto = codigoDesconto,
                NumeroEquipamento = numeroEquipamento,
                NumeroBilheteEmbarque = numeroBilhete,
                GuidViagem = guidViagem,
                IdentificacaoLinha = linha,
                ValorTarifa = Math.Round(valorTarifa ?? 0, 2),
                PercentualDesconto = Math.Round(percentualDesconto ?? 0, 2),
                IdPontoOrigemViagem = origem,
                IdPontoDestinoViagem = destino,
                DataPrevistaViagem = dataHoraViagem.ToString("yyyyMMdd"),
                HoraPrevistaViagem = dataHoraViagem.ToString("HHmmss"),
                GuidSessao = guidSessao
            };
        }
    }
}
