namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// The element flags the recording screen checks before it stores a value.
    /// </summary>
    public enum Flags
    {
        ConsultaServidor = (int)FlagCampo.CampoRequerValidacao,
        Motorista = (int)FlagCampo.TrocaMotorista,
        Descarga = (int)FlagValorValido.Descarga
    }
}
