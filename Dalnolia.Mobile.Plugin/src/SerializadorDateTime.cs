/*
 * Packs a DateTime into six bytes in the order hour, minute, second, day, month, two-digit year;
 * seconds are the finest unit kept.
 */
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorDateTime : SerializadorBase<System.DateTime>
    {
        public override void Serialize(Stream stream, System.DateTime valor)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write((byte)valor.Hour);
                writer.Write((byte)valor.Minute);
                writer.Write((byte)valor.Second);
                writer.Write((byte)valor.Day);
                writer.Write((byte)valor.Month);
                // Only the year modulo 100 is kept, and reading adds 2000, so a year outside
                // 2000–2099 comes back with a different century.
                writer.Write((byte)(valor.Year % 100));
            }
        }

        public override System.DateTime Deserialize(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var bytes = reader.ReadBytes(6);
                // Indices follow the write order; bytes that form no valid date make the
                // constructor throw ArgumentOutOfRangeException, and the result has an unspecified
                // Kind.
                return new System.DateTime(2000 + bytes[5], bytes[4], bytes[3], bytes[0], bytes[1], bytes[2]);
            }
        }
    }
}
