/*
 * Defines three named colours for a slider icon.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public enum SliderIconColor
    {
        Green,
        Red,
        Orange
    }
}
