/*
 * Two ticket directions; Embarque is 0 and so is the default value.
 */
using System.ComponentModel.DataAnnotations;

namespace Dalnolia.Mobile.Triip
{
    public enum TipoBilhete
    {
        Embarque,
        Desembarque
    }
}
