/*
 * Writes an enum value as one byte and reads one byte back as the enum.
 */
using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorEnum<T> : SerializadorBase<T> where T : struct, IComparable, IFormattable
    {
        public override void Serialize(Stream stream, T valor)
        {
            if (!(valor is Enum))
                throw new SerializeException("O valor fornecido não é um enum! [{0}]");
            // A value above 255 makes Convert.ToByte throw OverflowException.
            stream.WriteByte(Convert.ToByte(valor));
        }

        public override T Deserialize(Stream stream)
        {
            // Enum.ToObject does not check that the byte matches a defined member.
            return (T)Enum.ToObject(typeof(T), stream.ReadByte());
        }
    }
}
