/*
 * Encodes an LED command: destination, id, then a body whose first byte packs command in bits 7–6,
 * colour in bits 5–3 and time in bits 2–0. Times up to 7 fit in those three bits and make a 1-byte
 * body; longer times leave the bits at zero and follow as a ushort. Reading picks a 1- or 3-byte
 * body from what remains in the stream and takes the long time only when the short bits are zero.
 */
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorPLED : SerializadorBase<PLED>
    {
        /// <summary>
        /// Body length when the time fits in the first byte.
        /// </summary>
        private const int TamanhoMinimo = 1;
        /// <summary>
        /// Body length when a ushort time follows the first byte.
        /// </summary>
        private const int TamanhoMaximo = 3;
        /// <summary>
        /// Largest time that fits in three bits.
        /// </summary>
        private const ushort TempoMaximo = 7;
        private readonly ISerializersFactory _factory;

        public SerializadorPLED(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override PLED Deserialize(Stream stream)
        {
            var byteSerializer = _factory.CreateDeserializer<byte>();

            var destino = _factory.CreateDeserializer<EntidadeDestino>().Deserialize(stream);

            if (destino != EntidadeDestino.AVL)
                throw new DeserializeException(string.Format("Destino inválido. Esperava {0:X2} recebeu {1:X2}", (int)EntidadeDestino.AVL, (int)destino));

            var id = byteSerializer.Deserialize(stream);

            if (id != (byte)IdMensagem.PLEDS)
                throw new DeserializeException(string.Format("Id inválido. Esperava {0:X2} recebeu {1:X2}", (byte)IdMensagem.PLEDS, id));

            var tamanho = stream.Length - stream.Position;
            var body = ReadPLEDBody(stream, tamanho);

            return new PLED
            {
                Comando = DeserializarComando(body[0]),
                Cor = DeserializarCor(body[0]),
                Tempo = DeserializarTempo(body)
            };
        }

        public override void Serialize(Stream stream, PLED valor)
        {
            var byteSerializer = _factory.CreateSerializer<byte>();
            var ushortSerializer = _factory.CreateSerializer<ushort>();

            _factory.CreateSerializer<EntidadeDestino>().Serialize(stream, valor.Entidade);
            byteSerializer.Serialize(stream, (byte)valor.Id);

            var body = SerializarComandoCor(valor.Comando, valor.Cor);
            SerializarTempo(stream, ushortSerializer, valor.Tempo, body);
        }

        private byte[] ReadPLEDBody(Stream stream, long tamanho)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // Fewer than three remaining bytes means the short form; otherwise exactly three
                // are read, ignoring any extra.
                return tamanho < TamanhoMaximo ? reader.ReadBytes(TamanhoMinimo) : reader.ReadBytes(TamanhoMaximo);
            }
        }

        private ComandoPLED DeserializarComando(byte b)
        {
            return (ComandoPLED)((b & 0xC0) >> 6); // 11 000 000
        }

        private CorPLED DeserializarCor(byte b)
        {
            return (CorPLED)((b & 0x38) >> 3); // 00 111 000
        }

        private ushort DeserializarTempo(byte[] body)
        {
            // Guards the length alone; the indexing below relies on it.
            if (body == null || body.Length == 0 || body.Length > TamanhoMaximo)
                throw new DeserializeException(string.Format("O corpo da mensagem de PLED deve ter até {0} bytes", TamanhoMaximo));

            if (body.Length < TamanhoMaximo) // Padrão
            {
                return (ushort)(body[0] & 0x07); // 00 000 111
            }

            // Example: body 0x50 0x01 0x2C has zero short bits, so the time is 0x012C, which is
            // 300; a nonzero short field wins even when three bytes were read.
            return (body[0] & 0x07) == 0 ? (ushort)((body[1] << 8) | (body[2])) : (ushort)(body[0] & 0x07);
        }

        private byte SerializarComandoCor(ComandoPLED comando, CorPLED cor)
        {
            // The command must fit in two bits and the colour in three, or they spill into the
            // neighbouring fields. Example: command 1, colour 2 gives 0x50.
            return (byte)(((int)comando << 6) | ((int)cor << 3));
        }

        private void SerializarTempo(Stream stream, ISerializer<ushort> serializador, ushort tempo, byte body)
        {
            if (tempo <= TempoMaximo)
            {
                // Example: with time 5 the 0x50 above becomes 0x55 and nothing more is written.
                body |= (byte)tempo;
                stream.WriteByte(body);
            }
            else
            {
                // Short bits are left at zero, which is how reading knows a ushort follows.
                stream.WriteByte(body);
                serializador.Serialize(stream, tempo);
            }
        }
    }
}
