/*
 * Handles peripheral replies, which have no body past the id: the id itself says whether the
 * peripheral succeeded, failed or did not answer.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
    internal class SerializadorRespostaPeriferico : SerializadorBase<RespostaPeriferico>
    {
        private readonly ISerializersFactory _factory;

        public SerializadorRespostaPeriferico(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public override RespostaPeriferico Deserialize(Stream stream)
        {
            var byteSerializer = _factory.CreateDeserializer<byte>();
            var destinoEntidade = _factory.CreateDeserializer<EntidadeDestino>();

            var entidadeDestino = destinoEntidade.Deserialize(stream);

            // Any destination other than Servidor is rejected before the id is looked at.
            if (entidadeDestino != EntidadeDestino.Servidor)
                throw new DeserializeException(string.Format("Destino inválido. Esperava {0:X2} recebeu {1:X2}", (int)EntidadeDestino.Servidor, (int)entidadeDestino));

            var id = byteSerializer.Deserialize(stream);

            // Each of the three ids Decoder maps to this type returns a fixed outcome; any other
            // id throws, and the hex format in the message shows it as 0x followed by two digits.
            switch (id)
            {
                case (byte)IdMensagem.RespostaSucesso:
                    return RespostaPeriferico.Sucesso;
                case (byte)IdMensagem.RespostaSemSucesso:
                    return RespostaPeriferico.Falha;
                case (byte)IdMensagem.NaoRespondeu:
                    return RespostaPeriferico.NaoRespondeu;
                default:
                    throw new DeserializeException(string.Format("Id inválido. Recebeu 0x{0:X2}", id));
            }
        }

        public override void Serialize(Stream stream, RespostaPeriferico valor)
        {
            var byteSerializer = _factory.CreateSerializer<byte>();
            var destinoEntidade = _factory.CreateSerializer<EntidadeDestino>();

            // Writes only destination and id, so the value's own Id must be the one that encodes
            // its outcome.
            destinoEntidade.Serialize(stream, valor.Entidade);
            byteSerializer.Serialize(stream, (byte)valor.Id);
        }
    }
}
