namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Message keys for the trip map screen; sender and subscriber must use the same string.
    /// </summary>
    public static class ConstantMapaViagemMessage
    {
        /// <summary>
        /// Mensagem responsável por atualizar as listas na tela de mapa da viagem, recarregando as informações de embarque e desembarque
        /// </summary>
        public const string EmbarqueDesembarquePassageiroMessage = "embarque_desembarque_passageiro";

        /// <summary>
        /// Changing a value silently breaks any subscriber still using the old string.
        /// </summary>
        public const string UpdateEmbarquesMessage = "update_embarques";


        public const string HabilitarLeituraMessage = "habilitar_leitura";
    }
}
