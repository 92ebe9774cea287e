/*
 * Reads the fault state from only the low five bits of its byte; writing is inherited and emits
 * the whole value.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorEstadoFalha3 : SerializadorEnum<EstadoFalha3>
    {
        public override EstadoFalha3 Deserialize(Stream stream)
        {
            // Example: 0xE3 reads as 3.
            return (EstadoFalha3)(stream.ReadByte() & 0x1F);
        }
    }
}
