/*
 * Turns a byte stream into a typed packet and back: a fixed-size header followed by a message body
 * whose type depends on its destination and message id. Decodificar reads the header, peeks at the
 * destination and id, rewinds, and then hands the whole body to the serializer picked by
 * IdentificarMensagem. Codificar writes the body first and the header last, because the header
 * needs the body length. Every serializer comes from the injected factory on each call, and both
 * methods set Position, so the stream must be seekable.
 */
using System;
using System.IO;
using System.Text;

namespace Dalnolia.Mobile.Plugin
{
    public class Decoder : IAVLDecoder
    {
        /// <summary>
        /// Supplies the header, destination, id and body serializers on every call.
        /// </summary>
        private readonly ISerializersFactory _factory;

        public Decoder(ISerializersFactory factory)
        {
            _factory = factory;
        }

        public Pacote Decodificar(Stream stream)
        {
            var headerSerializer = _factory.CreateDeserializer<CabecalhoPacote>();
            var destinationSerializer = _factory.CreateDeserializer<EntidadeDestino>();
            var idSerializer = _factory.CreateDeserializer<IdMensagem>();

            var headerPkt = headerSerializer.Deserialize(stream);
            // Remembered so that the destination and id read below are only a peek; the body
            // serializers read and check those two fields again themselves.
            var pos = stream.Position;
            var destino = destinationSerializer.Deserialize(stream);
            var idMsg = idSerializer.Deserialize(stream);
            // Rewinds to the start of the body; without this the body serializer would begin after
            // the destination and id and reject the message.
            stream.Position = pos;
            var msgType = IdentificarMensagem(destino, idMsg);
            var bodySerializer = _factory.CreateDeserializer(msgType);
            return new Pacote(headerPkt)
            {
                Mensagem = (Mensagem)bodySerializer.DeserializeObject(stream)
            };
        }

        public void Codificar(Stream stream, Mensagem mensagem, IdModulo origem, IdModulo destino)
        {
            var headerSerializer = _factory.CreateSerializer<CabecalhoPacote>();
            var bodySerializer = _factory.CreateSerializer(mensagem.GetType());
            var initPosition = stream.Position;
            stream.Position += CabecalhoPacote.Tamanho; //Pula os bytes reservados para o cabecalho
            bodySerializer.SerializeObject(stream, mensagem);
            // Counts everything from the end of the header slot to the end of the stream, so the
            // body must be the last thing in the stream. Example: an empty stream and a 20-byte
            // body give Length = Tamanho + 20 and a total of 20. A body over 65535 bytes wraps in
            // the ushort cast.
            var lenTotalMessage = (ushort)(stream.Length - (initPosition + CabecalhoPacote.Tamanho));
            // Goes back to fill the header slot; afterwards the stream sits right after the
            // header, not at the end of the body.
            stream.Position = initPosition;
            var headerPkt = new CabecalhoPacote
            {
                Origem = origem,
                Destino = destino,
                TamanhoTotal = lenTotalMessage
            };
            headerSerializer.Serialize(stream, headerPkt);
        }


        /// <summary>
        /// Chooses the body type from the destination and then the id; an unknown destination, or
        /// an id not listed for it, throws DeserializeException.
        /// </summary>
        private static Type IdentificarMensagem(EntidadeDestino entidade, IdMensagem idMsg)
        {
            switch (entidade)
            {
                case EntidadeDestino.Servidor:
                    return GetTypeMensagemServidor(idMsg);
                case EntidadeDestino.AVL:
                    return GetTypeMensagemAVL(idMsg);
                default:
                    throw new DeserializeException(string.Format("Não encontradas mensagens para entidade de destino {0}", entidade));
            }
        }

        private static Type GetTypeMensagemServidor(IdMensagem idMsg)
        {
            switch (idMsg)
            {
                case IdMensagem.Status:
                    return typeof(StatusAvlV2);
                case IdMensagem.Telemetria:
                    return typeof(Telemetria);
                case IdMensagem.RespostaSucesso:
                // Three ids share one type; the id itself carries the outcome, which
                // SerializadorRespostaPeriferico decodes.
                case IdMensagem.RespostaSemSucesso:
                case IdMensagem.NaoRespondeu:
                    return typeof(RespostaPeriferico);
                case IdMensagem.Resposta:
                    return typeof(RespostaAVL);
                default:
                    throw new DeserializeException($"Mensagem Servidor. Não encontrado tipo para a mensagem: {idMsg}");
            }
        }

        private static Type GetTypeMensagemAVL(IdMensagem idMsg)
        {
            switch (idMsg)
            {
                case IdMensagem.PLEDS:
                    return typeof(PLED);
                default:
                    throw new DeserializeException($"Mensagem AVL. Não encontrado tipo para a mensagem: {idMsg}");
            }
        }
    }
}
