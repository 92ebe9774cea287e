namespace Dalnolia.Mobile.OpAssist.Shared
{
    public enum OpAssistType
    {
        Bus,
        Local,
        MONITRIIP,
        OpAssistOff,
        Server,
        Vwc
    }

    /// <summary>
    /// Which kind of assistant the app is.
    /// </summary>
    public interface IOpAssistTypeService
    {
        OpAssistType OpAssistType { get; }
    }
}
