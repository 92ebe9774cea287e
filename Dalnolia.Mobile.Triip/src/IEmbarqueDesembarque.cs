/*
 * Shape of a boarding or alighting action: ticket ids, ticket kind and entry kind.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IEmbarqueDesembarque
    {
        string[] Bilhetes { get; }

        TipoBilhete TipoBilhete { get;}

        AnttTipoEntrada TipoEntrada { get; }

    }
}
