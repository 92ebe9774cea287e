namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Sender of the "update_motorista_message" message, sent when the driver changes.
    /// </summary>
    public interface IChangeMotorista
    {
    }
}
