/*
 * Builds the summary shown for a bus trip.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IResumoBusService
    {
        ResumoBusWrapper Get();
    }
}
