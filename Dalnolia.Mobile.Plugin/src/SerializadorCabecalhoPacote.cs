/*
 * Writes and reads the packet header as a start marker byte, origin and destination module ids,
 * and the body length as a ushort, in that order. Each field goes through a serializer from the
 * factory, so its byte layout is set there. Reading rejects any start byte other than
 * InicioDefault before reading the rest.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    public class SerializadorCabecalhoPacote : SerializadorBase<CabecalhoPacote>
    {
        private readonly ISerializersFactory _factory;

        public SerializadorCabecalhoPacote(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override void Serialize(Stream stream, CabecalhoPacote valor)
        {
            var byteSerializer = _factory.CreateSerializer<byte>();
            var idModuleSerializer = _factory.CreateSerializer<IdModulo>();
            var ushortSerializer = _factory.CreateSerializer<ushort>();

            // The marker comes from the header value, while decoding insists on InicioDefault, so a header
            // with another Inicio cannot be read back.
            byteSerializer.Serialize(stream, valor.Inicio);
            idModuleSerializer.Serialize(stream, valor.Origem);
            idModuleSerializer.Serialize(stream, valor.Destino);
            ushortSerializer.Serialize(stream, valor.TamanhoTotal);
        }

        public override CabecalhoPacote Deserialize(Stream stream)
        {
            var byteSerializer = _factory.CreateDeserializer<byte>();
            var idModuleSerializer = _factory.CreateDeserializer<IdModulo>();
            var ushortSerializer = _factory.CreateDeserializer<ushort>();

            var inicio = byteSerializer.Deserialize(stream);

            // Fails fast on a misaligned or foreign stream, before any further bytes are consumed.
            if (inicio != CabecalhoPacote.InicioDefault)
            {
                throw new DeserializeException(string.Format("Inicio do pacote incorreto. Espera {0}, valor atual {1}", CabecalhoPacote.InicioDefault, inicio));
            }

            // Object initializer assignments run in textual order, which here is the wire order:
            // Origem, Destino, then TamanhoTotal.
            return new CabecalhoPacote
            {
                Origem = idModuleSerializer.Deserialize(stream),
                Destino = idModuleSerializer.Deserialize(stream),
                TamanhoTotal = ushortSerializer.Deserialize(stream)
            };
        }
    }
}
