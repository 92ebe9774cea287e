/*
 * Tests the chat module through its screens. OpenChatAsync signs in, downloads the alerts and
 * opens the chat TabbedPage from Home. Vm reads the view model of one tab, and Mensagens gathers
 * the messages of one Tipo from every post to the chat endpoint. Loading and sending run in the
 * background, so the tests wait with Until or FormsHost.IdleAsync before asserting. Most tests end
 * by checking that FormsHost recorded no errors.
 */
using System.Text.Json.Nodes;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class ChatTests
    {
        /// <summary>
        ///     Session of driver 1234, the alerts and quick replies downloaded, and the chat screen opened from the home menu.
        ///     Without the configuration the sync asks no link of the device to the AVL, whose service keeps the first server
        ///     address it saw (the sync test changes it).
        /// </summary>
        private static async Task<TabbedPage> OpenChatAsync()
        {
            await SignInAsync(configuracao: false);
            await Resolve<IDownloadChatSharedService>().LoadAlertasAsync();
            await Ui(() => Resolve<Bus.IHomeService>().NavigateToAsync(MenuItemType.Chat));
            // Screen is then the Alerts tab, the first child of the TabbedPage, so its Parent is
            // the chat page itself.
            return (TabbedPage)Screen.Parent;
        }

        private static T Vm<T>(TabbedPage chat, int tab) => (T)chat.Children[tab].BindingContext;

        /// <summary>
        /// Flattens posts, then chats, then messages, so a count covers every sync so far: after
        /// the second send, the saida count is 2.
        /// </summary>
        private static List<JsonNode> Mensagens(string tipo) => Posted("chat")
            .SelectMany(p => p["Chats"].AsArray()).SelectMany(c => c["Mensagens"].AsArray()).Where(m => (string)m["Tipo"] == tipo).ToList();

        [Fact]
        public async Task TheChatScreenOpensWithItsAlertsMessagesAndGroupsTabs()
        {
            var chat = await OpenChatAsync();

            Assert.IsType<MainPage>(chat);
            Assert.Equal(new[] { typeof(AlertaPage), typeof(MensagemPage), typeof(GrupoPage) }, chat.Children.Select(c => c.GetType()));
            Assert.Equal(new[] { "Alertas", "Mensagens", "Grupos" }, chat.Children.Select(c => ((Base.BaseViewModel)c.BindingContext).Title));
            // At opening, the chat page's own title is that of its first tab.
            Assert.Equal("Alertas", ((MainViewModel)chat.BindingContext).Title);
            Assert.Equal(new[] { "Emergência a bordo", "Ônibus lotado", "Solicito contato", "Cheguei ao terminal" },
                Vm<AlertaViewModel>(chat, 0).Items.Select(a => a.Descricao));
            Assert.Empty(FormsHost.Errors);
        }

        [Fact]
        public async Task AnAlertPickedAndConfirmedIsSentAsAnUrgentMessageAndTheMessagesTabOpens()
        {
            var chat = await OpenChatAsync();
            // The Alerts tab holds one ListView and one confirm Button; Single throws if either is
            // missing or repeated.
            var confirm = (ListViewConfirm)((ContentPage)chat.Children[0]).Content;
            var list = confirm.Children.OfType<ListView>().Single();
            var button = confirm.Children.OfType<Button>().Single();
            var alertas = ((IEnumerable<AlertaWrapper>)list.ItemsSource).ToList();

            // Tapping the picked alert again unpicks it: nothing to confirm.
            await FormsHost.InvokeAsync(() => { list.NotifyRowTapped(1, null); list.NotifyRowTapped(1, null); });
            Assert.False(button.IsVisible);
            await FormsHost.InvokeAsync(() => list.NotifyRowTapped(1, null));
            Assert.True(button.IsVisible);
            await Run(button.Command, button.CommandParameter);

            await Until(() => Vm<MensagemViewModel>(chat, 1).Items.Any(m => m.StatusMensagem == EstadoEnvio.Enviada));
            // Confirming an alert switches the tabbed page to the Messages tab.
            Assert.Same(chat.Children[1], chat.CurrentPage);
            var mensagem = Vm<MensagemViewModel>(chat, 1).Items.Single(m => m.StatusMensagem == EstadoEnvio.Enviada);
            // On screen the icon is the alert's UrlSvg, while the post carries the icon name,
            // urgent priority and the driver's matricula.
            Assert.Equal(("Ônibus lotado", TipoMensagem.Alerta, alertas[1].UrlSvg, "JOÃO DA SILVA"),
                (mensagem.Texto, mensagem.TipoMensagem, mensagem.Icone, mensagem.Responsavel));
            var enviado = Assert.Single(Mensagens("alerta"));
            Assert.Equal(("Ônibus lotado", "icon-poltrona", "urgente", "1234"),
                ((string)enviado["Conteudo"], (string)enviado["Icone"], (string)enviado["Prioridade"], (string)enviado["IdRemetente"]));
            Assert.Empty(FormsHost.Errors);
        }

        [Fact]
        public async Task AMessageIsSentUnlessEmptyAndAQuickReplyOnlyFillsTheText()
        {
            var chat = await OpenChatAsync();
            var conversa = Vm<MensagemViewModel>(chat, 1);
            await FormsHost.InvokeAsync(() => chat.CurrentPage = chat.Children[1]);
            await Until(() => conversa.DataLoaded);

            // With no text, Enviar sends nothing: Items is still empty further down.
            await Run(conversa.EnviarClickCommand);
            // The quick-reply prompt is answered through AlertHandler: Cancel leaves the text
            // null, and Buttons[1] picks the second reply.
            FormsHost.AlertHandler = a => a.Cancel;
            await Run(conversa.RespostaRapidaClickCommand);
            Assert.Null(conversa.Mensagem);
            FormsHost.AlertHandler = a => a.Buttons[1];
            await Run(conversa.RespostaRapidaClickCommand);
            await FormsHost.IdleAsync();
            Assert.Equal("Estou a caminho", conversa.Mensagem);
            // The quick reply only filled the text box; nothing was sent.
            Assert.Empty(conversa.Items);

            conversa.Mensagem = "Saindo da garagem";
            await Run(conversa.EnviarClickCommand);
            await Until(() => Mensagens("saida").Count == 1);
            // A sent message clears the box to an empty string, not null, and is posted with
            // normal priority.
            Assert.Equal("", conversa.Mensagem);
            Assert.Equal("Saindo da garagem", conversa.Items.Single(m => m.TipoMensagem == TipoMensagem.Saida).Texto);
            Assert.Equal(("Saindo da garagem", "normal"), ((string)Mensagens("saida")[0]["Conteudo"], (string)Mensagens("saida")[0]["Prioridade"]));
        }

        [Fact]
        public async Task SyncPostsPendingMessagesAndShowsReceivedOnesInTheChatAndUnreadGroups()
        {
            var chat = await OpenChatAsync();
            var conversa = Vm<MensagemViewModel>(chat, 1);
            var grupos = Vm<GrupoViewModel>(chat, 2);
            await FormsHost.InvokeAsync(() => chat.CurrentPage = chat.Children[2]);
            await Until(() => grupos.DataLoaded);
            // No groups exist before the first sync.
            Assert.True(grupos.SemGrupos);

            // With the server out of reach the message stays waiting, and goes out with the next sync.
            Session.SetIpPorta("127.0.0.1:1");
            Resolve<IMensagemService>().SaveMensagem("Pneu furado na Av. Brasil", null);
            await Resolve<IMensagemSyncService>().ExecuteAsync();
            await FormsHost.IdleAsync();
            Assert.Empty(Posted("chat"));
            Session.SetIpPorta(ServerUrl);
            // Back on the test server, an immediate chat sync sends the waiting message and brings
            // back one received message and one group.
            Resolve<IRequestSyncService>().ExecuteNow(RequestSyncType.Chat);

            await Until(() => grupos.Items.Count == 1 && conversa.Items.Count == 2);
            Assert.Equal(EstadoEnvio.Enviada, conversa.Items.Single(m => m.TipoMensagem == TipoMensagem.Saida).StatusMensagem);
            var recebida = conversa.Items.Single(m => m.TipoMensagem == TipoMensagem.Entrada);
            Assert.Equal(("Bom dia, João. Confirme a saída do veículo 1001.", "Central de Operações"), (recebida.Texto, recebida.Responsavel));
            // Notificacao marks unread messages in the group; opening the group clears the mark.
            Assert.Equal(("Linhas Regulares", true), (grupos.Items[0].Descricao, grupos.Items[0].Notificacao));

            await Run(grupos.ItemClickCommand, grupos.Items[0]);
            // The group opens as a separate MensagemPage, which becomes FormsHost.CurrentPage; the
            // test waits until it has loaded.
            await Until(() => FormsHost.CurrentPage is MensagemPage && ((MensagemViewModel)FormsHost.CurrentPage.BindingContext).DataLoaded);
            var grupo = (MensagemViewModel)FormsHost.CurrentPage.BindingContext;
            Assert.Equal("Linhas Regulares", grupo.Title);
            Assert.Equal("Desvio na Av. Brasil até as 10h.", grupo.Items.Single().Texto);
            Assert.False(grupos.Items.Single().Notificacao);

            // Sending into the group: neither the driver's own message nor what was delivered comes back.
            var badges = 0;
            // Counts the group badge notices raised while sending and syncing; the expected count
            // is zero.
            MessagingCenter.Subscribe<IBadgeGrupo>(this, nameof(IBadgeGrupo), _ => badges++);
            grupo.Mensagem = "Ciente do desvio";
            await Run(grupo.EnviarClickCommand);
            await Until(() => Mensagens("saida").Count == 2);
            await Resolve<IMensagemSyncService>().ExecuteAsync();
            await FormsHost.IdleAsync();
            MessagingCenter.Unsubscribe<IBadgeGrupo>(this, nameof(IBadgeGrupo));
            Assert.Equal(0, badges);
            // The group lists the received message and the driver's own message once each, with no
            // copy added by the sync.
            Assert.Equal(new[] { TipoMensagem.Entrada, TipoMensagem.Saida }, grupo.Items.Select(m => m.TipoMensagem));
            Assert.Empty(FormsHost.Errors);
        }
    }
}
