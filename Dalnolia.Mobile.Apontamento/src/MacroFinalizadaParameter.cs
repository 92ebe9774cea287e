/*
 * Navigation payload telling MacroConcluidaViewModel whether the ended macro was corrupted.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public class MacroFinalizadaParameter
    {
        public bool IsMacroCorrompida { get; set; }
    }
}
