namespace Dalnolia.Mobile.Plugin
{
    public interface ILocalStorageService
    {
        /// <summary>
        ///     The value kept under the key; a missing key reads null, and setting null removes the key.
        /// </summary>
        string this[string key] { get; set; }
    }
}
