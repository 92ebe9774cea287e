/*
 * Writes and reads a 4-byte int with its bytes reversed from BitConverter's order, which is
 * big-endian on a little-endian host.
 */
using System;
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
	public class SerializadorInt : SerializadorBase<int>
	{
		public override void Serialize(Stream stream, int valor)
		{
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				// On a little-endian host, 1 goes out as 00 00 00 01.
				var bytes = BitConverter.GetBytes(valor);
                Array.Reverse(bytes);
				writer.Write(bytes);
			}
		}

		public override int Deserialize(Stream stream)
		{
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				var bytes = reader.ReadBytes(4);
                Array.Reverse(bytes);
				return BitConverter.ToInt32(bytes, 0);
			}
		}
	}
}
