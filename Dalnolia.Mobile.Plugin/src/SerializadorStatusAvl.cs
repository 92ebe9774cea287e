/*
 * Converts a StatusAvl to and from a fixed-layout binary message. The message is a mandatory run
 * of fields in a set order, followed by an optional tail of sensors, driver and configuration
 * byte. On read, whether that tail is present is decided by how many bytes remain. Both directions
 * take per-type serializers from the injected factory and use them in the same sequence, so a
 * change to field order must be made in Serialize and Deserialize together. Private helpers pack
 * the date with odometer version, the fixed-width strings and the configuration flags, sharing the
 * stream position with the factory serializers.
 */
using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorStatusAvl : SerializadorBase<StatusAvl>
    {
        /// <summary>
        /// Fixed byte widths of the text fields: SerializarString pads or cuts to these, and
        /// DeserializarString reads exactly this many bytes.
        /// </summary>
        const int SerialAVLLength = 8;
        const int PlacaVeiculoLength = 10;
        const int MotoristaLength = 9;
        /// <summary>
        /// Offsets counted from the first byte of the message. On read, each optional tail field is
        /// taken only when more bytes remain than its offset.
        /// </summary>
        const int PosSensores = 68;
        const int PosMotorista = 69;
        const int PosConfigBits = 82;

        private readonly ISerializersFactory _factory;

        public SerializadorStatusAvl(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override void Serialize(Stream stream, StatusAvl valor)
        {
            var serializadorByte = _factory.CreateSerializer<byte>();
            var serializadorUshort = _factory.CreateSerializer<ushort>();
            var serializadorUint = _factory.CreateSerializer<uint>();
            var serializadorEntidadeDestino = _factory.CreateSerializer<EntidadeDestino>();
            var serializadorPosicaoGPS = _factory.CreateSerializer<PosicaoGPS>();
            var serializadorEstadoAVL = _factory.CreateSerializer<EstadoAVL>();
            var serializadorHorimetro = _factory.CreateSerializer<Horimetro>();
            var serializadorEstadoFalha1 = _factory.CreateSerializer<EstadoFalha1>();
            var serializadorEstadoFalha2 = _factory.CreateSerializer<EstadoFalha2>();
            var serializadorEstadoFalha3 = _factory.CreateSerializer<EstadoFalha3>();
            var serializadorReduzida = _factory.CreateSerializer<Reduzida>();
            var serializadorSensores = _factory.CreateSerializer<Sensores>();

            // Remembered so the configuration byte can be placed at a fixed offset from the
            // message start, however much of the optional tail was written.
            var initPos = stream.Position;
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
            serializadorEstadoFalha1.Serialize(stream, valor.Falha1);
            serializadorEstadoFalha2.Serialize(stream, valor.Falha2);
            serializadorByte.Serialize(stream, (byte)valor.CortesGPS);
            serializadorByte.Serialize(stream, (byte)valor.PulsosTacografo);
            serializadorUshort.Serialize(stream, valor.CRC);
            SerializarString(stream, valor.SerialAVL, SerialAVLLength);
            SerializarString(stream, valor.PlacaVeiculo, PlacaVeiculoLength);
            serializadorByte.Serialize(stream, (byte)valor.VelocidadeGPS);
            serializadorEstadoFalha3.Serialize(stream, valor.Falha3);
            serializadorByte.Serialize(stream, (byte)valor.Servidor);
            serializadorUint.Serialize(stream, valor.NumeroPulsosNormal);
            serializadorUint.Serialize(stream, valor.NumeroPulsosReduzido);
            serializadorReduzida.Serialize(stream, valor.Reduzida);

            // The sensors byte sits just before the driver field, so it is written whenever a
            // driver follows, even when its value is zero. With no sensors and no driver, both are
            // left out.
            if (valor.Sensores != 0x00 || !String.IsNullOrEmpty(valor.Motorista))
            {
                serializadorSensores.Serialize(stream, valor.Sensores);
            }
            if (!String.IsNullOrEmpty(valor.Motorista))
            {
                SerializarString(stream, valor.Motorista, MotoristaLength);
            }
            else
            {
                // With no driver but configuration bits to write, the nine-byte driver slot is
                // skipped rather than written, leaving whatever bytes the stream already holds
                // there.
                if (valor.ConfigBits != 0x00)
                    stream.Position += MotoristaLength;
            }
            // The configuration byte is written only when either of its parts is nonzero. The
            // position is then set absolutely, so the byte lands at offset 82 whatever the
            // branches above wrote or skipped.
            if (valor.ConfigBits != 0x00 || valor.BootSize != 0x00)
            {
                stream.Position = initPos + PosConfigBits;
                SerializarConfigFlags(stream, valor);
            }
        }

        public override StatusAvl Deserialize(Stream stream)
        {
            var deserializadorByte = _factory.CreateDeserializer<byte>();
            var deserializadorUshort = _factory.CreateDeserializer<ushort>();
            var deserializadorUint = _factory.CreateDeserializer<uint>();
            var deserializadorEntidadeDestino = _factory.CreateDeserializer<EntidadeDestino>();
            var deserializadorPosicaoGPS = _factory.CreateDeserializer<PosicaoGPS>();
            var deserializadorEstadoAVL = _factory.CreateDeserializer<EstadoAVL>();
            var deserializadorHorimetro = _factory.CreateDeserializer<Horimetro>();
            var deserializadorEstadoFalha1 = _factory.CreateDeserializer<EstadoFalha1>();
            var deserializadorEstadoFalha2 = _factory.CreateDeserializer<EstadoFalha2>();
            var deserializadorEstadoFalha3 = _factory.CreateDeserializer<EstadoFalha3>();
            var deserializadorReduzida = _factory.CreateDeserializer<Reduzida>();
            var deserializadorSensores = _factory.CreateDeserializer<Sensores>();

            var initPos = stream.Position;
            // Bytes from the message start to the end of the stream; it decides below which tail
            // fields exist, so any trailing data after the message is counted as part of it.
            var resto = stream.Length - initPos;

            // The destination and message id are checked first, so a stream holding another kind
            // of message fails with DeserializeException before any field is assigned.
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

            var result = new StatusAvl();

            DeserializarDataEFlagsHodometro(stream, result);

            result.Posicao = deserializadorPosicaoGPS.Deserialize(stream);
            result.SinalGSM = deserializadorByte.Deserialize(stream);
            result.Status = deserializadorEstadoAVL.Deserialize(stream);
            result.SatelitesVisiveis = deserializadorByte.Deserialize(stream);
            result.RPM = deserializadorUshort.Deserialize(stream);
            result.Hodometro = deserializadorUint.Deserialize(stream);
            result.Horimetro = deserializadorHorimetro.Deserialize(stream);
            result.Falha1 = deserializadorEstadoFalha1.Deserialize(stream);
            result.Falha2 = deserializadorEstadoFalha2.Deserialize(stream);
            result.CortesGPS = deserializadorByte.Deserialize(stream);
            result.PulsosTacografo = deserializadorByte.Deserialize(stream);
            result.CRC = deserializadorUshort.Deserialize(stream);
            result.SerialAVL = DeserializarString(stream, SerialAVLLength);
            result.PlacaVeiculo = DeserializarString(stream, PlacaVeiculoLength);
            result.VelocidadeGPS = deserializadorByte.Deserialize(stream);
            result.Falha3 = deserializadorEstadoFalha3.Deserialize(stream);
            result.Servidor = deserializadorByte.Deserialize(stream);
            result.NumeroPulsosNormal = deserializadorUint.Deserialize(stream);
            result.NumeroPulsosReduzido = deserializadorUint.Deserialize(stream);
            result.Reduzida = deserializadorReduzida.Deserialize(stream);

            // Mirrors the optional tail written by Serialize: more than 68 bytes means the sensors
            // byte is present, more than 69 adds the driver, and more than 82 adds the
            // configuration byte. That byte is reached by seeking past any gap after the driver.
            if (resto > PosSensores)
            {
                result.Sensores = deserializadorSensores.Deserialize(stream);

                if (resto > PosMotorista)
                {
                    result.Motorista = DeserializarString(stream, MotoristaLength);
                }
                if (resto > PosConfigBits)
                {
                    stream.Position = initPos + PosConfigBits;
                    DeserializarConfigFlags(stream, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes exactly length bytes: the UTF-8 encoding of str, cut to length bytes if longer or
        /// padded with zero bytes if shorter. For example, a 7-byte plate in the 10-byte field
        /// becomes those 7 bytes plus 3 zeros. A null string throws ArgumentNullException, which is
        /// why Serialize tests Motorista before calling this.
        /// </summary>
        private static void SerializarString(Stream stream, string str, int length)
        {
            if (str == null)
                throw new ArgumentNullException("A propriedade string do StatusAvl não pode ser nula");

            var bytes = new byte[length];
            var dadosSerializados = System.Text.Encoding.UTF8.GetBytes(str);

            var len = dadosSerializados.Length > length ? length : dadosSerializados.Length;

            System.Buffer.BlockCopy(dadosSerializados, 0, bytes, 0, len);

            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads a fixed-width field and trims the zero padding added by SerializarString from both
        /// ends of the decoded text.
        /// </summary>
        private static string DeserializarString(Stream stream, int length)
        {
            var bytes = new byte[length];

            stream.Read(bytes, 0, length);

            var s = System.Text.Encoding.UTF8.GetString(bytes, 0, length);
            System.Text.Encoding.UTF8.GetBytes(s.Trim('\0'));

            return s.Trim('\0');
        }

        /// <summary>
        /// Packs the timestamp into six bytes: hour, minute, second, day, month and two-digit year.
        /// The odometer version occupies the top two bits of the day byte, so day 17 with a version
        /// value of 0x40 gives 0x51. The version must use only bits 6 and 7, since the reader masks
        /// with 0xC0. The writer is opened with leaveOpen, so disposing it does not close the
        /// caller's stream.
        /// </summary>
        private static void SerializarDataEFlagsHodometro(Stream stream, StatusAvl status)
        {
            var dataHora = status.DataHora;
            var flags = (int)status.VersaoHodometro;

            // Usado em vez de BinaryReader para garitir que o LittleEndian será respeitado independentemente da plataforma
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
        /// Reverses SerializarDataEFlagsHodometro: the year is rebuilt as 2000 plus the last byte.
        /// A day, month or time out of range makes the DateTime constructor throw
        /// ArgumentOutOfRangeException, which is not caught here. A stream ending before six bytes
        /// makes the indexing fail.
        /// </summary>
        private static void DeserializarDataEFlagsHodometro(Stream stream, StatusAvl status)
        {
            using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                var bytes = reader.ReadBytes(6);

                status.DataHora = new DateTime(
                  2000 + bytes[5],      // Ano
                  bytes[4],             // Mês
                  bytes[3] & 0x3F,      // Dia - O AND remove os dois primeiros bits da cadeia
                  bytes[0], bytes[1], bytes[2]);

                status.VersaoHodometro = (VersaoSistemaHodometro)(bytes[3] & 0xC0); // Obtém os dois primeiros bits
            }
        }

        /// <summary>
        /// Packs ConfigBits into the top six bits and a two-bit boot-size code into the bottom two.
        /// The code is the BootSize enum value minus one, or 0 when BootSize is zero, and
        /// DeserializarConfigFlags reads code 0 back as Size1KWord. ConfigBits must leave bits 0
        /// and 1 clear, as the reader masks them off with 0xFC.
        /// </summary>
        private static void SerializarConfigFlags(Stream stream, StatusAvl status)
        {
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                var flags = (int)status.ConfigBits;
                var bootSize = (status.BootSize != 0x00) ? (int)status.BootSize - 1 : 0x00; // Configura o valor real para primeiro caso == 0

                writer.Write((byte)(flags | bootSize));
            }
        }

        private static void DeserializarConfigFlags(Stream stream, StatusAvl status)
        {
            using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                var body = reader.ReadByte();
                // The low two bits hold the boot-size code; the six bits above them are the
                // configuration flags taken from the same byte.
                var bootSize = body & 0x03;

                status.ConfigBits = (ConfigBits)(body & 0xFC); // 1111 1100

                // 0 -- 1KWords		| 1 -- 2KWords
                // 2 -- 4KWords (default max)	| 3 -- 4KWords 

                switch (bootSize)
                {
                    case 0:
                        status.BootSize = BootBlockSize.Size1KWord;
                        break;
                    case 1:
                        status.BootSize = BootBlockSize.Size2KWord;
                        break;
                    default:
                        status.BootSize = BootBlockSize.Size4KWord;
                        break;
                }
            }
        }
    }
}
