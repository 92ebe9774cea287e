/*
 * Lists the reasons a stop can be recorded for, each with Portuguese text in a Description
 * attribute that can be read through reflection.
 */
using System.ComponentModel;
namespace Dalnolia.Mobile.Triip
{
    public enum CodigoMotivoParada
    {
        /// <summary>
        /// Numbered 100, apart from the 0 to 10 run below, so casting any int from 0 to 10 never
        /// yields this member.
        /// </summary>
        [Description("Trocar Motorista")]
        TrocarMotorista = 100,

        /// <summary>
        /// Being 0, this is the value an unset field or default(CodigoMotivoParada) holds.
        /// </summary>
        [Description("Parada Programada")]
        ParadaProgramada = 0,

        [Description("Solicitação de Passageiro")]
        SolicitacaoPassageiro = 1,

        [Description("Solicitação de Motorista")]
        SolicitacaoMotorista = 2,

        [Description("Solicitação Externa")]
        SolicitacaoExterna = 3,

        [Description("Solicitação agente rodoviário ou fiscalização")]
        SolicitacaoAgenteRodoviárioOfiscalizacao = 4,

        [Description("Acidente na via")]
        AcidenteVia = 5,

        [Description("Acidente com o veículo")]
        AcidenteVeiculo = 6,

        [Description("Acidente com passageiro")]
        AcidentePassageiro = 7,

        [Description("Defeito no veículo")]
        DefeitoVeiculo = 8,

        [Description("Troca programada de veículo")]
        TrocaProgramadaVeículo = 9,

        [Description("Outro")]
        Outro = 10
    }
}
