/*
 * Hosts a navigation bar whose items each check the current configuration, build a view (most
 * around a processor from Registry.ObterProcessador) and swap it into the central panel through
 * AdicionaJanela. On load, and again after the configuration view saves, configuration is reloaded
 * from ucConfiguracao and CarregarOpcoesConfiguracao refreshes the status labels and starts
 * background monitoring threads, which are kept in ListaThread so the next save can stop them.
 * Minimizing hides the window behind the tray icon, and a click on the icon restores it. The
 * update item makes sure the IXVINIAUpdate executable exists, downloading and unzipping it from an
 * HTTP listing when absent, then starts it with an XML of parameters describing this installation.
 */
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Windows.Forms;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Repositorio;
using System.IO;
using Ionic.Zip;
using System.Reflection;
using System.Deployment.Application;
using System.Threading;
using static ManagerNFSe.Modelo.Dto.Sistema;
using static ManagerNFSe.Modelo.Dto.WebService;

namespace ManagerNFSe.Apresentacao
{
    public partial class FormMenu : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Used in the window title and as both the Aplicacao and Origem fields sent to the
        /// updater.
        /// </summary>
        private const string nomeAplicacao = "ManagerNFSe";

        /// <summary>
        /// The active company configuration, taken from ConfiguracaoMaster.ObterConfiguracaoAtual;
        /// most handlers call Validar on it, so it has to be set before they run.
        /// </summary>
        public ConfigAplicacaoDto Configuracao { get; set; }
        /// <summary>
        /// The whole configuration set; in RsNet mode each entry of ConfiguracoesEmpresa gets its
        /// own monitoring thread, and the set is written back by SalvarConfiguracao on every
        /// refresh.
        /// </summary>
        public ConfigAplicacaoMasterDto ConfiguracaoMaster { get; set; }
        private ucImpressao ucImpressao { get; set; }

        //Controle da atualização/baixar update
        public String VersaoAtual
        {
            get
            {
                String versao = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return versao.Substring(0, versao.LastIndexOf('.'));
            }
        }
        public String DataExecutavelAtual
        {
            get
            {
                // The last-write time of the calling assembly's file, formatted with the current
                // culture and cut to its first 10 characters; with a dd/MM/yyyy culture that keeps
                // just the date part.
                return File.GetLastWriteTime(Assembly.GetCallingAssembly().Location).ToString().Substring(0, 10);
            }
        }
        /// <summary>
        /// Threads started by the two background methods; ConfigOnSalvarCompleted stops and clears
        /// them before new ones are started.
        /// </summary>
        private List<Thread> ListaThread = new List<Thread>();
        /// <summary>
        /// Built from the current working directory, not the executable's folder; the update
        /// handler checks this file, DescompactarArquivo extracts into its folder and
        /// AtualizarAplicacao starts it.
        /// </summary>
        private string ixviniaUpdate = string.Format("{0}\\IXVINIAUpdate\\{1}", Environment.CurrentDirectory, "IXVINIAUpdate.exe");

        public FormMenu()
        {
            // Registered before InitializeComponent so that, if a referenced assembly fails to
            // load while the controls are built, MyResolveEventHandler already gets a chance to
            // supply it.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);
            InitializeComponent();
        }

        

        private void FormMenu_Load(object sender, EventArgs e) {

            #region Controle de versão/Atualização

            // A ClickOnce-deployed copy shows the deployment version with all four parts; any
            // other copy shows VersaoAtual with three.
            if (ApplicationDeployment.IsNetworkDeployed)
                lblVersao.Text = string.Format("Versão: {0}", ApplicationDeployment.CurrentDeployment.CurrentVersion);
            else                
                lblVersao.Text = string.Format("Versão: {0}", VersaoAtual);
            lblDataExecutavel.Text = string.Format("Data: {0}", DataExecutavelAtual);
            #endregion

            // Cleared so the status strip stays empty until an update operation writes progress
            // into it.
            lblInformacoes.Text = string.Empty;
            try {
                // When this returns null, Configuracao keeps its previous value; any exception
                // from the loading steps below is shown in the message box instead of stopping the
                // form.
                var config = ucConfiguracao.ObterConfiguracao();
                if (config != null) {
                    ConfiguracaoMaster = config;
                    Configuracao = ConfiguracaoMaster.ObterConfiguracaoAtual();
                }

                // Must follow the assignments above, because it reads both Configuracao and
                // ConfiguracaoMaster and starts the monitoring threads.
                CarregarOpcoesConfiguracao();

                navGroupNFSe.Expanded = true;
                navGroupConfiguracao.Expanded = true;                
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao carregar configurações. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormMenu_Resize(object sender, EventArgs e) {
            // Minimizing hides the window completely; the tray icon, made visible in the designer,
            // is then the way back through trayIcon_Click.
            if (FormWindowState.Minimized == this.WindowState) {
                Hide();
            }
        }

        private void trayIcon_Click(object sender, EventArgs e) {
            // Mostra a aplicação ao clicar sobre o ícone do tray
            ExibirBalao();
            // The balloon is requested first, then the window is restored.
            AbreJanela();
        }

        #region Métodos
        
        private void AbreJanela() {
            Show();
            // Show alone leaves a minimized window minimized; setting Normal restores it and
            // BringToFront raises it above other windows.
            WindowState = FormWindowState.Normal;
            BringToFront();
        }

        /// <summary>
        /// Disposes the views currently in the panel before clearing it, so the previous view's
        /// resources are released rather than only detached and one view is shown at a time.
        /// </summary>
        public void AdicionaJanela(UserControl userControl) {
            foreach (var control in panelVisualizador.Controls) {
                ((System.Windows.Forms.Control)control).Dispose();
            }
            panelVisualizador.Controls.Clear();
            panelVisualizador.Controls.Add(userControl);
            panelVisualizador.AutoSize = true;
            panelVisualizador.Refresh();
        }        

        #endregion

        /// <summary>
        /// Every navigation handler follows this pattern: validate, build a view docked to fill the
        /// panel, swap it in; a failure in ObterProcessador or in the view's constructor is
        /// reported in a message box instead of propagating.
        /// </summary>
        private void navEnvioNF_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }

                // The processor chosen for the current configuration is handed to the view through
                // its constructor.
                var objVisualizador = new ucEnvio(Registry.ObterProcessador(Configuracao)) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao obter processador. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens without ConfiguracaoValida or a try/catch, so it is reachable even when validation
        /// fails; the item starts disabled in the designer and Ctrl+F7 toggles it.
        /// </summary>
        private void navItemConfiguracao_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            var objVisualizador = new ucConfiguracao(ConfiguracaoMaster) {
                Dock = DockStyle.Fill
            };

            // Once the view saves, ConfigOnSalvarCompleted reloads the configuration and restarts
            // the monitoring threads.
            objVisualizador.OnSalvarCompleted += new ucConfiguracao.ConfiguracaoSalva(ConfigOnSalvarCompleted);

            this.AdicionaJanela(objVisualizador);
        }

        /// <summary>
        /// Stops the threads started for the old configuration before reloading, so the set started
        /// by CarregarOpcoesConfiguracao does not run next to them; an exception while stopping one
        /// thread is swallowed so the remaining threads are still handled.
        /// </summary>
        private void ConfigOnSalvarCompleted() {
            #region Matar Threads

            foreach (var t in ListaThread) {
                try {
                    if (t.IsAlive) {
                        t.Interrupt();
                        t.Abort();
                    }
                }
                catch { }
            }
            // After this the list only holds threads started for the configuration loaded next.
            ListaThread.Clear();
            #endregion

            // Same reload as in FormMenu_Load, but here without a try/catch around it.
            var config = ucConfiguracao.ObterConfiguracao();
            if (config != null) {
                ConfiguracaoMaster = config;
                Configuracao = config.ObterConfiguracaoAtual();
            }

            CarregarOpcoesConfiguracao();
        }

        /// <summary>
        /// Shared by the three exit buttons; only toolStripButton3 is placed in the status strip.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e) {
            this.Close();
        }                

        /// <summary>
        /// Opens the status-query view with the same validate, build and swap pattern as the send
        /// view.
        /// </summary>
        private void navBarItem8_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }
            
                var objVisualizador = new ucConsulta(Registry.ObterProcessador(Configuracao)) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao obter processador. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void navTratarNF_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }

                var objVisualizador = new ucTratamento(Registry.ObterProcessador(Configuracao)) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao obter processador. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Joins every validation message into one warning, one message per line, and returns false
        /// so callers just return; for messages A and B the box shows "A", newline, "B", newline.
        /// </summary>
        private bool ConfiguracaoValida() {
            if (!Configuracao.Validar()) {
                string mensagens = "";
                foreach (string msg in Configuracao.MensagemValidacao)
                    mensagens += string.Format("{0}{1}", msg, Environment.NewLine);

                MessageBox.Show(mensagens, "As configurações não estão válidas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The print and reprint views receive the configuration itself rather than a processor.
        /// </summary>
        private void navImpressao_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }

                var objVisualizador = new ucImpressao(Configuracao) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao carregar notas p/ impressão. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// With a valid configuration it refreshes the title and status labels, starts background
        /// monitoring, deletes temporary files, saves the configuration set and shows certificate
        /// validity; otherwise it only empties the environment and city labels, leaving the others
        /// as they were.
        /// </summary>
        private void CarregarOpcoesConfiguracao() {
            if (Configuracao.Validar()) {
                lblAmbiente.Text = string.Format("Ambiente: {0}", Configuracao.ConfigWebService.TipoAmbiente.ToString());
                // Production is shown in red and any other environment in grey.
                lblAmbiente.ForeColor = Configuracao.ConfigWebService.TipoAmbiente == TipoOperacao.Producao ? Color.Red : Color.Gray;
                lblCidade.Text = string.Format("Cidade: {0}", Configuracao.ConfigWebService.Cidade);
                lblTipoNumeroRps.Text = string.Format("Número RPS: {0}", Configuracao.ConfigSistema.ModoGeracaoRps);

                Text = string.Format("{0} - {1}", nomeAplicacao, Configuracao.ConfigSistema.NomeEmpresa);
                // RsNet mode starts one thread per company in ConfiguracoesEmpresa, each running
                // send monitoring and, when that company enables it, print monitoring; other modes
                // start only print monitoring for the current configuration and only when
                // ImpressaoAutomatica is set.
                if (Configuracao.ConfigSistema.Tipo == TipoSistema.RsNet) {
                    foreach (var configApp in ConfiguracaoMaster.ConfiguracoesEmpresa) {
                        IniciarConfiguracaoEmpresaBackground(configApp);
                    }
                } else {
                    if (Configuracao.ConfigImpressao.ImpressaoAutomatica)
                        IniciarConfigImpressaoAutomaticaBackground(Configuracao);
                }

                Configuracao.DiretoriosAplicacao.DeletarArquivosTemp();
                // Runs on every refresh, including the one at load, so the configuration set is
                // written back even when nothing was edited.
                ucConfiguracao.SalvarConfiguracao(ConfiguracaoMaster);
                lblValidadeCertificado.Text = string.Format("Validade: {0}", Configuracao.VerificarValidadeCertificado());
            } else {
                lblAmbiente.Text = string.Empty;
                lblCidade.Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs on a background thread; the views are created only to call IniciarMonitoracao and
        /// are never added to the panel.
        /// </summary>
        private void IniciarConfiguracaoEmpresa(ConfigAplicacaoDto config) {
            var ucEnvio = new ucEnvio(Registry.ObterProcessador(config));
            ucEnvio.IniciarMonitoracao();
            if (config.ConfigImpressao.ImpressaoAutomatica) {                
                var ucImpressao = new ucImpressao(config);
                ucImpressao.IniciarMonitoracao(config);
            }
        }

        private void IniciarConfiguracaoEmpresaBackground(ConfigAplicacaoDto config) {
            Thread t = new Thread(delegate () {
                this.IniciarConfiguracaoEmpresa(config);
            });

            // A background thread does not keep the process alive once the form closes; it is
            // added to ListaThread before Start so ConfigOnSalvarCompleted can reach it.
            t.IsBackground = true;
            this.ListaThread.Add(t);
            t.Start();
        }

        private void IniciarConfigImpressaoAutomaticaBackground(ConfigAplicacaoDto config) {
            Thread t = new Thread(delegate () {
                IniciarMonitoramentoImpressao(config);
            });

            t.IsBackground = true;
            this.ListaThread.Add(t);
            t.Start();
        }

        /// <summary>
        /// Static, so the thread body touches no form state, only the configuration passed in.
        /// </summary>
        private static void IniciarMonitoramentoImpressao(ConfigAplicacaoDto config) {
            var ucImpressao = new ucImpressao(config);
            ucImpressao.IniciarMonitoracao(config);
        }

        /// <summary>
        /// Cancellation view; the item starts disabled in the designer and Ctrl+F7 enables it.
        /// </summary>
        private void navCancelarNF_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }

                var objVisualizador = new ucCancelamento(Registry.ObterProcessador(Configuracao)) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            } catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao carregar janela cancelamento. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExibirBalao() {
            // Shows the company name in a tray balloon only when a configuration exists, passes
            // validation and has a non-empty company name; 10 is the timeout argument of
            // ShowBalloonTip.
            if (Configuracao != null) {
                if (!Configuracao.Validar())
                    return;
            }
            else return;

            if (!string.IsNullOrEmpty(Configuracao.ConfigSistema.NomeEmpresa)) {
                trayIcon.BalloonTipText = Configuracao.ConfigSistema.NomeEmpresa;
                trayIcon.ShowBalloonTip(10);
            }
        }

        private void FormMenu_KeyDown(object sender, KeyEventArgs e) {
            // KeyPreview is set in the designer, so the form sees this key before child controls;
            // each Ctrl+F7 flips both items, so pressing it twice restores their previous state,
            // and it also calls HabilitarNumRps on any send view being shown.
            if (e.Control && e.KeyCode == Keys.F7) {
                navConfiguracao.Enabled = !navConfiguracao.Enabled;
                navCancelarNF.Enabled = !navCancelarNF.Enabled;

                if (panelVisualizador.Controls.Count > 0) {
                    foreach (var control in panelVisualizador.Controls) {
                        if (control is ucEnvio) {
                            ((ucEnvio)control).HabilitarNumRps();
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// Compares simple names, the text before the first comma, of the failing request and of
        /// this assembly's references; for a request "Foo, Version=..." a reference "Foo,
        /// Version=..." matches. A match builds a path under the parent of the system folder, so
        /// C:\Windows\System32 gives C:\Windows\assembly\GAC_MSIL\Foo\&lt;fixed folder&gt;\Foo.dll.
        /// </summary>
        private Assembly MyResolveEventHandler(object sender, ResolveEventArgs args) {
            string _path = "";
            foreach (var a in Assembly.GetExecutingAssembly().GetReferencedAssemblies()) {
                if (a.FullName.Substring(0, a.FullName.IndexOf(",")) == args.Name.Substring(0, args.Name.IndexOf(","))) {
                    //procura o parent folder do sistema
                    string systemRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                    string rootPath = systemRoot.Substring(0, systemRoot.LastIndexOf("\\"));

                    _path = rootPath + "\\assembly\\GAC_MSIL\\"
                            + args.Name.Substring(0, args.Name.IndexOf(",")) + "\\13.0.2000.0__692fbea5521e1304\\"
                            + args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
                    break;
                }
            }

            // A request that matches no reference returns null, which leaves the load failure to
            // the runtime.
            if (string.IsNullOrEmpty(_path))
                return null;

            // LoadFile loads from exactly this path; if no file is there it throws.
            return Assembly.LoadFile(_path);
        }

        private void navReimpressao_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            try {
                if (!ConfiguracaoValida()) {
                    return;
                }

                var objVisualizador = new ucReimpressao(Configuracao) {
                    Dock = DockStyle.Fill
                };
                this.AdicionaJanela(objVisualizador);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao obter processador. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps the status text and puts it back afterwards, so progress messages only last while
        /// the update runs. When the executable is missing it is downloaded and the updater
        /// receives Update=false; when already present it receives true; a failed download means
        /// the updater is not started.
        /// </summary>
        private void navAtualizacao_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e) {
            bool existeFileUpdate = true;
            bool atualizarUpdate = true;
            string infoTemp = lblInformacoes.Text;

            try {
                //Se não existe o arquivo, vai ser feito o download da última versão
                if (!File.Exists(ixviniaUpdate)) {
                    existeFileUpdate = BaixarIXVINIAUpdate();
                    atualizarUpdate = false;
                }

                if (existeFileUpdate)
                    AtualizarAplicacao(atualizarUpdate);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            lblInformacoes.Text = infoTemp;
        }

        #region IXVINIAUpdate    

        /// <summary>
        /// Lists the download folder, picks the best archive with BuscarAtualizacao, then downloads
        /// and extracts it; returns false with a warning when nothing qualifies, and wraps other
        /// errors in an ApplicationException that the update handler shows.
        /// </summary>
        private bool BaixarIXVINIAUpdate() {
            lblInformacoes.Text = "Baixando IXVINIAUpdate... Aguarde...";
            try {
                var lista = ListarArquivos("IXVINIAUpdate");
                var arquivo = BuscarAtualizacao(lista);

                if (string.IsNullOrEmpty(arquivo)) {
                    MessageBox.Show("Não foi encontrado nenhum arquivo do IXVINIAUpdate para baixar! Atualização não será realizada!", "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                return BaixarAtualizacaoIXVINIAUpdate(arquivo);
            }
            catch (Exception ex) {
                throw new ApplicationException(string.Format("Erro ao obter lista de arquivos: {0}", ex.Message));
            }
        }

        private List<string> ListarArquivos(string pastaOrigem) {
            var lista = new List<string>();
            try {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://downloads.example/" + pastaOrigem);
                request.KeepAlive = true;
                using (System.Net.HttpWebResponse resposta = (System.Net.HttpWebResponse)request.GetResponse()) {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(resposta.GetResponseStream())) {
                        // Splitting on both CR and LF with empty entries removed yields one entry
                        // per non-empty line for either line ending.
                        lista = reader.ReadToEnd().Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                }
                return lista;
            }
            catch (Exception ex) {
                throw new ApplicationException(string.Format("Erro ao listar arquivos: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Scans listing lines containing both HREF and RSYSUPDATE, case-insensitively, and keeps
        /// one candidate. Completo names compare version first, then date on an equal version;
        /// Versao names compare only version; Data names compare only date. The three cases share
        /// _versao, _data and _arquivo, so whether a name wins depends on the names seen before it.
        /// Returns an empty string when no line qualifies.
        /// </summary>
        private string BuscarAtualizacao(List<string> lista) {
            try {
                string nomeLimpo;
                TipoDeArquivo tipo;
                string versaoString;
                string dataString;

                int versao;
                int _versao = 0;
                DateTime data;
                DateTime _data = DateTime.MinValue;
                string _arquivo = string.Empty;

                foreach (var item in lista) {
                    if (item.ToUpper().Contains("HREF") && item.ToUpper().Contains("RSYSUPDATE")) {
                        nomeLimpo = ObterNomeArquivo(item);
                        tipo = ObterTipoArquivo(nomeLimpo);

                        if (tipo != TipoDeArquivo.Invalido) {
                            versaoString = string.Empty;
                            dataString = string.Empty;
                            // A name with no version part gets 0, and one with no date part gets
                            // MaxValue; the switch below only reads the value that applies to its
                            // type.
                            if (tipo == TipoDeArquivo.Completo || tipo == TipoDeArquivo.Versao)
                                versao = ObterVersaoArquivo(nomeLimpo, tipo, out versaoString);
                            else
                                versao = 0;

                            if (tipo == TipoDeArquivo.Completo || tipo == TipoDeArquivo.Data)
                                data = ObterDataArquivo(nomeLimpo, tipo, out dataString);
                            else
                                data = DateTime.MaxValue;

                            // With _versao at 0, "A_v1.2_2015-01-01" gives 12 and wins;
                            // "A_v1.2_2015-03-01" then wins on the same version and a later date;
                            // "A_v1.1_2016-01-01" gives 11 and loses despite its later date.
                            switch (tipo) {
                                case TipoDeArquivo.Completo:
                                    if (versao > _versao) {
                                        _versao = versao;
                                        _data = data;
                                        _arquivo = nomeLimpo;
                                    }
                                    else if (data > _data && versao == _versao) {
                                        _versao = versao;
                                        _data = data;
                                        _arquivo = nomeLimpo;
                                    }
                                    break;
                                case TipoDeArquivo.Versao:
                                    if (versao > _versao) {
                                        _versao = versao;
                                        _arquivo = nomeLimpo;
                                    }
                                    break;
                                case TipoDeArquivo.Data:
                                    if (data > _data) {
                                        _data = data;
                                        _arquivo = nomeLimpo;
                                    }
                                    break;
                            }
                        }
                    }
                }
                return _arquivo;
            }
            catch(Exception ex) {
                throw ex;
            }
        }

        private string ObterNomeArquivo(string item) {
            // Takes the text between href=" and the next quote, so <a href="A_v1.zip">A_v1.zip</a>
            // yields A_v1.zip.
            var i = item.IndexOf("href=\"") + 6;
            var j = item.Substring(i, item.Length - 1 - i).IndexOf("\"");
            return item.Substring(i, j);
        }

        private TipoDeArquivo ObterTipoArquivo(string nomeLimpo) {
            // Splits on underscores: three parts are Completo; two parts are Versao when the
            // second starts with V or v and Data otherwise; any other count is Invalido.
            var itens = SepararNomeArquivo(nomeLimpo);
            if (itens.Length == 3) {
                return TipoDeArquivo.Completo;
            }
            if (itens.Length == 2) { // DLL_20150211
                if (itens[1].Substring(0, 1).ToUpper() == "V")
                    return TipoDeArquivo.Versao;
                return TipoDeArquivo.Data;
            }
            return TipoDeArquivo.Invalido;
        }

        private string[] SepararNomeArquivo(string nomeLimpo) {
            return nomeLimpo.Split(new[] { '_' });
        }

        private int ObterVersaoArquivo(string nomeLimpo, TipoDeArquivo tipoArquivo, out string _versao) {
            var itens = SepararNomeArquivo(nomeLimpo);
            string strVersao = string.Empty;
            // The version starts right after the first V; with no V, IndexOf gives -1 and the
            // start becomes 0, so the whole part is taken.
            var indiceInicioVersao = itens[1].ToUpper().IndexOf('V') + 1; //termina posicao do V

            // A Versao name ends its version at ".zip", so "A_v1.2.zip" gives 1.2; a Completo name
            // takes the rest of the middle part, so "A_v1.2.3_2015-01-01.zip" gives 1.2.3.
            if (tipoArquivo == TipoDeArquivo.Versao) {
                var indiceFimVersao = itens[1].IndexOf(".zip");
                _versao = itens[1].Substring(indiceInicioVersao, indiceFimVersao - indiceInicioVersao);
                strVersao += itens[1].Substring(indiceInicioVersao, indiceFimVersao - indiceInicioVersao).Replace(".", "");
            }
            else {
                var tamanhoVersao = itens[1].Length - indiceInicioVersao;
                var versao = itens[1].Substring(indiceInicioVersao, tamanhoVersao);
                _versao = versao;
                strVersao += versao.Replace(".", "");
            }
            int _numVersao = 0;
            // Dots are removed before parsing, so 1.2.3 becomes 123; text that does not parse
            // leaves 0.
            int.TryParse(strVersao, out _numVersao);
            return _numVersao;
        }

        private DateTime ObterDataArquivo(string nomeLimpo, TipoDeArquivo tipoArquivo, out string _data) {
            var itens = SepararNomeArquivo(nomeLimpo);
            string strData = string.Empty;
            if (tipoArquivo == TipoDeArquivo.Completo)
                strData += itens[2].Substring(0, 10);
            else
                strData += itens[1].Substring(0, 10);


            DateTime data;
            if (!DateTime.TryParse(strData, out data))
                data = DateTime.MaxValue;
            _data = data.ToShortDateString();
            return data;
        }

        /// <summary>
        /// Downloads into the temp folder and then extracts; any error is shown and returns false,
        /// and the client is disposed in finally either way.
        /// </summary>
        private bool BaixarAtualizacaoIXVINIAUpdate(string arquivo) {
            var wClient = new System.Net.WebClient();
            try {
                lblInformacoes.Text = "Aguarde... Acessando FTP...";
                string urlArquivo = string.Format("http://downloads.example/IXVINIAUpdate/{0}", arquivo);
                string arquivoDestino = string.Format("{0}{1}", System.IO.Path.GetTempPath(), arquivo);
                System.Uri url = new Uri(urlArquivo);

                lblInformacoes.Text = "Baixando IXVINIAUpdate";
                wClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(cliente_DownloadProgressChanged);
                wClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(cliente_DownloadFileCompleted);
                wClient.DownloadFile(urlArquivo, arquivoDestino);

                return DescompactarArquivo(arquivoDestino);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao baixar IXVINIAUpdate: {0}", ex.Message));
                return false;
            }
            finally {
                wClient.Dispose();
            }
        }

        private void cliente_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            lblInformacoes.Text = "Processo finalizado!";
        }

        private void cliente_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
            // Appends a dot per event and restarts after three, so the text runs "Baixando
            // IXVINIAUpdate", then one, two and three dots, then back to no dots.
            if (lblInformacoes.Text.Equals("Baixando IXVINIAUpdate..."))
                lblInformacoes.Text = "Baixando IXVINIAUpdate";
            else
                lblInformacoes.Text += ".";
        }

        private bool DescompactarArquivo(string arquivoDestino) {
            try {
                lblInformacoes.Text = "Descompactando IxviniaUpdate...";
                // Same folder that ixviniaUpdate points into; it is created when missing and
                // existing files are overwritten without asking.
                var diretorioDestino = string.Format("{0}\\{1}", Environment.CurrentDirectory, "IXVINIAUpdate");
                if (!System.IO.Directory.Exists(diretorioDestino))
                    System.IO.Directory.CreateDirectory(diretorioDestino);

                using (ZipFile zip = new ZipFile(arquivoDestino)) {
                    zip.ExtractAll(diretorioDestino, ExtractExistingFileAction.OverwriteSilently);
                }

                return true;
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Erro ao descompactar IXVINIAUpdate: {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Chama o IXVINIAUpdate.exe para atualizar o aplicativo
        /// </summary>
        private void AtualizarAplicacao(bool atualizar_update) {            
            ParametrosXml parametro = new ParametrosXml();

            parametro.Aplicacao = nomeAplicacao;
            parametro.Instalacao = Environment.CurrentDirectory;
            parametro.Versao = VersaoAtual;
            parametro.Data = DataExecutavelAtual;
            parametro.Download = Path.GetTempPath();
            parametro.Origem = nomeAplicacao;                        
            parametro.Update = atualizar_update;
            // Drops one more version component than VersaoAtual, so 1.2.3 becomes 1.2.
            parametro.VersaoBase = VersaoAtual.Substring(0, VersaoAtual.LastIndexOf('.'));

            // Passes the generated XML as the updater's command-line argument and returns without
            // waiting for the process.
            System.Diagnostics.Process.Start(ixviniaUpdate, parametro.GerarXml());
        }

        #endregion
    }
}
