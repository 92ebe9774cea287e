/*
 * Decodes a telemetry message that this class only reads; Serialize throws NotSupportedException.
 * After the destination and message id are checked, offsets are counted from the byte after the
 * id. Many values are not contiguous: counters and times take the high nibbles of bytes spread
 * over the message. Helpers therefore seek to absolute offsets, read, and restore the position so
 * the sequential reads can continue. Which trailing fields exist depends on how many bytes remain
 * and on the version byte read first; versions above 2, version 4 and version 5 each add fields at
 * their own offsets.
 */
using System;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorTelemetria : SerializadorBase<Telemetria>
    {
        /// <summary>
        /// Remaining-byte thresholds: more than TamanhoA bytes after the id means the driver block
        /// is present, and more than TamanhoB adds the clutch fields and the version-specific
        /// extras.
        /// </summary>
        private const long TamanhoA = 64;
        private const long TamanhoB = 78;
        private const int MotoristaLength = 9;

        private readonly ISerializersFactory _factory;

        public SerializadorTelemetria(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override Telemetria Deserialize(Stream stream)
        {
            var deserializadorByte = _factory.CreateDeserializer<byte>();
            var deserializadorUint = _factory.CreateDeserializer<uint>();
            var deserializadorUshort = _factory.CreateDeserializer<ushort>();
            var deserializadorEntidadeDestino = _factory.CreateDeserializer<EntidadeDestino>();
            var deserializadorTipoTelemetria = _factory.CreateDeserializer<TipoTelemetria>();
            var deserializadorHorimetro = _factory.CreateDeserializer<Horimetro>();
            var deserializadorCoordenada = _factory.CreateDeserializer<Coordenada>();

            var entidade = deserializadorEntidadeDestino.Deserialize(stream);
            if (entidade != EntidadeDestino.Servidor)
            {
                throw new DeserializeException(
                    $"Destino inválido. Esperava {(int)EntidadeDestino.Servidor:X2} recebeu {(int)entidade:X2}");
            }
            var id = deserializadorByte.Deserialize(stream);
            if (id != (byte)IdMensagem.Telemetria)
            {
                throw new DeserializeException($"Id inválido. Esperava {(byte)IdMensagem.Telemetria:X2} recebeu {id:X2}");
            }

            // Offset zero for every absolute seek below is the version byte. resto runs to the end
            // of the stream, so trailing data after the message would count as part of it.
            var inicio = stream.Position;
            var resto = stream.Length - inicio;

            // Fields are read mostly in order. DeserializarDataHora restores the position to just
            // after the version byte, so TipoTelemetria reads the same byte as the hour. Bit 7 of
            // that byte marks a partial telemetry, and its low five bits hold the hour. The seek
            // to offset 6 then skips the rest of the date block.
            var result = new Telemetria();
            //Versão
            result.Versao = deserializadorByte.Deserialize(stream);
            //claculando a data
            result.DataHora = DeserializarDataHora(stream, inicio);
            //setando da telemetria
            result.TipoTelemetria = deserializadorTipoTelemetria.Deserialize(stream);
            //voltando para 6 que é na posição inicial do hodometro
            stream.Seek(inicio + 6, SeekOrigin.Begin);
            //setando o hodomitro
            result.Hodometro = deserializadorUint.Deserialize(stream);
            //Tempo verde
            result.TempoDentroFaixaVerde = DeserializarTempo(stream, deserializadorUshort);
            //tempo faixa verde
            result.TempoFaixaVerde = DeserializarTempo(stream, deserializadorUshort);
            //quantidade de partidas
            result.QtdPartidasMotor = deserializadorByte.Deserialize(stream);
            //tempo horimetro motor
            result.TempoHorimetroMotor = DeserializarTempo(stream, deserializadorUshort);
            //tempo em movimento
            result.TempoMovimento = DeserializarTempo(stream, deserializadorUshort);
            //Qtd excesso de giro
            result.QtdExcessosGiroMaximo = DeserializarQtdComplexa(stream, inicio, 19, 17);
            //Qtd excesso de velocidade sem chuva
            result.QtdExcessoVelocidadeSemChuva = deserializadorByte.Deserialize(stream);
            //tempo excesso de velocidade sem chuva
            result.TempoExcessoVelocidadeSemChuva = DeserializarTempo(stream, deserializadorUshort);
            //qtd excesso de velocidade com chuva
            result.QtdExcessoVelocidadeComChuva = deserializadorByte.Deserialize(stream);
            //tempo excesso velocidade com chuva
            result.TempoExcessoVelocidadeComChuva = DeserializarTempo(stream, deserializadorUshort);
            //tempo excesso de  giro maximo
            result.TempoExcessoGiroMaximo = DeserializarQtdComplexa(stream, inicio, 20, 23, 28);
            //qtd aceleracoes
            result.QtdAceleracoes = deserializadorByte.Deserialize(stream);
            //qtd frenadems
            result.QtdFrenagens = deserializadorByte.Deserialize(stream);
            //qtd bonguela beta
            result.QtdBanguela = deserializadorByte.Deserialize(stream);
            //aqui avanca 2 bytes que nao estao sendo utilizados
            stream.Seek(2, SeekOrigin.Current);
            //velocidade maxima
            result.VelocidadeMaxima = deserializadorByte.Deserialize(stream);
            //faixa de giro1
            result.TempoFaixaDeGiro1 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de giro2
            result.TempoFaixaDeGiro2 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de giro3
            result.TempoFaixaDeGiro3 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de giro 4
            result.TempoFaixaDeGiro4 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de giro 5
            result.TempoFaixaDeGiro5 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 1
            result.TempoFaixaVelocidade1 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 2
            result.TempoFaixaVelocidade2 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 3
            result.TempoFaixaVelocidade3 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 4
            result.TempoFaixaVelocidade4 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 5
            result.TempoFaixaVelocidade5 = DeserializarTempo(stream, deserializadorUshort);
            //faixa de velocidade 6
            result.TempoFaixaVelocidade6 = DeserializarTempo(stream, deserializadorUshort);
            //Qtd excesso de giro parado
            result.QtdExcessoGiroParado = DeserializarQtdComplexa(stream, inicio, 31, 33);
            //tempo excesso  de giro parado
            result.TempoExcessoGiroParado = DeserializarQtdComplexa(stream, inicio, 35, 37, 39);
            //qtd excesso de giro com sensor
            result.QtdExcessosGiroComSensor = DeserializarQtdComplexa(stream, inicio, 41, 43);
            //tempo excesso de giro com sensor
            result.TempoExcessoGiroComSensor = DeserializarQtdComplexa(stream, inicio, 45, 47, 49);
            //qtd acionamento freio estacionamento
            result.QtdAcionamentoFreioEstacionamento = deserializadorByte.Deserialize(stream);
            //qtd acionamento freio pe
            result.QtdAcionamentoFreioPe = deserializadorByte.Deserialize(stream);
            //qtd acioinamento sensor1
            result.QtdAcionamentoSensor1 = deserializadorByte.Deserialize(stream);
            //tempo sensor 1
            result.TempoSensor1 = DeserializarTempo(stream, deserializadorUshort);
            //qtd acionamento sensor2
            result.QtdAcionamentoSensor2 = deserializadorByte.Deserialize(stream);
            //tempo sensor2
            result.TempoSensor2 = DeserializarTempo(stream, deserializadorUshort);
            //qtd acionamento sensor3
            result.QtdAcionamentoSensor3 = deserializadorByte.Deserialize(stream);
            //tempo acionamento sensor 3
            result.TempoSensor3 = DeserializarTempo(stream, deserializadorUshort);
            // Read here although its location depends on the version. The helper leaves the
            // position unchanged, so the driver block below still starts right after the sensor-3
            // time.
            result.IdSequencial = DeserializarIDSequencial(stream, deserializadorUshort, result.Versao, inicio);


            if (resto > TamanhoA) // SizeofTelemetria - 14 ( percurso e tipo )
            {
                // The driver block continues sequentially from where the sensor-3 time left the
                // stream.
                result.Tipo = deserializadorByte.Deserialize(stream);
                result.Motorista = StreamExtensions.ReadString(stream, MotoristaLength);

                result.QtdVezesParadoMotorLigado = deserializadorByte.Deserialize(stream);
                result.TempoParadoMotorLigado = deserializadorUshort.Deserialize(stream);


                if (resto > TamanhoB) // SizeofTelemetria - 14 ( percurso e tipo, usado na v1.2 da Telemetria )
                {
                    result.QtdUsoIncorretoEmbreagem = deserializadorByte.Deserialize(stream);
                    result.TempoUsoIncorretoEmbreagem = deserializadorUshort.Deserialize(stream);

                    // The version-specific fields below are reached by absolute seeks, so each
                    // lands at its fixed offset regardless of where the sequential reads stopped.
                    if (result.Versao == 5)
                    {
                        stream.Seek(inicio + 77, SeekOrigin.Begin);
                        result.HorimetroAbsoluto = deserializadorHorimetro.Deserialize(stream);
                    }

                    // Versions 3 and above carry the coordinate at offset 80.
                    if (result.Versao > 2)
                    {
                        //as outras infos estao defasadas por 2 bytes
                        stream.Seek(inicio + 80, SeekOrigin.Begin);
                        //fazendo a deserializacao das coordenadas
                        result.Coordenada = deserializadorCoordenada.Deserialize(stream);
                    }
                    // Null for versions other than 4 and 5. The helper restores the position, and
                    // the version-4 pedal counter is then reached by its own absolute seek.
                    result.ConsumoAbsoluto = DeserializarConsumo(stream, deserializadorUint, result.Versao, inicio);
                    
                    if (result.Versao == 4)
                    {
                        stream.Seek(inicio + 92, SeekOrigin.Begin);
                        result.QtdAtaquesPedalAcelerador = deserializadorByte.Deserialize(stream);
                    }

                }
            }
            return result;
        }

        public override void Serialize(Stream stream, Telemetria valor)
        {
            throw new NotSupportedException("A serialização de telemetria não é suportada");
        }

        /// <summary>
        /// Reads the twelve-byte date block starting one byte after the version, then returns the
        /// stream to where it was, even when the DateTime constructor throws on invalid values.
        /// Day, month, year and minute follow the hour byte. The seconds come from the high nibbles
        /// of bytes 9 and 11 of the block, so 0x3A and 0x2F give 0x32, which is 50 seconds.
        /// </summary>
        private DateTime DeserializarDataHora(Stream stream, long inicio)
        {
            var initPos = stream.Position;
            stream.Seek(inicio + 1, SeekOrigin.Begin);

            try
            {
                using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
                {
                    var bytes = reader.ReadBytes(12);

                    return new DateTime(
                        //atenção, o ano é só os dois caracteres, sendo necessário incrementar em 2000
                        2000 + bytes[3],           // Ano
                        bytes[2],                  // Mês
                        bytes[1],                  // Dia
                        bytes[0] & 0x1F,           // Horas - O AND remove os três primeiros bits da cadeia
                        bytes[4],                  // Minuto
                        bytes[9] & 0xF0 | (bytes[11] & 0xF0) >> 4 //Segundos - combina os quatro bits altos dos bytes 9 e 11
                        );
                }
            }
            finally
            {
                stream.Seek(initPos, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Keeps the low twelve bits of the 16-bit value, so results range from 0 to 4095 and the
        /// top four bits are discarded; for example, 0x3ABC becomes 0x0ABC, which is 2748.
        /// </summary>
        private ushort DeserializarTempo(Stream stream, IDeserializer<ushort> deserializador)
        {
            return (ushort)(deserializador.Deserialize(stream) & 0xFFF);
        }

        /// <summary>
        /// Builds an 8-bit count from the high nibbles of two bytes at absolute offsets. The first
        /// byte supplies the upper four bits and the second the lower four, so bytes 0x5? and 0x9?
        /// give 0x59, which is 89. The position is restored before returning, leaving the caller's
        /// sequential reads unaffected.
        /// </summary>
        private byte DeserializarQtdComplexa(Stream stream, long inicio, long byte1, long byte2)
        {
            var initPos = stream.Position;

            stream.Seek(inicio + byte1, SeekOrigin.Begin);
            var b1 = stream.ReadByte();
            stream.Seek(inicio + byte2, SeekOrigin.Begin);
            var b2 = stream.ReadByte();

            stream.Seek(initPos, SeekOrigin.Begin);
            return (byte)(b1 & 0xF0 | (b2 & 0xF0) >> 4);
        }

        /// <summary>
        /// Three-nibble variant giving a 12-bit value from 0 to 4095. The high nibbles of the three
        /// bytes become bits 8 to 11, 4 to 7 and 0 to 3, so 0x1?, 0x2? and 0x3? give 0x123, which
        /// is 291. The position is restored as in the two-byte form.
        /// </summary>
        private ushort DeserializarQtdComplexa(Stream stream, long inicio, long byte1, long byte2, long byte3)
        {
            var initPos = stream.Position;

            stream.Seek(inicio + byte1, SeekOrigin.Begin);
            var b1 = stream.ReadByte();
            stream.Seek(inicio + byte2, SeekOrigin.Begin);
            var b2 = stream.ReadByte();
            stream.Seek(inicio + byte3, SeekOrigin.Begin);
            var b3 = stream.ReadByte();

            stream.Seek(initPos, SeekOrigin.Begin);
            return (ushort)((b1 & 0xF0) << 4 | (b2 & 0xF0 | (b3 & 0xF0) >> 4));
        }

        /// <summary>
        /// Versions above 4 store a 16-bit id at offset 88, read with the position saved and
        /// restored. Earlier versions pack it into the high nibbles at offsets 56 and 59, so there
        /// it is at most 255.
        /// </summary>
        private ushort DeserializarIDSequencial(Stream stream, IDeserializer<ushort> deserializador, byte versao, long inicio)
        {
            if (versao > 4)
            {
                var initPos = stream.Position;
                stream.Seek(inicio + 88, SeekOrigin.Begin);
                var id = deserializador.Deserialize(stream);
                stream.Seek(initPos, SeekOrigin.Begin);
                return id;
            }
            else
            {
                return DeserializarQtdComplexa(stream, inicio, 56, 59);
            }
        }

        /// <summary>
        /// Returns the 32-bit absolute consumption at offset 88 for version 4 or at offset 90 for
        /// version 5, and null for every other version, restoring the position in every case. In
        /// version 5, offsets 88 and 89 hold the 16-bit id read by DeserializarIDSequencial.
        /// </summary>
        private uint? DeserializarConsumo(Stream stream, IDeserializer<uint> deserializador, byte versao, long inicio)
        {
            var initPos = stream.Position;
            uint? resultado = null;
            if (versao == 4)
            {
                stream.Seek(inicio + 88, SeekOrigin.Begin);
                resultado = deserializador.Deserialize(stream);
            }
            else if (versao == 5)
            {
                stream.Seek(inicio + 90, SeekOrigin.Begin);
                resultado = deserializador.Deserialize(stream);
            }

            stream.Seek(initPos, SeekOrigin.Begin);
            return resultado;
        }
    }
}
