/*
 * Contract for any object with a read-write latitude and longitude.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public interface IGeoLocation
    {
        double Latitude { set; get; }
        double Longitude { set; get; }
    }
}
