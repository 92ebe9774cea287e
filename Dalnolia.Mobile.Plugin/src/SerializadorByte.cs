/*
 * Reads and writes a single raw byte, the building block most other serializers ask the factory
 * for.
 */
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorByte : SerializadorBase<byte>
    {
        public override void Serialize(Stream stream, byte valor)
        {
            // leaveOpen is true so that disposing the writer does not close the caller's stream.
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(valor);
            }
        }

        public override byte Deserialize(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // Throws EndOfStreamException when no byte is left.
                return reader.ReadByte();
            }
        }
    }
}
