/*
 * Fixed-width text and raw byte helpers for reading and writing AVL fields on a Stream. Strings
 * are written as UTF-8, padded with zeros or cut to a set byte width. They are read back by
 * stripping non-ASCII runs and any NUL characters at either end. The byte helpers wrap the stream
 * in a BinaryReader or BinaryWriter that leaves it open.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalnolia.Mobile.Plugin
{
	static class StreamExtensions
	{
		const String RegexASCII = "[^\\u0000-\\u007F]+";

		/// <summary>
		/// Reads until length bytes arrive or the stream ends; missing bytes stay zeros that ToAVLString trims away.
		/// </summary>
		public static String ReadString(this Stream stream, Int32 length)
		{
			var bytes = new Byte[length];
			var offset = 0;
			while (offset < length)
			{
				var read = stream.Read(bytes, offset, length - offset);
				if (read <= 0)
				{
					break;
				}
				offset += read;
			}
			return ToAVLString(bytes);
		}

		public static void WriteString(this Stream stream, String str, Int32 length)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "A string não pode ser nula");
			}
			var outArray = new Byte[length];
			var strArray = Encoding.UTF8.GetBytes(str);
			// The width counts bytes: "ABCD" with length 2 writes "AB", and with length 6 writes
			// "ABCD" plus two zero bytes.
			var copySize = (strArray.Length > length ? length : strArray.Length);
			Buffer.BlockCopy(strArray, 0, outArray, 0, copySize);
			stream.Write(outArray, 0, outArray.Length);
		}

		public static void WriteBytes(this Stream stream, byte[] bytes)
		{
			using (var binWriter = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				binWriter.Write(bytes);
			}
		}

		public static Byte[] ReadBytes(this Stream stream, Int32 count)
		{
			using (var binReader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				// At the end of the stream, BinaryReader returns fewer than count bytes rather
				// than throwing.
				return binReader.ReadBytes(count);
			}
		}

		public static T[] ToArray<T>(this T value, Int32 count)
		{
			return Enumerable.Repeat<T>(value, count).ToArray();
		}

		public static String ToAVLString(this Byte[] b)
		{
			if (b == null)
			{
				return null;
			}

			// Zero bytes inside the text survive; only leading and trailing NULs are trimmed, so
			// "AB" followed by two zero bytes becomes "AB".
			return Regex.Replace(Encoding.UTF8.GetString(b, 0, b.Length), RegexASCII, String.Empty).Trim('\0');
		}
	}
}
