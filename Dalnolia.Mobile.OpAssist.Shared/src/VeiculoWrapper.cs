/*
 * Plain settable vehicle record. OpAssistUserSessionService stores it as JSON under the current
 * and previous vehicle keys.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public class VeiculoWrapper : IVeiculo
    {
        public string Codigo { get; set; }

        public string Identificador { get; set; }

        public string Placa { get; set; }

        public string SerialAvl { get; set; }
    }
}
