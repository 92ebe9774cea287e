namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Stored as its number to reopen the last module; 1 is the trip-monitoring module.
    /// </summary>
    public enum MenuItemType
    {
        Taxi = 1,
        Bus = 2,
        Chat = 3,
        TripResume = 4,
        Apontamento = 5
    }
}
