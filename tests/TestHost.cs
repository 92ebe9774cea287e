using System.Net;
using System.Net.Sockets;
using Dalnolia.Mobile.Bus;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Server;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    /// <summary>
    ///     A fresh world for each test: a new data folder (local storage and databases), the Forms host, the
    ///     device stand-ins, and a server stand-in of its own; the App started on it as the start program
    ///     does, and what the user does on its screens.
    /// </summary>
    public static class TestHost
    {
        private static WebApplication _server;

        public const string Cnpj = "11222333000181";

        /// <summary>The server stand-in's address as the user types it ("127.0.0.1:port").</summary>
        public static string ServerUrl { get; private set; }

        public static ServerState Server { get; private set; }

        public static PlatformModule Platform { get; } = new PlatformModule();

        /// <summary>What the App posted to the server stand-in, of that kind.</summary>
        public static List<System.Text.Json.Nodes.JsonNode> Posted(string kind) => Server.PostedOf(kind);

        /// <summary>
        ///     The trip logs' services each App built (Home builds one of its own). One whose trip a test left running keeps its
        ///     per-minute speed log going, which would write into the next test's data: the next test stops it first.
        /// </summary>
        private class LogServices : Autofac.Module
        {
            private static readonly List<Triip.LogAnttService> Built = new();

            protected override void AttachToComponentRegistration(Autofac.Core.IComponentRegistry registry, Autofac.Core.IComponentRegistration registration) =>
                registration.Activated += (_, e) => { if (e.Instance is Triip.LogAnttService s) lock (Built) Built.Add(s); };

            public static void StopAll()
            {
                lock (Built)
                    foreach (var s in Built)
                        ((System.Timers.Timer)typeof(Triip.LogAnttService).GetField("_timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s))?.Stop();
                Built.Clear();
            }
        }

        public static async Task StartAsync()
        {
            if (_server == null)
                IoCContainer.Instance.RegisterModule(new LogServices());
            LogServices.StopAll();
            FormsHost.Init();
            await FormsHost.IdleAsync(30000);

            var dataDir = Path.Combine(Path.GetTempPath(), "dalnolia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("DALNOLIA_DATA_DIR", dataDir);
            DeviceSettings.Current = new DeviceSettings();

            FormsHost.AlertHandler = FormsHost.DefaultAnswer;
            while (FormsHost.Errors.TryDequeue(out _)) { }
            while (FormsHost.Alerts.TryDequeue(out _)) { }
            LocalStorageService.Init();
            ConnectivityService.Init();
            DeviceIdService.Init();
            LocationService.Init();

            if (_server != null)
                await _server.StopAsync();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerUrl = $"127.0.0.1:{port}";
            _server = Program.Create($"http://{ServerUrl}", Path.Combine(AppContext.BaseDirectory, "data"));
            Server = (ServerState)_server.Services.GetService(typeof(ServerState));
            await _server.StartAsync();
        }

        /// <summary>
        ///     Starts the App as host/Program.cs does (the syncs mapped, new App(Platform).SendStart() on the UI
        ///     thread), in a fresh world unless it is a restart (a new App on the same data folder).
        /// </summary>
        public static async Task StartAppAsync(bool restart = false)
        {
            if (!restart)
                await StartAsync();
            RequestSyncService.Map(RequestSyncType.Chat, () => Resolve<Chat.IMensagemSyncService>());
            RequestSyncService.Map(RequestSyncType.DispositivoComunicacoes, () => Resolve<Chat.IMensagemSyncService>());
            RequestSyncService.Map(RequestSyncType.Logs, () => Resolve<Triip.IMonitriipSyncService>());
            RequestSyncService.Map(RequestSyncType.SendApontamentosRequest, () => Resolve<Apontamento.IApontamentoSyncService>());
            await Ui(() => new App(Platform).SendStart());
            // The screens of earlier Apps must not answer this one's messages (AVL, QR code).
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        ///     A signed-in session as setup leaves it, given by hand: the server, the company's configuration downloaded
        ///     (unless not), the operation, driver 1234 and a vehicle.
        /// </summary>
        public static async Task SignInAsync(string operacao = "1", string veiculo = "1001", string placa = "ABC1D23", bool configuracao = true)
        {
            await StartAppAsync();
            Session.SetIpPorta(ServerUrl);
            Session.SetCnpjEmpresa(Cnpj);
            if (configuracao)
                await Resolve<IConfiguracaoService>().LoadConfiguracoesFromServer();
            Session.SetOperacao(operacao, Cnpj);
            Session.SetMotorista(new MotoristaWrapper { Codigo = "1", Matricula = "1234", Nome = "JOÃO DA SILVA", Cpf = "12345678909" });
            Session.SetVeiculo(new VeiculoWrapper { Codigo = "1", Identificador = veiculo, Placa = placa, SerialAvl = "0" });
            Session.SetHoraInicioSessao();
        }

        /// <summary>
        ///     Goes on with setup from the screen on, as a new user does (manual setup, the server stand-in, the
        ///     company, driver 1234, vehicle 1001, the operation), until Home or the given screen; gives the screens passed.
        /// </summary>
        public static async Task<List<Type>> SetupAsync(string operacao = "Linhas Regulares", Type until = null)
        {
            var screens = new List<Type>();
            while (!(Screen is HomePage) && Screen.GetType() != until)
            {
                screens.Add(Screen.GetType());
                switch (Screen)
                {
                    case Bus.MainPage _: await Tap("Configuração manual"); break;
                    case CheckIpPortaPage _: await Enter("valor", ServerUrl); await Tap("confirmar"); break;
                    case CnpjEmpresaPage _: await Enter("cnpj", "11.222.333/0001-81"); await Tap("confirmar"); break;
                    case MotoristaPage _: await Enter("matricula", "1234"); await Tap("validar"); await Tap("btnConfirm"); break;
                    case VeiculoPage _: await Choose<VeiculoWrapper>(v => v.Identificador == "1001"); break;
                    case OperacaoPage _: await Choose<OperacaoWrapper>(o => o.Descricao == operacao); break;
                }
                Assert.NotEqual(screens.Last(), Screen.GetType());
            }
            return screens;
        }

        public static T Resolve<T>() => IoCContainer.Instance.Resolve<T>();

        public static IOpAssistUserSessionService Session => Resolve<IOpAssistUserSessionService>();

        /// <summary>The page on screen.</summary>
        public static Page Screen => FormsHost.CurrentPage;

        public static T Vm<T>() => Assert.IsType<T>(Screen.BindingContext);

        public static Headless.AlertInfo LastAlert => FormsHost.Alerts.Last();

        /// <summary>Does on the UI thread what the user does, waits until the screen settles and checks nothing failed there.</summary>
        public static async Task Ui(Func<Task> work)
        {
            await FormsHost.InvokeAsync(work);
            await FormsHost.IdleAsync(30000);
            Assert.Empty(FormsHost.Errors);
        }

        public static Task Ui(Action action) => Ui(() => { action(); return Task.CompletedTask; });

        public static Task Run(System.Windows.Input.ICommand command, object parameter = null) => Ui(() => command.Execute(parameter));

        public static IEnumerable<Element> Descendants(Element e) =>
            ((IElementController)e).LogicalChildren.Concat(e is ListView l ? new[] { l.HeaderElement, l.FooterElement } : new Element[0])
                .Where(c => c != null).SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>Types into the entry named so (x:Name) on the screen.</summary>
        public static Task Enter(string entry, string text) => Ui(() => Screen.FindByName<Entry>(entry).Text = text);

        /// <summary>Taps the button named so (x:Name) on the screen or inside the element, else the one showing that text.</summary>
        public static Task Tap(string button, Element inside = null) => Ui(() =>
            ((IButtonController)((inside ?? Screen).FindByName<Button>(button) ?? Descendants(Screen).OfType<Button>().First(b => b.Text == button))).SendClicked());

        /// <summary>Taps the rows matching in the screen's list, then (unless not) its confirm button.</summary>
        public static Task Choose<T>(Func<T, bool> which, bool confirm = true) => Ui(() =>
        {
            var lista = Descendants(Screen).OfType<ListViewConfirm>().First();
            var listView = lista.FindByName<ListView>("listView");
            var itens = listView.ItemsSource.Cast<object>().ToList();
            foreach (var item in itens.OfType<T>().Where(which).ToList())
                listView.NotifyRowTapped(itens.IndexOf(item), null);
            if (confirm)
                ((IButtonController)lista.FindByName<Button>("btnConfirm")).SendClicked();
        });

        /// <summary>Holds the camera of the screen's scanner over a QR code of the text.</summary>
        public static Task Scan(string text) => Ui(() => Descendants(Screen).OfType<ZXingScannerView>().Single().ScanFile(QrPicture(text)));

        /// <summary>Waits for work started off the UI thread (a sync, a timer) until the condition holds, then checks it.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 600 && !await FormsHost.InvokeAsync(() => Task.FromResult(condition())); i++)
                await Task.Delay(25);
            await FormsHost.IdleAsync(30000);
            Assert.True(await FormsHost.InvokeAsync(() => Task.FromResult(condition())));
        }

        /// <summary>A camera picture (TGA in the data folder) of a QR code holding the text.</summary>
        private static string QrPicture(string text)
        {
            var image = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300 } }.Write(text);
            var header = new byte[18];
            header[2] = 2;
            BitConverter.GetBytes((short)image.Width).CopyTo(header, 12);
            BitConverter.GetBytes((short)image.Height).CopyTo(header, 14);
            (header[16], header[17]) = (32, 0x28);
            var file = Path.Combine(Environment.GetEnvironmentVariable("DALNOLIA_DATA_DIR"), Guid.NewGuid() + ".tga");
            File.WriteAllBytes(file, header.Concat(image.Pixels).ToArray());
            return file;
        }
    }
}
