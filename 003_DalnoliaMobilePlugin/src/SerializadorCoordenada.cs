using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    /// Coordinates travel as 32-bit integers of degrees times -600000, that is units of 1/600000
    /// degree with the sign flipped.
    /// </summary>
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
            // Example: longitude -46.5 becomes 27900000.
            uintMultipleSerializer.Serialize(stream, (uint)(valor.Longitude * -600000f));
            uintMultipleSerializer.Serialize(stream, (uint)(valor.Latitude * -600000f));
        }

        public override Coordenada Deserialize(Stream stream)
        {
            var uintMultipleSerializer = _factory.CreateDeserializer<uint>();

            // Reads the integer back as unsigned; the multiply by ulong.MaxValue and cast to long
            // negates it, so 27900000 becomes -46.5.
            float longitude = (long)(ulong.MaxValue * uintMultipleSerializer.Deserialize(stream)) / 600000f;
            float latitude = (long)(ulong.MaxValue * uintMultipleSerializer.Deserialize(stream)) / 600000f;
            return new Coordenada(latitude, longitude);
        }
    }
}
