/*
 * Two-way message sync between the local Realm store and the server. ExecuteAsync queues, on the
 * main thread, a send pass followed by a receive pass. The send pass snapshots all AguardandoEnvio
 * messages under the lock, posts them outside it, and on HTTP 200 marks exactly those messages
 * Enviada. The receive pass downloads the driver's chats, writes senders, then chats and messages
 * in one transaction, and announces changes through MessagingCenter: IBadgeMensagem for the
 * individual chat, IBadgeGrupo for groups and IUpdateMensagem so open message lists reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Refit;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    public class MensagemSyncService : BaseService, IMensagemSyncService, ISyncService, IUpdateMensagem, IBadgeMensagem, IBadgeGrupo
    {
        private readonly IOpAssistUserSessionService _opAssistUserSessionService;
        private readonly IConfiguracaoSharedService _configuracaoSharedService;

        public MensagemSyncService(IOpAssistUserSessionService opAssistUserSessionService, IConfiguracaoSharedService configuracaoSharedService) : base(opAssistUserSessionService.IpPorta)
        {
            _opAssistUserSessionService = opAssistUserSessionService;
            _configuracaoSharedService = configuracaoSharedService;
        }

        /// <summary>
        /// The work is handed to Device.BeginInvokeOnMainThread, so the returned task completes
        /// once it is queued, not when sending and receiving finish. Sending runs before receiving.
        /// </summary>
        public async Task ExecuteAsync()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await EnviarMensagensAsync();
                await ReceberMensagensAsync();
            });
        }

        /// <summary>
        /// Groups pending messages by chat and posts them together, then marks them Enviada only on
        /// HTTP 200. Any failure is swallowed, so the messages stay AguardandoEnvio and are retried on the
        /// next run.
        /// </summary>
        private async Task EnviarMensagensAsync()
        {
            // The request is built entirely inside the lock while Realm objects are read; the
            // network call happens after the lock is released.
            ListaDeChats listaDeChats;
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    var estadoEnvio = (int)EstadoEnvio.AguardandoEnvio;

                    var chatsRequest = new List<ChatRequest>();
                    // Messages are grouped by chat id: pending m1 and m2 in chat A and m3 in chat
                    // B yield two ChatRequests, A with [m1, m2] and B with [m3].
                    foreach (var item in realm.All<Mensagem>().Where(s => s.EstadoEnvio == estadoEnvio))
                    {
                        var chatOutput = chatsRequest
                            .FirstOrDefault(w => w.Id == item.Chat.Id);

                        if (chatOutput == null)
                        {
                            chatOutput = ToChatRequest(item.Chat);
                            chatsRequest.Add(chatOutput);
                        }
                        chatOutput.Mensagens.Add(ToMensagemRequest(item));
                    }

                    // Nothing pending: returning here also releases the lock and disposes the
                    // Realm instance.
                    if (chatsRequest == null || !chatsRequest.Any())
                        return;

                    // Only one sender goes in Remetentes, the one of the first queued message; for
                    // messages saved by MensagemService.SaveMensagem that is the session driver.
                    var idRemetente = chatsRequest.FirstOrDefault().Mensagens.FirstOrDefault().IdRemetente;
                    var remetenteRequest = ToRemetenteRequest(realm.Find<Remetente>(idRemetente));

                    listaDeChats = new ListaDeChats()
                    {
                        Chats = chatsRequest,
                        Remetentes = new List<RemetenteRequest> { remetenteRequest }
                    };
                }
            }

            try
            {
                // IdOperacao must fit in a short; e.g. 40000 throws OverflowException, which the
                // catch below absorbs, so nothing is posted that run and the messages stay
                // pending.
                var idOperacao = Convert.ToInt16(_opAssistUserSessionService.IdOperacao);
                // When the configuration says the device must be linked, linking is awaited before
                // the post.
                if(_configuracaoSharedService.VincularDeviceAvl(idOperacao))
                {
                    await _configuracaoSharedService.EfetuarVinculoDeviceAvl(idOperacao);
                }

                var httpStatus = await Api.PostMensagemAsync(_opAssistUserSessionService.AccessToken, listaDeChats);

                if (httpStatus == HttpStatusCode.OK)
                {
                    lock (__lockObj)
                    {
                        using (var realm = GetRealmInstance())
                        {
                            using (var transaction = realm.BeginWrite())
                            {
                                // Only messages in this snapshot are marked; any queued while the
                                // post was in flight stay AguardandoEnvio for the next run.
                                var idMessages = listaDeChats.Chats
                                    .SelectMany(s => s.Mensagens);

                                foreach (var item in idMessages)
                                {
                                    var msg = realm.Find<Mensagem>(item.Chave);
                                    msg.EstadoEnvio = (int)EstadoEnvio.Enviada;
                                    realm.Add(msg, true);
                                }

                                transaction.Commit();
                            }
                        }
                    }
                    
                    // Lets subscribed message lists reload and show the new send status.
                    MessagingCenter.Send<IUpdateMensagem>(this, nameof(IUpdateMensagem));
                }
            }
            catch (ApiException)
            {
            }
            catch(Exception)
            {
            }
        }

        private async Task ReceberMensagensAsync()
        {
            var motorista = _opAssistUserSessionService.Motorista;
            if (motorista != null)
            {
                try
                {
                    // Messages are fetched by the driver's Matricula; a reply with no chats skips
                    // the write and all notifications, and any error is swallowed until the next
                    // run.
                    var chatsRecebidos = await Api.GetMensagensAsync(motorista.Matricula, _opAssistUserSessionService.AccessToken, _opAssistUserSessionService.AppType);
                    if (chatsRecebidos.Chats.Any())
                    {
                        SaveMensagensRecebidas(chatsRecebidos);
                    }
                }
                catch (Exception)
                {
                }
            }
            
        }

        /// <summary>
        /// Senders are stored before chats so that Find&lt;Remetente&gt; inside PersistChats sees
        /// them within the same transaction.
        /// </summary>
        private void SaveMensagensRecebidas(ListaDeChats chatsRecebidos)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        PersistRemetentes(chatsRecebidos.Remetentes, realm);
                        PersistChats(chatsRecebidos.Chats, realm);

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts each sender by id, so a known id gets its Nome replaced; a null list is ignored.
        /// </summary>
        private void PersistRemetentes(List<RemetenteRequest> remetentes, Realm realm)
        {
            if (remetentes != null)
            {
                foreach (var remetenteRequest in remetentes)
                {
                    var novoRemetente = new Remetente
                    {
                        Id = remetenteRequest.Id,
                        Nome = remetenteRequest.Nome
                    };
                    
                    realm.Add(novoRemetente, true);
                }
            }
        }

        /// <summary>
        /// The badge flags collect across the loop so each badge message is sent at most once per
        /// call, however many chats arrive.
        /// </summary>
        private void PersistChats(List<ChatRequest> chats, Realm realm)
        {
            if (chats != null)
            {
                Chat chat = null;

                var individualBadge = false;
                var grupoBadge = false;

                foreach (var chatRequest in chats)
                {
                    ChatInfo chatInfo = null;                    
                    // A fetched or new ChatInfo gets Notificar = true, the unread flag that
                    // MensagemService.Get clears when the chat is opened.
                    if (chatRequest.Info != null)
                    {
                        chatInfo = realm.Find<ChatInfo>(chatRequest.Info.Id);
                        if (chatInfo == null)
                        {
                            chatInfo = new ChatInfo
                            {
                                Descricao = chatRequest.Info.Descricao,
                                Id = chatRequest.Info.Id
                            };

                        }
                        chatInfo.Notificar = true;
                    }

                    // Tipo is compared case-insensitively with "individual", the lowercase form
                    // ToChatRequest sends; any other value is treated as a group.
                    if (chatRequest.Tipo.ToLower() == TipoChat.Individual.ToString().ToLower())
                    {
                        var tipoChatIndividual = (int)TipoChat.Individual;
                        // The individual chat is reused whatever id the server sent; an existing
                        // one keeps its current Info.
                        chat = realm.All<Chat>().Where(c => c.TipoChat == tipoChatIndividual).FirstOrDefault();
                        if (chat == null)
                        {
                            chat = new Chat { Info = chatInfo, TipoChat = tipoChatIndividual };
                        }

                        individualBadge = true;
                    }
                    else
                    {
                        var tipoChatGrupo = (int)TipoChat.Grupo;
                        // Group chats are matched by Info.Id in memory after AsEnumerable; an
                        // unmatched id creates a new group chat.
                        chat = realm.All<Chat>().Where(c => c.TipoChat == tipoChatGrupo).AsEnumerable()
                           .FirstOrDefault(w => w.Info.Id == chatInfo.Id);
                        if (chat == null)
                        {
                            chat = new Chat { Info = chatInfo, TipoChat = (int)TipoChat.Grupo };
                        }

                        grupoBadge = true;
                    }

                    // Upserting the chat also stores a new ChatInfo it links to.
                    realm.Add(chat, true);

                    foreach (var mensagemRequest in chatRequest.Mensagens)
                    {
                        // Remetente is null when the id was not in the received sender list;
                        // MensagemService.Get reads it with ?.
                        var remetente = realm.Find<Remetente>(mensagemRequest.IdRemetente);
                        // DataHora keeps its first 19 characters, the yyyy-MM-ddTHH:mm:ss form
                        // that ToMensagemRequest writes, so a fraction or offset suffix is dropped
                        // and the time is parsed with the device's local offset. The upsert by
                        // Chave means a message received twice is overwritten, not duplicated.
                        var mensagem = new Mensagem
                        {
                            Chat = chat,
                            Chave = mensagemRequest.Chave,
                            Conteudo = mensagemRequest.Conteudo,
                            DataHora = DateTimeOffset.Parse(mensagemRequest.DataHora.Substring(0, 19)),
                            DataRecebimento = DateTimeOffset.UtcNow,
                            EstadoEnvio = (int)EstadoEnvio.Recebida,
                            Estado = (int)Estado.Nova,
                            Icone = mensagemRequest.Icone,
                            Remetente = remetente,
                            Prioridade = (int)mensagemRequest.Prioridade.ToEnum<PrioridadeMensagem>(),
                            TipoMensagem = (int)TipoMensagem.Entrada
                        };

                        realm.Add(mensagem, true);
                    }
                }

                if (individualBadge)
                {
                    MessagingCenter.Send<IBadgeMensagem>(this, nameof(IBadgeMensagem));
                }
                if (grupoBadge)
                {
                    MessagingCenter.Send<IBadgeGrupo>(this, nameof(IBadgeGrupo));
                }

                // Sent on every call that gets past the null check, even when no chat needed a
                // badge.
                MessagingCenter.Send<IUpdateMensagem>(this, nameof(IUpdateMensagem));
            }
        }

        /// <summary>
        /// Tipo is the lowercase enum name, "individual" or "grupo", which PersistChats compares
        /// case-insensitively on the way back.
        /// </summary>
        private ChatRequest ToChatRequest(Chat chat)
        {
            return new ChatRequest
            {
                Id = chat.Id,
                Info = ToChatInfoRequest(chat.Info),
                Tipo = ((TipoChat)chat.TipoChat).ToString().ToLower()
            };
        }

        /// <summary>
        /// DataHora is sent as local time with no offset, e.g. 2:05 pm gives ...T14:05:00; the enum
        /// fields go as lowercase names.
        /// </summary>
        private MensagemRequest ToMensagemRequest(Mensagem mensagem)
        {
            return new MensagemRequest
            {
                Chave = mensagem.Chave,
                Conteudo = mensagem.Conteudo,
                DataHora = mensagem.DataHora.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss"),
                Estado = ((Estado)mensagem.Estado).ToString().ToLower(),
                Icone = mensagem.Icone,
                IdRemetente = mensagem.Remetente.Id,
                Prioridade = ((PrioridadeMensagem)mensagem.Prioridade).ToString().ToLower(),
                Tipo = ((TipoMensagem)mensagem.TipoMensagem).ToString().ToLower()
            };
        }

        /// <summary>
        /// Returns null for the individual chat, which GetChatIndividual creates without Info.
        /// </summary>
        private ChatInfoResponse ToChatInfoRequest(ChatInfo info)
        {
            if (info == null)
            {
                return null;
            }

            return new ChatInfoResponse
            {
                Descricao = info.Descricao,
                Id = info.Id
            };
        }

        private RemetenteRequest ToRemetenteRequest(Remetente remetente)
        {
            return new RemetenteRequest
            {
                Id = remetente.Id,
                Nome = remetente.Nome
            };
        }
    }
}
