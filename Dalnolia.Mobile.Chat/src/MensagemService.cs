/*
 * Local Realm store for chat messages as the conversation screen shows them. Each public method
 * takes the lock inherited from BaseService and opens its own Realm instance. An empty group id
 * means the single individual chat, which GetChatIndividual creates on demand. Outgoing messages
 * are only queued here as AguardandoEnvio; MensagemSyncService later posts them and marks them
 * Enviada, and RemoveChats wipes the chat data.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Chat
{
    public class MensagemService : BaseService, IMensagemService
    {
        private readonly IOpAssistUserSessionService _opAssistUserSessionService;

        public MensagemService(IOpAssistUserSessionService opAssistUserSessionService)
        {
            _opAssistUserSessionService = opAssistUserSessionService;
        }

        /// <summary>
        /// Runs in a write transaction rather than a plain read because it may create the
        /// individual chat and it clears the chat's Notificar flag, which marks the chat as read.
        /// </summary>
        public IEnumerable<MensagemWrapper> Get(string grupoId)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        if (string.IsNullOrEmpty(grupoId))
                        {
                            var chatIndividual = GetChatIndividual(realm);
                            grupoId = chatIndividual.Id;
                        }

                        var chat = realm.Find<Chat>(grupoId);

                        // ToList builds plain wrappers before the Realm instance is disposed, so
                        // callers never touch managed objects afterwards. Time is shown as local
                        // HH:mm, e.g. 14:05.
                        var result = chat.Mensagens.AsEnumerable().Select(s => new MensagemWrapper
                        {
                            Texto = s.Conteudo,
                            Hora = s.DataHora.ToLocalTime().ToString("HH:mm"),
                            Icone = s.Icone,
                            Responsavel = s.Remetente?.Nome,
                            TipoMensagem = (TipoMensagem)s.TipoMensagem,
                            StatusMensagem = (EstadoEnvio)s.EstadoEnvio
                        }).ToList();

                        // Group chats carry Info; the individual chat made by GetChatIndividual
                        // has none, hence the check.
                        if (chat.Info != null)
                        {
                            chat.Info.Notificar = false;
                        }
                        
                        transaction.Commit();

                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the sender by id or inserts it; plain Add is enough because this branch only runs
        /// when no row with that id exists.
        /// </summary>
        private Remetente GetRemetenteMotorista(string idMotorista, string nomeMotorista, Realm realm)
        {
            var remetente = realm.Find<Remetente>(idMotorista);
            if (remetente == null)
            {
                remetente = new Remetente
                {
                    Id = idMotorista,
                    Nome = nomeMotorista
                };

                realm.Add(remetente);
            }

            return remetente;
        }

        /// <summary>
        /// Returns the first chat of type Individual, creating one with no Info if none exists, so
        /// callers get a chat even on a fresh store.
        /// </summary>
        private Chat GetChatIndividual(Realm realm)
        {
            var data = (int)TipoChat.Individual;
            var chat = realm.All<Chat>().FirstOrDefault(c => c.TipoChat == data);
            if (chat == null)
            {
                chat = new Chat { Info = null, TipoChat = data };
                realm.Add(chat, true);
            }

            return chat;
        }


        /// <summary>
        /// Stores an outgoing message as AguardandoEnvio so the next sync posts it. A non-empty icone
        /// marks it as an alert with urgent priority; otherwise it is plain text with normal
        /// priority.
        /// </summary>
        public void SaveMensagem(string mensagem, string grupoId, string icone = null)
        {
            // The session driver's Matricula becomes the sender id of every message saved here.
            var motorista = _opAssistUserSessionService.Motorista;
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var remetente = GetRemetenteMotorista(motorista.Matricula, motorista.Nome, realm);

                        Chat chat;
                        if (string.IsNullOrEmpty(grupoId))
                        {
                            chat = GetChatIndividual(realm);
                        }
                        else
                        {
                            chat = realm.Find<Chat>(grupoId);
                        }

                        // Example: icone "x" gives Alerta type and Urgente priority; null or ""
                        // gives Saida and Normal.
                        var isMensagemRapida = !string.IsNullOrEmpty(icone);
                        // Chave is a fresh GUID string; the sync service later finds the message
                        // by it with Find, so it acts as the primary key.
                        var novaMensagem = new Mensagem
                        {
                            Conteudo = mensagem,
                            Icone = icone,
                            TipoMensagem = isMensagemRapida ? (int)TipoMensagem.Alerta : (int)TipoMensagem.Saida,
                            EstadoEnvio = (int)EstadoEnvio.AguardandoEnvio,
                            DataRecebimento = System.DateTimeOffset.UtcNow.ToLocalTime(),
                            DataHora = System.DateTimeOffset.UtcNow.ToLocalTime(),
                            Chave = System.Guid.NewGuid().ToString(),
                            Prioridade = isMensagemRapida ? (int)PrioridadeMensagem.Urgente : (int)PrioridadeMensagem.Normal,
                            Chat = chat,
                            Remetente = remetente
                        };

                        realm.Add(novaMensagem, true);

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the session's device link flag first, outside the lock, then removes every chat,
        /// chat info, message and sender; alerts and quick replies are kept.
        /// </summary>
        public void RemoveChats()
        {
            _opAssistUserSessionService.SetDeviceVinculadoAVL(false);
            
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        realm.RemoveAll<Chat>();
                        realm.RemoveAll<ChatInfo>();
                        realm.RemoveAll<Mensagem>();
                        realm.RemoveAll<Remetente>();

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// ToList copies the strings out before the Realm instance is disposed.
        /// </summary>
        public IEnumerable<string> GetRespostas()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    return realm.All<RespostaRapida>().AsEnumerable().Select(s => s.Descricao).ToList();
                }
            }
        }
    }
}
