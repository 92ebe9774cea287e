/*
 * Vehicle record with four settable text fields, which VeiculoWrapper implements.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IVeiculo
    {
        string Codigo { get; set; }

        string Identificador { get; set; }

        string Placa { get; set; }

        string SerialAvl { get; set; }
    }
}
