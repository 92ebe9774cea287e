/*
 * Defines the exceptions for serialization and deserialization failures and two structs, Horimetro
 * and PesoVeiculo, that each hold a 24-bit unsigned quantity as three big-endian bytes. The
 * structs convert explicitly to and from int, reject arrays that are not exactly 3 bytes long,
 * compare by byte content and print their integer value.
 */
using System;
using System.Linq;

namespace Dalnolia.Mobile.Plugin
{
    public class DeserializeException : Exception
    {
        public DeserializeException() { }

        public DeserializeException(string message) : base(message) { }

        public DeserializeException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SerializeException : Exception
    {
        public SerializeException() { }

        public SerializeException(string message) : base(message) { }

        public SerializeException(string message, Exception innerException) : base(message, innerException) { }
    }

    public struct Horimetro
    {
        public byte[] Value { get; set; }

        /// <summary>
        /// The array is stored as given, not copied. The public Value setter skips this length
        /// check.
        /// </summary>
        public Horimetro(byte[] b)
        {
            if (b == null)
            {
                throw new ArgumentNullException("O array de bytes não pode ser nulo");
            }

            if (b.Length != 3)
            {
                throw new ArgumentException("O array de bytes deve possuir 3 posições");
            }

            this.Value = b;
        }

        /// <summary>
        /// Reads the bytes as big-endian, so {0x01, 0x02, 0x03} gives 65536 + 512 + 3 = 66051. The
        /// result always lies between 0 and 16777215.
        /// </summary>
        public static explicit operator int(Horimetro h) => (h.Value[0] << 16) + (h.Value[1] << 8) + h.Value[2];
        /// <summary>
        /// Keeps only the low 24 bits. For example, 16777217 (0x1000001) becomes {0, 0, 1}, which
        /// reads back as 1, and -1 becomes {0xFF, 0xFF, 0xFF}, which reads back as 16777215.
        /// </summary>
        public static explicit operator Horimetro(int i) => new Horimetro(new[] { (byte)((i >> 16) & 0xFF), (byte)((i >> 8) & 0xFF), (byte)(i & 0xFF) });

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The nullable cast yields a value only when obj is a boxed Horimetro, so any other
            // type returns false.
            Horimetro? h = obj as Horimetro?;
            if (h.HasValue)
            {
                // Two instances are equal when their bytes match, even if they use different
                // arrays.
                return Value.SequenceEqual(h.Value.Value);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString() => $"[Horimetro: {(int) this}]";
    }

    public struct PesoVeiculo
    {
        public byte[] Value { get; set; }

        public PesoVeiculo(byte[] b)
        {
            if (b == null)
            {
                throw new ArgumentNullException("O array de bytes não pode ser nulo");
            }

            if (b.Length != 3)
            {
                throw new ArgumentException("O array de bytes deve possuir 3 posições");
            }

            this.Value = b;
        }

        /// <summary>
        /// Same big-endian 24-bit decoding as Horimetro.
        /// </summary>
        public static explicit operator int(PesoVeiculo h) => (h.Value[0] << 16) + (h.Value[1] << 8) + h.Value[2];
        public static explicit operator PesoVeiculo(int i) => new PesoVeiculo(new[] { (byte)((i >> 16) & 0xFF), (byte)((i >> 8) & 0xFF), (byte)(i & 0xFF) });

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Only a boxed PesoVeiculo matches here; any other type returns false.
            PesoVeiculo? p = obj as PesoVeiculo?;
            if (p.HasValue)
            {
                return Value.SequenceEqual(p.Value.Value);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString() => $"[PesoVeiculo: {(int)this}]";
    }
}
