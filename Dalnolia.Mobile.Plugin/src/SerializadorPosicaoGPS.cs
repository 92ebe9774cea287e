/*
 * Stores a GPS fix as scaled longitude and latitude, as in SerializadorCoordenada, followed by one
 * byte each for speed, direction and precision.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorPosicaoGPS : SerializadorBase<PosicaoGPS>
    {
        private readonly ISerializersFactory _factory;

        public SerializadorPosicaoGPS(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override void Serialize(Stream stream, PosicaoGPS valor)
        {
            var uintMultipleSerializer = _factory.CreateSerializer<uint>();
            var byteMultipleSerializer = _factory.CreateSerializer<byte>();

            // Same -600000 scaling as the coordinate serializer, so -46.5 becomes 27900000.
            uintMultipleSerializer.Serialize(stream, unchecked((uint)(int)(valor.Longitude * -600000f)));
            uintMultipleSerializer.Serialize(stream, unchecked((uint)(int)(valor.Latitude * -600000f)));
            byteMultipleSerializer.Serialize(stream, (byte)valor.Velocidade);
            // Direction is halved to fit one byte; 270 is stored as 135.
            byteMultipleSerializer.Serialize(stream, (byte)(valor.Direcao / 2f));
            byteMultipleSerializer.Serialize(stream, (byte)valor.Precisao);
        }

        public override PosicaoGPS Deserialize(Stream stream)
        {
            var uintMultipleSerializer = _factory.CreateDeserializer<uint>();
            var byteMultipleSerializer = _factory.CreateDeserializer<byte>();

            return new PosicaoGPS()
            {
                Longitude = unchecked((int)uintMultipleSerializer.Deserialize(stream)) / -600000f,
                Latitude = unchecked((int)uintMultipleSerializer.Deserialize(stream)) / -600000f,
                Velocidade = byteMultipleSerializer.Deserialize(stream),
                Direcao = byteMultipleSerializer.Deserialize(stream) * 2,
                Precisao = byteMultipleSerializer.Deserialize(stream)
            };
        }
    }
}
