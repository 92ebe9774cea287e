/*
 * Carries an address as its bytes in reverse order.
 */
using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorEnderecoIP : SerializadorBase<EnderecoIP>
    {
        public override void Serialize(Stream stream, EnderecoIP valor)
        {
            // Reverses a copy, so the caller's IP array is left unchanged.
            var bytes = new byte[valor.IP.Length];
            Array.Copy(valor.IP, bytes, valor.IP.Length);
            // Written reversed, the order decoding reads.
            Array.Reverse(bytes);
            stream.Write(bytes, 0, bytes.Length);
        }

        public override EnderecoIP Deserialize(Stream stream)
        {
            // Reading always takes four bytes, while writing emits as many bytes as IP holds.
            var ip = new byte[4];
            stream.Read(ip, 0, ip.Length);
            Array.Reverse(ip);
            return new EnderecoIP(ip);
        }
    }
}
