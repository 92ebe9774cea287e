using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
	/// <summary>
	/// Length-prefixed UTF-8 string. The prefix is one byte, so text longer than 255 bytes is
	/// cut at a character boundary to fit, keeping the prefix equal to the bytes written.
	/// </summary>
	public class SerializadorString : SerializadorBase<string>
	{	
		public override void Serialize(Stream stream, string valor)
		{
			using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
			{
				var b = Encoding.UTF8.GetBytes(valor);
				var length = b.Length > 255 ? 255 : b.Length;
				while (length > 0 && length < b.Length && (b[length] & 0xC0) == 0x80)
					length--;
				writer.Write((byte)length);
				writer.Write(b, 0, length);
			}
		}

		public override string Deserialize(Stream stream)
		{
			// Returns -1 at end of stream, which then fails in ReadBytes.
			var length = stream.ReadByte();
			using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
			{
				var bytes = reader.ReadBytes(length);
				return System.Text.Encoding.UTF8.GetString(bytes, 0, length);
			}
		}
	}
}
