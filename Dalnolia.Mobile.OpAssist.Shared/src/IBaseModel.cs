namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Marks the stored models.
    /// </summary>
    public interface IBaseModel
    {
    }
}
