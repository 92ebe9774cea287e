/*
 * Writes and reads an 8-byte long with its bytes reversed from BitConverter's order, which is
 * big-endian on a little-endian host.
 */
using System;
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
	public class SerializadorLong : SerializadorBase<long>
	{
		public override void Serialize(Stream stream, long valor)
		{
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				var bytes = BitConverter.GetBytes(valor);
                Array.Reverse(bytes);
				writer.Write(bytes);
			}
		}

		public override long Deserialize(Stream stream)
		{
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				// Eight bytes are read whether or not the stream holds that many.
				var bytes = reader.ReadBytes(8);
                Array.Reverse(bytes);
				return BitConverter.ToInt64(bytes, 0);
			}
		}
	}
}
