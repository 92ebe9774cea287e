/*
 * Writes and reads a ushort as two bytes in reversed BitConverter order, leaving the stream open.
 */
using Dalnolia.Entidades.AVL.Contratos;
using System;
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
	public class SerializadorUShort : SerializadorBase<ushort>
	{
		public override void Serialize(Stream stream, ushort valor)
		{
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				byte[] bytes = BitConverter.GetBytes(valor);
				// On a little-endian machine this yields big-endian output: 0x1234 is written as
				// 0x12, 0x34.
				Array.Reverse(bytes);
				writer.Write(bytes);
			}
		}

		public override ushort Deserialize(Stream stream)
		{
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				// Near the end of the stream ReadBytes can return fewer than two bytes, and
				// ToUInt16 then throws.
				byte[] bytes = reader.ReadBytes(sizeof(ushort));
				Array.Reverse(bytes);
				return BitConverter.ToUInt16(bytes, 0);
			}
		}
	}
}
