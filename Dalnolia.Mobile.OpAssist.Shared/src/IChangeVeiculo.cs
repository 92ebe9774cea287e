namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Sender of the "update_veiculo_message" message, sent when the vehicle changes.
    /// </summary>
    public interface IChangeVeiculo
    {
    }
}
