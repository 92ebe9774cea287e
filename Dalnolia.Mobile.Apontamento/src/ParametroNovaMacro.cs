/*
 * Wraps a single integer IdOperacao as a parameter object.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public class ParametroNovaMacro
    {
        public int IdOperacao { get; set; }
    }
}
