/*
 * Stores a coordinate as two 32-bit integers, longitude first and then latitude, each scaled by
 * -600000 so that one unit is 1/600000 degree.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorCoordenada : SerializadorBase<Coordenada>
    {
        private readonly ISerializersFactory _factory;

        public SerializadorCoordenada(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override void Serialize(Stream stream, Coordenada valor)
        {
            var uintMultipleSerializer = _factory.CreateSerializer<uint>();
            // Example: longitude -46.5 becomes 27900000; a positive 10 becomes -6000000 as int,
            // carried as 4288967296 once reinterpreted as uint.
            uintMultipleSerializer.Serialize(stream, unchecked((uint)(int)(valor.Longitude * -600000f)));
            uintMultipleSerializer.Serialize(stream, unchecked((uint)(int)(valor.Latitude * -600000f)));
        }

        public override Coordenada Deserialize(Stream stream)
        {
            var uintMultipleSerializer = _factory.CreateDeserializer<uint>();

            // Reads the integer back as unsigned and reinterprets it as signed; dividing by -600000
            // restores the sign, so 27900000 becomes -46.5.
            float longitude = unchecked((int)uintMultipleSerializer.Deserialize(stream)) / -600000f;
            float latitude = unchecked((int)uintMultipleSerializer.Deserialize(stream)) / -600000f;
            // The constructor takes latitude first, which is the reverse of the wire order.
            return new Coordenada(latitude, longitude);
        }
    }
}
