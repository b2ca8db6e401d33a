/*
 * Exercises the features whose effects land outside the test process: mail delivered to a local
 * SMTP listener on port 2525, links handed to a browser command found on PATH, an update download
 * through an HTTP proxy that then starts an updater, and the form's tray icon under a real window
 * manager. Each test first reads how long a program's log is, then acts, then polls with
 * Tela.Esperar until the new tail that Novo reads shows the expected entry, so output from earlier
 * tests is ignored. The constructor starts the services and extends PATH once per process, while
 * Tela.Iniciar runs for every test instance. Private handlers and fields are reached by reflection
 * with the Membros flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraNavBar;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// The jobs that end in another program: the mail server (Python's smtpd), the browser and the
    /// update server with its updater (stand-ins in stubs/), all started and registered by
    /// scripts/servicos.sh; and the window's tray icon.
    /// </summary>
    public class ExternosTests
    {
        /// <summary>
        /// Instance members of either visibility, used to reach the private handlers and fields of
        /// FormMenu, ucConfiguracao, NotifyIcon and NavBarItem.
        /// </summary>
        private const BindingFlags Membros = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// The mail listener appends every received message to this log, so it is read only from an
        /// offset taken just before each send.
        /// </summary>
        private static readonly string Smtp = Path.Combine(Path.GetTempPath(), "managernfse-smtp.log");
        /// <summary>
        /// The browser command on PATH writes this log, and each opened link is expected to add one
        /// line.
        /// </summary>
        private static readonly string Navegador = Path.Combine(Ambiente.Raiz, ".run", "navegador.log");
        /// <summary>
        /// Static, so the value is shared by every instance; xUnit builds a new instance per test,
        /// and the flag keeps the services and PATH from being set up again.
        /// </summary>
        private static bool servicos;

        public ExternosTests()
        {
            // Runs before the flag check, so every test instance gets the UI setup even when the
            // services are already running.
            Tela.Iniciar();
            if (servicos) return;
            Ambiente.IniciarServicos();
            // The ':' separator is the Unix form, and putting the directory first makes its
            // browser command win over any other of the same name on PATH. Processes the program
            // starts inherit this variable.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Ambiente.Raiz, "stubs", "navegador") + ":" + Environment.GetEnvironmentVariable("PATH"));
            // Set only after both steps succeed, so a failure in IniciarServicos is tried again by
            // the next test.
            servicos = true;
        }

        /// <summary>
        /// What a program appended to its log since the given length.
        /// </summary>
        private static string Novo(string log, long desde)
        {
            // OpenOrCreate makes a log that does not exist yet read as empty instead of throwing,
            // and FileShare.ReadWrite allows reading while the writing program still holds the
            // file open.
            using (var leitor = new FileStream(log, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            {
                // Skips what was already there when Tamanho was read. For example, desde = 4000 on
                // a 4500-byte log returns only the last 500 bytes.
                leitor.Seek(desde, SeekOrigin.Begin);
                return new StreamReader(leitor).ReadToEnd();
            }
        }

        /// <summary>
        /// Returns 0 when the file does not exist, which matches Novo creating the file empty.
        /// </summary>
        private static long Tamanho(string log)
        {
            var arquivo = new FileInfo(log);
            return arquivo.Exists ? arquivo.Length : 0;
        }

        /// <summary>
        /// The messages the DebuggingServer printed since the given length, each as its text (it
        /// prints every line as a Python bytes literal).
        /// </summary>
        private static List<string> Mensagens(long desde)
        {
            // The text before the first start banner is dropped, and a chunk without the end
            // banner is a message still being written, so it is left for a later poll. Each line
            // is trimmed, lines of two characters or fewer are dropped, and the first two and the
            // last character are cut. For example, b'To: x' (8 chars) becomes Substring(2, 5) =
            // To: x, and b'' becomes an empty line, which Anexo needs as a separator.
            return Novo(Smtp, desde).Split(new[] { "---------- MESSAGE FOLLOWS ----------" }, StringSplitOptions.None).Skip(1)
                .Where(x => x.Contains("------------ END MESSAGE ------------"))
                .Select(x => string.Join("\n", x.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 2).Select(l => l.Substring(2, l.Length - 3))))
                .ToList();
        }

        /// <summary>
        /// The decoded content of the message's base64 part of the given type.
        /// </summary>
        private static byte[] Anexo(string mensagem, string tipo)
        {
            var linhas = mensagem.Split('\n').ToList();
            // The match is case-insensitive. If no header matches, FindIndex gives -1 and Skip(-1)
            // skips nothing, so the search starts at the top of the message.
            var inicio = linhas.FindIndex(l => l.StartsWith("Content-Type: " + tipo, StringComparison.OrdinalIgnoreCase));
            // The part's headers end at the first empty line, and the body starts after it. The
            // body ends at the next empty line or at a MIME boundary line starting with --, and
            // its wrapped base64 lines are joined with no separator before decoding.
            var corpo = linhas.Skip(inicio).SkipWhile(l => l.Length > 0).Skip(1).TakeWhile(l => l.Length > 0 && !l.StartsWith("--"));
            return Convert.FromBase64String(string.Concat(corpo));
        }

        [Fact]
        public void EmailDaNotaTratadaChegaComXmlEPdfETesteDaConfiguracao()
        {
            var config = Ambiente.Configuracao(Ambiente.RecriarBanco());
            config.ConfigImpressao.ImpressaoLocal = true;
            config.ConfigImpressao.EnviarEmail = true;
            config.ConfigImpressao.HabilitarExportacaoPdf = true;
            // The PDF folder is created next to DirTemp through '..', and FullName resolves that
            // segment so the stored path is absolute.
            config.ConfigImpressao.CaminhoArquivoExportacao = Directory.CreateDirectory(Path.Combine(config.DiretoriosAplicacao.DirTemp, "..", "Pdf")).FullName;
            // Points mail at the local listener that the constructor started.
            config.ConfigImpressao.ConfigEmail = new Impressao.Email { ServidorSmtp = "127.0.0.1", Porta = 2525, EmailRemetente = "nfse@demonstracao.example" };
            var processador = Registry.ObterProcessador(config);
            // Keeps only invoice 101 from the notes pending yesterday and today, so the batch
            // holds that single RPS.
            processador.NotasDtoParaGeracao = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 0, 0).Where(x => x.NumeroNota == 101).ToList();
            // The random six-digit number tells this run's messages and files apart from earlier
            // entries still in the shared logs.
            var numero = new Random().Next(100000, 999999);
            var xml = ProcessadorIxvinia2003Tests.NfseDoLote(processador.ObtemLoteRPS().XML, numero, null);
            var nota = new EstruturaArquivoDto { Numero = "101", NumeroProtocolo = "9", XmlRetorno = xml, EmailTomador = LayoutGinfes.ObterDadosNota(xml, "9").EmailTomador };
            Assert.True(processador.TratarNota(nota));

            // As ucTratamento: the backup XML and the report FormImpressao exported under the PDF name.
            var engine = new EngineTratamento(processador);
            // Both file names must be set before EnviarEmail, because the message's XML and PDF
            // attachments are compared byte for byte with these two files.
            nota.NomeArquivoXml = engine.SalvarBackupNota(nota);
            nota.NomeArquivoPdf = engine.ObterNomeArquivoPdf(nota);
            // The PDF content is plain text, which is enough because only bytes are compared.
            File.WriteAllText(nota.NomeArquivoPdf, "DANFSE " + numero);

            // Read just before sending, so Mensagens sees only mail sent from here on.
            var desde = Tamanho(Smtp);
            EnvioEmail.EnviarEmail(config.ConfigImpressao.ConfigEmail, nota, config.ConfigSistema.NomeEmpresa, processador);

            // Matches the number as it appears in the raw encoded subject header, where the spaces
            // around it are written as =20.
            var assunto = "Numero=20" + numero + "=20";
            // The listener writes its log in its own process, so the test polls until the message
            // is logged.
            Tela.Esperar(() => Mensagens(desde).Any(x => x.Contains(assunto)));
            // Single also checks that exactly one message carries this number.
            var mensagem = Mensagens(desde).Single(x => x.Contains(assunto));
            Assert.Contains("To: " + nota.EmailTomador, mensagem);
            Assert.Contains("Cc: joao.pereira@alfa-engenharia.example", mensagem);
            Assert.Equal(File.ReadAllBytes(nota.NomeArquivoXml), Anexo(mensagem, "text/xml"));
            Assert.Equal(File.ReadAllBytes(nota.NomeArquivoPdf), Anexo(mensagem, "application/pdf"));

            // The automatic mode's _MAI request for the same invoice sends its backup XML.
            var chave = LayoutGinfes.ObterDadosNota(xml, "9").ChaveAcesso;
            File.WriteAllText(Path.Combine(config.ConfigImpressao.CaminhoArquivoExportacao, "101_" + chave + ".pdf"), "DANFSE");
            var pedido = Path.Combine(config.DiretoriosAplicacao.DirTemp, "101_MAI.xml");
            // The request file uses the _MAI suffix, and its recipient list ends in ';'. The
            // random number in the address identifies the reply.
            File.WriteAllText(pedido, "<Email><NumeroNota>101</NumeroNota><ChaveAcesso>" + chave + "</ChaveAcesso><EmailTomador>pedido" + numero + "@example.com;</EmailTomador></Email>");
            desde = Tamanho(Smtp);
            // The engine is given the request file directly instead of finding it by monitoring.
            new EngineConsultaLote(processador).EnviarEmailIXVINIA50(new FileInfo(pedido));
            Tela.Esperar(() => Mensagens(desde).Any(x => x.Contains("To: pedido" + numero)));
            Assert.Equal(File.ReadAllBytes(nota.NomeArquivoXml), Anexo(Mensagens(desde).Single(x => x.Contains("To: pedido" + numero)), "text/xml"));

            // An RsNet company e-mails each NFS-e it receives, with no PDF export.
            var rsnet = Ambiente.Configuracao(string.Empty);
            rsnet.ConfigSistema.Tipo = Sistema.TipoSistema.RsNet;
            rsnet.ConfigImpressao.EnviarEmail = true;
            rsnet.ConfigImpressao.ConfigEmail = new Impressao.Email { ServidorSmtp = "127.0.0.1", Porta = 2525, EmailRemetente = "nfse@demonstracao.example" };
            var processadorRsNet = Registry.ObterProcessador(rsnet);
            // Sends a real batch through the same flow as GinfesTests, with this test's random
            // number, so its backup file can be found by that number.
            var enviado = GinfesTests.EnviarLote(processadorRsNet, Amostras.Rps(numero));
            // The offset is taken after the send and before ConsultarLote, because the mail is
            // expected from the lot query.
            desde = Tamanho(Smtp);
            Assert.True(new EngineConsultaLote(processadorRsNet).ConsultarLote(numero.ToString(), enviado.NumeroProtocolo));
            // Single requires exactly one backup named <number>_*.xml in DirBackup.
            var backup = File.ReadAllBytes(Directory.GetFiles(rsnet.DiretoriosAplicacao.DirBackup, numero + "_*.xml").Single());
            // All checks run in one poll. With &&, Anexo is called only on messages that mention
            // text/xml.
            Tela.Esperar(() => Mensagens(desde).Any(x => x.Contains("To: cliente@example.com") && x.Contains("text/xml") && Anexo(x, "text/xml").SequenceEqual(backup)));

            desde = Tamanho(Smtp);
            // A new random sender marks the test mail. It is changed before Editar loads config
            // into the screen.
            config.ConfigImpressao.ConfigEmail.EmailRemetente = "teste" + numero + "@demonstracao.example";
            var tela = new ucConfiguracao(new ConfigAplicacaoMasterDto());
            tela.Editar(config);
            // TestarEmail is a non-public click handler, so it is invoked by reflection with a
            // null sender, as a button click would pass.
            typeof(ucConfiguracao).GetMethod("TestarEmail", Membros).Invoke(tela, new object[] { null, EventArgs.Empty });
            // Tela.Dialogos collects the message boxes shown, and the confirmation must be the
            // only one.
            Assert.Equal(new[] { "E-mail de teste enviado." }, Tela.Dialogos);
            // The test mail goes to a recipient shown as "Teste Email", with an address built from
            // the new sender.
            Tela.Esperar(() => Mensagens(desde).Any(x => x.Contains("To: \"Teste Email\" <teste" + numero)));
        }

        [Fact]
        public void ImpressaoPeloSiteAbreOLinkDaCidadeNoNavegador()
        {
            // Uses a configuration without recreating the database, because this test reads only a
            // file.
            var config = Ambiente.Configuracao("User=SYSDBA");
            // With printing not local, btnImprimir opens the city's link in the browser instead of
            // printing.
            config.ConfigImpressao.ImpressaoLocal = false;
            var desde = Tamanho(Navegador);

            // The file name carries the invoice number and the verification code ABC123, which
            // appears in the link as cdVerificacao. The numNota 345 comes from the NFS-e XML
            // itself.
            File.WriteAllText(Path.Combine(config.DiretoriosAplicacao.DirImpressao, "10_ABC123.xml"), Amostras.Nfse);
            // The first click uses the default environment and city.
            Tela.Clicar(new ucImpressao(config), "btnImprimir");
            config.ConfigWebService.TipoAmbiente = WebService.TipoOperacao.Producao;
            config.ConfigWebService.Cidade = "SaoJoseDosCampos";
            // The file is written again because the first click removed it; DirImpressao is
            // asserted empty at the end.
            File.WriteAllText(Path.Combine(config.DiretoriosAplicacao.DirImpressao, "10_ABC123.xml"), Amostras.Nfse);
            Tela.Clicar(new ucImpressao(config), "btnImprimir");

            // Two links, each followed by a newline, split into three parts, the last one empty.
            Tela.Esperar(() => Novo(Navegador, desde).Split('\n').Length == 3);
            var links = Novo(Navegador, desde).Split('\n');
            // The host depends on the environment and city settings, while the query string is the
            // same for both.
            Assert.Contains("http://ribeiraopreto.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao=ABC123&numNota=345", links);
            Assert.Contains("http://sjc.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao=ABC123&numNota=345", links);
            // Both handled files must have been removed from DirImpressao.
            Assert.Empty(Directory.GetFiles(config.DiretoriosAplicacao.DirImpressao));
            // Remote printing must not show any message box.
            Assert.Empty(Tela.Dialogos);
        }

        /// <summary>
        /// Raises the nav item's LinkClicked, as a click on its link does.
        /// </summary>
        private static void Navegar(NavBarItem item)
        {
            // RaiseLinkClicked is not public. Calling it with a link wrapping the item runs the
            // item's LinkClicked handlers without showing a nav bar.
            typeof(NavBarItem).GetMethod("RaiseLinkClicked", Membros).Invoke(item, new object[] { new NavBarLinkEventArgs(new NavBarItemLink(item)) });
        }

        [Fact]
        public void BaixarAtualizacaoBaixaAMaisNovaEIniciaOAtualizador()
        {
            // A unique empty folder, made the working directory below, so the updater and its
            // files land there.
            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "managernfse-" + Guid.NewGuid().ToString("N"))).FullName;
            var diretorio = Environment.CurrentDirectory;
            // The working directory and the default proxy are process-wide, so both are saved here
            // and restored in finally even if the form throws.
            var proxy = WebRequest.DefaultWebProxy;
            try
            {
                // The program runs with http_proxy pointing at the update stand-in (scripts/iniciar.sh).
                Environment.CurrentDirectory = pasta;
                // Sends the update download through the local proxy on port 8086.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8086");
                // The form is disposed right after the click, and the updater's results are then
                // polled from its files.
                using (var menu = new FormMenu())
                {
                    Navegar(Tela.Campo<NavBarItem>(menu, "navAtualizacao"));
                }
            }
            finally
            {
                Environment.CurrentDirectory = diretorio;
                WebRequest.DefaultWebProxy = proxy;
            }

            // The updater writes into the IXVINIAUpdate subfolder the name of the package it
            // received and the arguments it was started with.
            var atualizador = Path.Combine(pasta, "IXVINIAUpdate");
            var argumentos = Path.Combine(atualizador, "argumentos.txt");
            // The arguments end in '/>' only once they are written completely, so a half-written
            // file is never parsed.
            Tela.Esperar(() => File.Exists(argumentos) && File.ReadAllText(argumentos).EndsWith("/>"));
            Assert.Empty(Tela.Dialogos);
            // The package name with the highest version, 1.10.0, is the one chosen.
            Assert.Equal("RSYSUPDATE_V1.10.0_2026-12-01.zip", File.ReadAllText(Path.Combine(atualizador, "versao.txt")).Trim());
            var parametros = XElement.Parse(File.ReadAllText(argumentos));
            Assert.Equal("ManagerNFSe", (string)parametros.Attribute("Aplicacao"));
            // The installation path passed to the updater is the working directory set during the
            // click.
            Assert.Equal(pasta, (string)parametros.Attribute("Instalacao"));
            Assert.Equal("False", (string)parametros.Attribute("Update"));
        }

        [Fact]
        public void AtualizacaoEscolhidaPelaVersaoDepoisPelaData()
        {
            using (var menu = new FormMenu())
            {
                // BuscarAtualizacao receives the listing's HTML lines. Each name is wrapped as a
                // list item holding a link, as a directory page shows it.
                Func<string[], string> buscar = nomes => (string)typeof(FormMenu).GetMethod("BuscarAtualizacao", Membros)
                    .Invoke(menu, new object[] { nomes.Select(x => "<li><a href=\"" + x + "\">" + x + "</a></li>").ToList() });

                // Versions compare by number, not by text: 1.10.0 wins over 1.9.0 even though its
                // date is earlier.
                Assert.Equal("RSYSUPDATE_V1.10.0_2026-01-01.zip", buscar(new[] { "RSYSUPDATE_V1.10.0_2026-01-01.zip", "RSYSUPDATE_V1.9.0_2026-12-01.zip" }));
                // With equal versions the later date wins, and 1.2.2 loses despite having the
                // latest date of the three.
                Assert.Equal("RSYSUPDATE_V1.2.3_2026-12-01.zip", buscar(new[] { "RSYSUPDATE_V1.2.3_2026-06-01.zip", "RSYSUPDATE_V1.2.3_2026-12-01.zip", "RSYSUPDATE_V1.2.2_2027-01-01.zip" }));
                // The order of the names in the list does not change the choice.
                Assert.Equal("RSYSUPDATE_V1.2.3_2026-12-01.zip", buscar(new[] { "RSYSUPDATE_V1.2.3_2026-12-01.zip", "RSYSUPDATE_V1.2.3_2026-06-01.zip" }));
                // Names without dates are chosen by version alone.
                Assert.Equal("RSYSUPDATE_V1.2.4.zip", buscar(new[] { "RSYSUPDATE_V1.2.3.zip", "RSYSUPDATE_V1.2.4.zip", "RSYSUPDATE_V1.2.2.zip" }));
                // Names without versions are chosen by date alone.
                Assert.Equal("RSYSUPDATE_2026-12-01.zip", buscar(new[] { "RSYSUPDATE_2026-06-01.zip", "RSYSUPDATE_2026-12-01.zip", "RSYSUPDATE_2026-01-01.zip" }));
                // A name with neither version nor date, or with another prefix, yields an empty
                // string.
                Assert.Equal(string.Empty, buscar(new[] { "RSYSUPDATE.zip", "OUTRO_V9.9.zip" }));
            }
        }

        [Fact]
        public void MinimizarEscondeBandejaRestauraComBalaoEFecharFecha()
        {
            // Writes the configuration file next to the binaries so FormMenu loads it; the file is
            // deleted in finally.
            ucConfiguracao.SalvarConfiguracao(Ambiente.Master(Ambiente.Configuracao("User=SYSDBA")));
            // Minimising needs a window manager (EWMH), as on a desktop.
            var pronto = Path.Combine(Path.GetTempPath(), "openbox-" + Guid.NewGuid().ToString("N"));
            // The window manager runs the startup command once it is ready, and that command
            // creates the marker file.
            var gerenciador = Process.Start(new ProcessStartInfo("openbox", "--startup \"touch " + pronto + "\"") { UseShellExecute = false });
            try
            {
                // The form is shown only after the marker appears, so minimising has a window
                // manager to act on.
                Tela.Esperar(() => File.Exists(pronto));
                var menu = new FormMenu();
                menu.Show();
                // Processes pending window messages so the form is actually on screen before it is
                // minimised.
                Application.DoEvents();

                menu.WindowState = FormWindowState.Minimized;
                // Minimising makes FormMenu hide itself.
                Tela.Esperar(() => !menu.Visible);

                var bandeja = Tela.Campo<NotifyIcon>(menu, "trayIcon");
                // OnClick is protected in NotifyIcon, so it is invoked directly, as a click on the
                // tray icon does.
                typeof(NotifyIcon).GetMethod("OnClick", Membros).Invoke(bandeja, new object[] { EventArgs.Empty });
                // The balloon shows the company name from the saved configuration.
                Assert.Equal("Demonstração Serviços Ltda", bandeja.BalloonTipText);
                // Mono raises Resize while it shows the hidden minimised window, still minimised,
                // so FormMenu_Resize hides it again; the state is restored, the window stays hidden.
                Tela.Esperar(() => menu.WindowState == FormWindowState.Normal);

                // This button closes the form, and IsDisposed shows it closed instead of only
                // hiding.
                Tela.Campo<ToolStripButton>(menu, "toolStripButton1").PerformClick();
                Assert.True(menu.IsDisposed);
            }
            finally
            {
                // Kill and WaitForExit make sure the window manager has ended before the next
                // test; the marker and the configuration file are then removed.
                gerenciador.Kill();
                gerenciador.WaitForExit();
                File.Delete(pronto);
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao));
            }
        }
    }
}
