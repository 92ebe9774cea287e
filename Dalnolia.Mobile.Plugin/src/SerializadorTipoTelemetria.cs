/*
 * Reads one byte and reports Parcial when bit 7 is set and Integral otherwise, ignoring the other
 * seven bits.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorTipoTelemetria : SerializadorEnum<TipoTelemetria>
    {
        public override TipoTelemetria Deserialize(Stream stream)
        {
            var valor = stream.ReadByte();

            if ((valor & 0x80) == 0x80)
                //Bit 7 - Telemetria Parcial
                return TipoTelemetria.Parcial;

            return TipoTelemetria.Integral;
        }
    }
}
