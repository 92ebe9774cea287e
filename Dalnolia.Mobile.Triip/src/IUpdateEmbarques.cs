namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Sender of the "update_embarques" message: a ticket read by the scanner.
    /// </summary>
    public interface IUpdateEmbarques : IEmbarqueDesembarque
    {
    }
}
