/*
 * Display row for one running trip: line label and chat flag.
 */
namespace Dalnolia.Mobile.Triip
{
    public class EmViagemWrapper
    {
        public string Linha { get; set; }

        public bool PossuiChat { get; set; }
    }
}
