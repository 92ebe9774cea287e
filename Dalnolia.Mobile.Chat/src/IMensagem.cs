/*
 * Message contract, followed by enums for message type, state, priority and send state.
 */
using System;

namespace Dalnolia.Mobile.Chat
{
    public interface IMensagem
    {
        string Chave { get; set; }

        string Conteudo { get; set; }

        string Icone { get; set; }

        /// <summary>
        /// Declared as int rather than the enum, so values outside the enums below are not
        /// rejected.
        /// </summary>
        int TipoMensagem { get; set; }

        DateTimeOffset DataHora { get; set; }

        DateTimeOffset DataRecebimento { get; set; }

        int Prioridade { get; set; }

        int Estado { get; set; }

        int EstadoEnvio { get; set; }
    }

    /// <summary>
    /// TipoMensagem and Estado each declare their own separate Desconsiderada member.
    /// </summary>
    public enum TipoMensagem
    {
        Entrada = 0,
        Saida = 1,
        Alerta = 2,
        Desconsiderada = 3,
    }

    public enum Estado
    { 
        Nova = 0,
        Lida = 1,
        Desconsiderada = 2,
        DesconsideradaLida = 3,
    }

    public enum PrioridadeMensagem
    {
        Normal = 0,
        Urgente = 1
    }

    public enum EstadoEnvio
    {
        AguardandoEnvio = 0,
        Enviada = 1,
        Recebida = 2,
        Lida = 3
    }
}
