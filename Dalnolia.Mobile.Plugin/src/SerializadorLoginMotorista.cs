/*
 * Decodes and encodes a driver login message: destination, id, telemetry type, a driver count, and
 * up to two fixed-length driver fields. Reading rejects any destination, id or type other than the
 * expected ones and any count other than 1 or 2. A second driver field made entirely of
 * ValorInvalido bytes marks an empty slot, and in the one-driver case it decides whether the first
 * field is the previous or the current driver.
 */
using System;
using System.IO;
using System.Linq;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorLoginMotorista : SerializadorBase<LoginMotorista>
    {
        /// <summary>
        /// Compared with the bytes left after destination and id; only a larger remainder carries a
        /// second driver field.
        /// </summary>
        private const long TamanhoParcial = 12;
        /// <summary>
        /// Fixed width of each driver field on the wire.
        /// </summary>
        private const int MotoristaLength = 9;

        /// <summary>
        /// Filler byte that marks an unused driver slot.
        /// </summary>
        private const byte ValorInvalido = 0xFF;

        private readonly ISerializersFactory _factory;

        public SerializadorLoginMotorista(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override LoginMotorista Deserialize(Stream stream)
        {
            var byteSerializer = _factory.CreateDeserializer<byte>();

            var destino = _factory.CreateDeserializer<EntidadeDestino>().Deserialize(stream);

            if (destino != EntidadeDestino.AVL)
                throw new DeserializeException(string.Format("Destino inválido. Esperava {0:X2} recebeu {1:X2}", (int)EntidadeDestino.AVL, (int)destino));

            var id = byteSerializer.Deserialize(stream);
            if (id != (byte)IdMensagem.LoginRFID)
                throw new DeserializeException(string.Format("Id inválido. Esperava {0:X2} recebeu {1:X2}", (byte)IdMensagem.LoginRFID, id));

            // Measured here, before the type byte is read, so it counts the type, the count and
            // both driver fields.
            var tamanho = stream.Length - stream.Position;
            var tipo = (TipoTelemetria)byteSerializer.Deserialize(stream);

            var mensagem = new LoginMotorista();

            if (tipo != mensagem.TipoTelemetria)
                throw new DeserializeException(string.Format("Tipo de telemetria inválido. Esperava {0:X2} recebeu {1:X2}", (int)mensagem.TipoTelemetria, (int)tipo));

            var motoristas = byteSerializer.Deserialize(stream);

            if (motoristas == 0 || motoristas > 2)
                throw new DeserializeException(string.Format("Numero de motoristas inválido. Deve conter 1 ou 2, recebeu {0:X2}", motoristas));

            var motorista01 = StreamExtensions.ReadString(stream, MotoristaLength);
            // Kept as raw bytes so it can be checked for filler before any conversion to text.
            var motorista02 = tamanho > TamanhoParcial ? StreamExtensions.ReadBytes(stream, MotoristaLength) : null;

            if (motoristas == 1)
            {
                // Example: count 1 with a second field of filler means the first field is the
                // previous driver; with no second field, or any other bytes, it is the current
                // one.
                if (MotoristaInvalido(motorista02))
                {
                    mensagem.MotoristaAnterior = motorista01;
                }
                else
                {
                    mensagem.MotoristaAtual = motorista01;
                }
            }
            else if (motoristas == 2)
            {
                mensagem.MotoristaAnterior = motorista01;
                mensagem.MotoristaAtual = StreamExtensions.ToAVLString(motorista02);
            }


            return mensagem;
        }

        public override void Serialize(Stream stream, LoginMotorista valor)
        {
            var byteSerializer = _factory.CreateSerializer<byte>();
            _factory.CreateSerializer<EntidadeDestino>().Serialize(stream, valor.Entidade);
            byteSerializer.Serialize(stream, (byte)valor.Id);
            byteSerializer.Serialize(stream, (byte)valor.TipoTelemetria);
            byteSerializer.Serialize(stream, valor.NumeroMotoristas);
            // With only the previous driver set, this write is followed by the filler below, which
            // reading maps back to MotoristaAnterior.
            if (!string.IsNullOrEmpty(valor.MotoristaAnterior))
                StreamExtensions.WriteString(stream, valor.MotoristaAnterior, MotoristaLength);
            if (!string.IsNullOrEmpty(valor.MotoristaAtual))
                StreamExtensions.WriteString(stream, valor.MotoristaAtual, MotoristaLength);
            else
                StreamExtensions.WriteBytes(stream, StreamExtensions.ToArray(ValorInvalido, MotoristaLength));
        }

        /// <summary>
        /// True only when the bytes are present and equal the filler built from ValorInvalido; null
        /// counts as not filler.
        /// </summary>
        private bool MotoristaInvalido(byte[] bytes)
        {
            var dados = StreamExtensions.ToArray(ValorInvalido, MotoristaLength);
            return bytes != null && dados.SequenceEqual(bytes);
        }
    }
}
