namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Sender of the "ILerQrCodeComplete" message; Value is the text read from the code.
    /// </summary>
    public interface ILerQrCodeComplete
    {
        string Value { get; }
    }
}
