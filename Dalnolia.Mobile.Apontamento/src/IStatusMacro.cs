namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// Sender of the "macro_atualizada", "macro_corrompida" and "macro_finalizada" messages.
    /// </summary>
    public interface IStatusMacro
    {
    }
}
