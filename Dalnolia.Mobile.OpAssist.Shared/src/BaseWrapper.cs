namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Base of the results and wrappers exchanged with the server; Id is the record's key.
    /// </summary>
    public abstract class BaseWrapper
    {
        public string Id { get; set; }
    }
}
