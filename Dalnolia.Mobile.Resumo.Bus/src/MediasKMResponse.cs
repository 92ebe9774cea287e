/*
 * Pairs two double averages, SuaMedia and MediaLinha, with no logic.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public class MediasKMResponse
    {
        public double SuaMedia { get; set; }
        public double MediaLinha { get; set; }
    }
}
