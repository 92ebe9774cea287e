/*
 * Converts a StatusAvlV2 to and from binary, in the same leading sequence as SerializadorStatusAvl
 * up to the reduction field, with three differences. PDOP and a version byte stand where the first
 * two fault fields and GPS cuts were, and the door state shares the Falha3 byte. After that comes
 * a fixed tail: sensors, driver, consumption, tachograph-GPS odometer, mute flag, weight, tablet
 * IP and port, and fleet identifier. Serialize always emits every slot, skipping empty strings so
 * later fields keep their offsets. Deserialize reads the tail back only when enough bytes remain.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorStatusAvlV2 : SerializadorBase<StatusAvlV2>
    {
        /// <summary>
        /// Matches each run of characters outside U+0000 to U+007F; DeserializarString deletes
        /// these runs, so decoded fields keep only ASCII characters.
        /// </summary>
        const string RegexASCII = "[^\\u0000-\\u007F]+";
        const int SerialAVLLength = 8;
        const int PlacaVeiculoLength = 10;
        const int MotoristaLength = 9;
        /// <summary>
        /// Width of the fleet identifier field that closes the message after the tablet port.
        /// </summary>
        const int IdentificadorFrotaLength = 7;
        const int PosSensores = 68;
        const int PosMotorista = 69;
        const int PosConfigBits = 82;

        private readonly ISerializersFactory _factory;

        public SerializadorStatusAvlV2(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override void Serialize(Stream stream, StatusAvlV2 valor)
        {
            var serializadorByte = _factory.CreateSerializer<byte>();
            var serializadorUshort = _factory.CreateSerializer<ushort>();
            var serializadorUint = _factory.CreateSerializer<uint>();
            var serializadorEntidadeDestino = _factory.CreateSerializer<EntidadeDestino>();
            var serializadorPosicaoGPS = _factory.CreateSerializer<PosicaoGPS>();
            var serializadorEstadoAVL = _factory.CreateSerializer<EstadoAVL>();
            var serializadorHorimetro = _factory.CreateSerializer<Horimetro>();
            var serializadorPesoVeiculo = _factory.CreateSerializer<PesoVeiculo>();
            var serializadorEnderecoIP = _factory.CreateSerializer<EnderecoIP>();
            var serializadorReduzida = _factory.CreateSerializer<Reduzida>();
            var serializadorSensores = _factory.CreateSerializer<Sensores>();

            serializadorEntidadeDestino.Serialize(stream, valor.Entidade);
            serializadorByte.Serialize(stream, (byte)valor.Id);
            SerializarDataEFlagsHodometro(stream, valor);
            serializadorPosicaoGPS.Serialize(stream, valor.Posicao);
            serializadorByte.Serialize(stream, (byte)valor.SinalGSM);
            serializadorEstadoAVL.Serialize(stream, valor.Status);
            serializadorByte.Serialize(stream, (byte)valor.SatelitesVisiveis);
            serializadorUshort.Serialize(stream, valor.RPM);
            serializadorUint.Serialize(stream, valor.Hodometro);
            serializadorHorimetro.Serialize(stream, valor.Horimetro);
            serializadorUshort.Serialize(stream, (ushort)(valor.PDOP * 100)); //Serialização em duas casas decimais, ex: 1.23 será só serializado como 123.
            serializadorByte.Serialize(stream, valor.Versao);
            serializadorByte.Serialize(stream, (byte)valor.PulsosTacografo);
            serializadorUshort.Serialize(stream, valor.CRC);
            SerializarString(stream, valor.SerialAVL, SerialAVLLength);
            SerializarString(stream, valor.PlacaVeiculo, PlacaVeiculoLength);
            serializadorByte.Serialize(stream, (byte)valor.VelocidadeGPS);
            SerializarFalha3ePorta(stream, valor); // Neste ponto, o serializadorEstadoFalha3 só consegue serializar 2 bits, o resto será preenchido com a porta nesta função.
            serializadorByte.Serialize(stream, (byte)valor.Servidor);
            serializadorUint.Serialize(stream, valor.NumeroPulsosNormal);
            serializadorUint.Serialize(stream, valor.NumeroPulsosReduzido);
            serializadorReduzida.Serialize(stream, valor.Reduzida);

            // The sensor byte keeps its slot so the fields after it stay at fixed offsets.
            serializadorSensores.Serialize(stream, valor.Sensores);
            // A null or empty driver is not written, but its nine bytes are skipped so consumption
            // and the fields after it keep their offsets. The fleet identifier below is handled
            // the same way.
            if (!String.IsNullOrEmpty(valor.Motorista))
            {
                SerializarString(stream, valor.Motorista, MotoristaLength);
            }
            else
            {
                stream.Position += MotoristaLength;
            }
            serializadorUint.Serialize(stream, valor.Consumo);
            serializadorUint.Serialize(stream, valor.HodometroTacoGPS);
            // The mute flag travels as one byte, 1 for true and 0 for false; on read any nonzero
            // byte becomes true.
            serializadorByte.Serialize(stream, Convert.ToByte(valor.Silenciado));
            serializadorPesoVeiculo.Serialize(stream, valor.Peso);
            serializadorEnderecoIP.Serialize(stream, valor.IPTablet);
            serializadorUshort.Serialize(stream, valor.PortaTablet);
            if (!String.IsNullOrEmpty(valor.IdentificadorFrota))
            {
                SerializarString(stream, valor.IdentificadorFrota, IdentificadorFrotaLength);
            }
            else
            {
                stream.Position += IdentificadorFrotaLength;
            }
        }

        public override StatusAvlV2 Deserialize(Stream stream)
        {
            var deserializadorByte = _factory.CreateDeserializer<byte>();
            var deserializadorUshort = _factory.CreateDeserializer<ushort>();
            var deserializadorUint = _factory.CreateDeserializer<uint>();
            var deserializadorEntidadeDestino = _factory.CreateDeserializer<EntidadeDestino>();
            var deserializadorPosicaoGPS = _factory.CreateDeserializer<PosicaoGPS>();
            var deserializadorEstadoAVL = _factory.CreateDeserializer<EstadoAVL>();
            var deserializadorHorimetro = _factory.CreateDeserializer<Horimetro>();
            var deserializadorPesoVeiculo = _factory.CreateDeserializer<PesoVeiculo>();
            var deserializadorEnderecoIP = _factory.CreateDeserializer<EnderecoIP>();
            var deserializadorReduzida = _factory.CreateDeserializer<Reduzida>();
            var deserializadorSensores = _factory.CreateDeserializer<Sensores>();

            var initPos = stream.Position;
            // Bytes from the message start to the end of the stream; the tail is read only when
            // this exceeds the offsets below, so trailing data after the message is counted too.
            var resto = stream.Length - initPos;

            var entidade = deserializadorEntidadeDestino.Deserialize(stream);
            if (entidade != EntidadeDestino.Servidor)
            {
                throw new DeserializeException(
                    $"Id inválido. Esperava {(int)EntidadeDestino.Servidor:X2} recebeu {(int)entidade:X2}");
            }

            var id = deserializadorByte.Deserialize(stream);
            if (id != (byte)IdMensagem.Status)
            {
                throw new DeserializeException($"Id inválido. Esperava {(byte)IdMensagem.Status:X2} recebeu {id:X2}");
            }

            var result = new StatusAvlV2();
            DeserializarDataEFlagsHodometro(stream, result);
            result.Posicao = deserializadorPosicaoGPS.Deserialize(stream);
            result.SinalGSM = deserializadorByte.Deserialize(stream);
            result.Status = deserializadorEstadoAVL.Deserialize(stream);
            result.SatelitesVisiveis = deserializadorByte.Deserialize(stream);
            result.RPM = deserializadorUshort.Deserialize(stream);
            result.Hodometro = deserializadorUint.Deserialize(stream);
            result.Horimetro = deserializadorHorimetro.Deserialize(stream);
            // Undoes the scaling applied in Serialize, giving back a double with two decimal
            // places.
            result.PDOP = deserializadorUshort.Deserialize(stream) / 100.0;
            result.Versao = deserializadorByte.Deserialize(stream);
            result.PulsosTacografo = deserializadorByte.Deserialize(stream);
            result.CRC = deserializadorUshort.Deserialize(stream);
            result.SerialAVL = DeserializarString(stream, SerialAVLLength);
            result.PlacaVeiculo = DeserializarString(stream, PlacaVeiculoLength);
            result.VelocidadeGPS = deserializadorByte.Deserialize(stream);
            // Must stay between VelocidadeGPS and Servidor to match the single byte written by
            // SerializarFalha3ePorta.
            DeserializarFalha3ePorta(stream, result);
            result.Servidor = deserializadorByte.Deserialize(stream);
            result.NumeroPulsosNormal = deserializadorUint.Deserialize(stream);
            result.NumeroPulsosReduzido = deserializadorUint.Deserialize(stream);
            result.Reduzida = deserializadorReduzida.Deserialize(stream);

            // More than 68 remaining bytes means the sensors byte exists; more than 69 means the
            // whole fixed tail is expected.
            if (resto > PosSensores)
            {
                result.Sensores = deserializadorSensores.Deserialize(stream);

                // The block from the driver to the fleet identifier is read as one unit, in the
                // same order Serialize writes it.
                if (resto > PosMotorista)
                {
                    result.Motorista = DeserializarString(stream, MotoristaLength);
                    result.Consumo = deserializadorUint.Deserialize(stream);
                    result.HodometroTacoGPS = deserializadorUint.Deserialize(stream);
                    result.Silenciado = Convert.ToBoolean(deserializadorByte.Deserialize(stream));
                    result.Peso = deserializadorPesoVeiculo.Deserialize(stream);
                    result.IPTablet = deserializadorEnderecoIP.Deserialize(stream);
                    result.PortaTablet = deserializadorUshort.Deserialize(stream);
                    result.IdentificadorFrota = DeserializarString(stream, IdentificadorFrotaLength);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes exactly length bytes: the UTF-8 bytes of str, cut to length or padded with zeros
        /// when shorter. For instance, a 5-byte fleet identifier in the 7-byte field is followed by
        /// 2 zero bytes. Null throws ArgumentNullException, so Serialize skips the slot for null or
        /// empty driver and fleet values instead of calling this.
        /// </summary>
        private static void SerializarString(Stream stream, string str, int length)
        {
            if (str == null)
                throw new ArgumentNullException("A propriedade string do StatusAvl não pode ser nula");

            var bytes = new byte[length];
            var dadosSerializados = Encoding.UTF8.GetBytes(str);

            var len = dadosSerializados.Length > length ? length : dadosSerializados.Length;

            System.Buffer.BlockCopy(dadosSerializados, 0, bytes, 0, len);

            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Decodes the field as UTF-8 and removes every non-ASCII character, including the
        /// replacement characters produced for invalid byte sequences. It then trims the zero
        /// padding from both ends.
        /// </summary>
        private static string DeserializarString(Stream stream, int length)
        {
            var bytes = new byte[length];

            stream.Read(bytes, 0, length);

            return Regex.Replace(Encoding.UTF8.GetString(bytes, 0, length), RegexASCII, string.Empty).Trim('\0');
        }

        /// <summary>
        /// Same six-byte packing as in SerializadorStatusAvl: hour, minute, second, day with the
        /// odometer version in its top two bits, month, and year modulo 100.
        /// </summary>
        private static void SerializarDataEFlagsHodometro(Stream stream, StatusAvlV2 status)
        {
            var dataHora = status.DataHora;
            var flags = (int)status.VersaoHodometro;

            // Usado em vez de BinaryReader para garantir que o LittleEndian será respeitado independentemente da plataforma
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                writer.Write((byte)dataHora.Hour);
                writer.Write((byte)dataHora.Minute);
                writer.Write((byte)dataHora.Second);
                writer.Write((byte)(flags | dataHora.Day)); //adiciona os dois primeiros bits das flags aos 6 primeiros do campo data
                writer.Write((byte)dataHora.Month);
                writer.Write((byte)(dataHora.Year % 100));
            }
        }

        /// <summary>
        /// An invalid date or time does not fail the message here. The DateTime constructor's
        /// exception is caught and the current local time is stored instead, while the odometer
        /// version is still taken from the fourth byte.
        /// </summary>
        private static void DeserializarDataEFlagsHodometro(Stream stream, StatusAvlV2 status)
        {
            using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                var bytes = reader.ReadBytes(6);
                try
                {
                    status.DataHora = new DateTime(
                    2000 + bytes[5],      // Ano
                    bytes[4],             // Mês
                    bytes[3] & 0x3F,      // Dia - O AND remove os dois primeiros bits da cadeia
                    bytes[0], bytes[1], bytes[2]);
                }
                catch (Exception e)
                {
                    status.DataHora = DateTime.Now;
                }

                status.VersaoHodometro = (VersaoSistemaHodometro)(bytes[3] & 0xC0); // Obtém os dois primeiros bits
            }
        }

        /// <summary>
        /// Packs Falha3 in the bits outside 0x30 and the door state in bits 4 and 5; for example,
        /// door value 2 with Falha3 0x01 gives 0x21. Only door values 0 to 3 survive the round
        /// trip, since the reader keeps just those two bits, and Falha3 must leave bits 4 and 5
        /// clear.
        /// </summary>
        private static void SerializarFalha3ePorta(Stream stream, StatusAvlV2 status)
        {
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                var flags = (int)status.Falha3;
                var porta = (int)status.Porta << 4;

                writer.Write((byte)(flags | porta));
            }
        }

        /// <summary>
        /// Splits the shared byte with the same masks: 0xCF for the Falha3 flags and 0x30 shifted
        /// down by four for the door state, so 0x21 yields Falha3 0x01 and door 2.
        /// </summary>
        private static void DeserializarFalha3ePorta(Stream stream, StatusAvlV2 status)
        {
            using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                var b = reader.ReadByte();

                status.Falha3 = (EstadoFalha3V2)(b & 0xCF); // 1100 1111
                status.Porta = (EstadoPorta)((b & 0x30) >> 4); //0011 0000
            }
        }
    }
}
