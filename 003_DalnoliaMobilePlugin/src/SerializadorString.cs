using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
	/// <summary>
	/// Length-prefixed UTF-8 string. The prefix is one byte, so text longer than 255 bytes has a
	/// wrapped length that no longer matches the bytes written.
	/// </summary>
	public class SerializadorString : SerializadorBase<string>
	{	
		public override void Serialize(Stream stream, string valor)
		{
			using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
			{
				var b = Encoding.UTF8.GetBytes(valor);
				writer.Write((byte)b.Length);
				writer.Write(b);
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
