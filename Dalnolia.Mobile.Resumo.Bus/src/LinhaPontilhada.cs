/*
 * Adds no members to Image; only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class LinhaPontilhada : Image
    {
    }
}
