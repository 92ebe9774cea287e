using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    /// Serializador do tipo uint (unsigned int aka uint32_t) (4 bytes)
    /// </summary>
    public class SerializadorUint : SerializadorBase<uint>
    {
        /// <summary>
        /// Serializa um inteiro sem sina como 4 bytes
        /// </summary>
        /// <param name="stream">Stream de bytes onde os valores serão adicionados</param>
        /// <param name="valor">Valor a ser serealizado</param>
        public override void Serialize(Stream stream, uint valor)
        {
            // The bytes are reversed on every platform, so the output is big-endian only where
            // BitConverter is little-endian, as on common .NET targets.
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                var bytes = BitConverter.GetBytes(valor);

                Array.Reverse(bytes);

                writer.Write(bytes);
            }
        }

        /// <summary>
        /// Desserializa um inteiro sem sinal de um stream
        /// </summary>
        /// <param name="stream">Stream contendo os dados</param>
        /// <returns>Inteiro sem sinal lido do stream</returns> 
        public override uint Deserialize(Stream stream)
        {
            using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                var bytes = reader.ReadBytes(4);
                // Mirrors the writer's reversal; the same platform-endianness rule applies.
                Array.Reverse(bytes);
                return BitConverter.ToUInt32(bytes, 0);
            }
        }

    }
}
