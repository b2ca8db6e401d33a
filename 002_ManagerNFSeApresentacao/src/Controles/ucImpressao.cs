/*
 * Reads every XML note in the configured print folder, shows it in a grid with a tick box per row,
 * and prints either through the local layout form or by opening the municipal site in a browser,
 * deleting each file once it has been sent. In manual mode, the user ticks rows and presses
 * Imprimir. In automatic mode, a timer pass reads and prints all readable files with no selection
 * step. Both paths read the folder, print mode and environment from Configuracao, so it must be
 * set before loading or starting the timer.
 */
using DevExpress.XtraEditors;
using ManagerNFSe.Apresentacao.Properties;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ManagerNFSe.Apresentacao.Controles
{
    public partial class ucImpressao : UserControl
    {
        /// <summary>
        /// A System.Timers.Timer, so Elapsed fires off the UI thread; it stays disabled until
        /// IniciarMonitoracao arms it.
        /// </summary>
        private System.Timers.Timer Timer;

        /// <summary>
        /// Set only by the configuration constructor or by IniciarMonitoracao; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private ConfigAplicacaoDto Configuracao { get; set; }
        private GravacaoLog GravadorLog { get; set; }

        public ucImpressao()
        {
            InitializeComponent();
            // Receives the messages for notes that fail to load or process; callers swallow
            // logging failures.
            GravadorLog = new GravacaoLog();

            Timer = new System.Timers.Timer();
            Timer.Elapsed += new ElapsedEventHandler(MonitorarImpressao);
            Timer.Enabled = false;
        }

        /// <summary>
        /// Arms the timer only when ImpressaoAutomatica is on; otherwise the timer is left
        /// untouched. IntervaloPesquisa is in seconds, so 30 gives 30000 ms.
        /// </summary>
        public void IniciarMonitoracao(ConfigAplicacaoDto configuracao)
        {
            this.Configuracao = configuracao;
            if (this.Configuracao.ConfigImpressao.ImpressaoAutomatica)
            {
                // Stopping first makes a repeated call restart the countdown with the new
                // interval.
                Timer.Stop();
                Timer.Interval = Configuracao.ConfigImpressao.IntervaloPesquisa * 1000;
                Timer.Enabled = true;
                Timer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; the pass, which opens forms and dialogs, runs on the
        /// thread of the program's first window, which owns the message loop. The handler is
        /// detached and the timer stopped before the pass, then reattached afterwards, so only one
        /// pass runs at a time even when it outlasts the interval.
        /// </summary>
        private void MonitorarImpressao(object sender, ElapsedEventArgs e)
        {
            // Removal with a fresh delegate works because delegates compare equal by target and
            // method.
            Timer.Elapsed -= new ElapsedEventHandler(MonitorarImpressao); // Desabilita Timer
            Timer.Stop();

            // Invoke is synchronous, so this pool thread waits until the whole pass, including any
            // modal print form, has returned before re-arming.
            var principal = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (principal != null)
                principal.Invoke(new MethodInvoker(() => ChecaArquivosImpressao(this.Configuracao)));
            else
                ChecaArquivosImpressao(this.Configuracao);

            if (Timer.Interval > 0)
            {
                // Adds a two-second pause after a pass before the next full interval starts
                // counting.
                Thread.Sleep(2000);

                Timer.Elapsed += new ElapsedEventHandler(MonitorarImpressao); // Habilita Timer
                Timer.Start();
            }
        }

        /// <summary>
        /// Used for the manual screen. The button is disabled in automatic mode so the user and the
        /// timer do not both print the same files. Setting the check box raises CheckStateChanged,
        /// which marks every loaded row as selected.
        /// </summary>
        public ucImpressao(ConfigAplicacaoDto configuracao) : this()
        {
            Configuracao = configuracao;
            btnImprimir.Enabled = !Configuracao.ConfigImpressao.ImpressaoAutomatica;
            CarregarArquivosImpressao();
            chkSelecionarNotas.Checked = true;
        }

        #region Impressão Automatica
        /// <summary>
        /// Files that fail to parse are logged and left out of pdfs, so they stay in the folder and
        /// are retried on the next pass. Each parsed file is printed and then deleted.
        /// </summary>
        private void ChecaArquivosImpressao(ConfigAplicacaoDto config)
        {
            var pdfs = new List<NotaImpressaoDto>();

            try
            {
                var dInfo = new DirectoryInfo(config.DiretoriosAplicacao.DirImpressao);
                
                foreach (var arquivo in dInfo.GetFiles("*.xml"))
                {
                    try
                    {
                        var nota = LerArquivoXml(arquivo.FullName);
                        pdfs.Add(nota);
                    }
                    catch (Exception ex)
                    {                        
                        formImpressao_OnErro(string.Format("Erro ao carregar os arquivos(notas) para impressão: {0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                    }
                }
                // ImpressaoLocal chooses between the layout form and the browser link. Site mode
                // with an empty list simply loops zero times.
                if (config.ConfigImpressao.ImpressaoLocal) // local
                {
                    if (pdfs.Count > 0)
                        ImpressaoPorLayout(pdfs);
                }
                else // pelo site da NFS-e do município
                    ImprimirNoSite(pdfs);

                // Both print paths catch their own errors, so this loop also runs after a failed
                // print. It deletes every file that was read.
                foreach (var pdf in pdfs)
                {
                    DeletarArquivo(pdf.NomeArquivo);
                }

            }
            catch (Exception ex)
            {
                // A missing folder or any other failure ends the pass quietly, and the timer is
                // still re-armed.
                string e = ex.Message;
            }

        }
        #endregion

        /// <summary>
        /// Must tolerate an absent file, because the same file can be deleted by the print path and
        /// again by its caller. Missing or locked files are ignored.
        /// </summary>
        private static void DeletarArquivo(string nomeArquivo)
        {
            try
            {
                if (File.Exists(nomeArquivo))
                    File.Delete(nomeArquivo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unbinds the grid before rebinding it to a fresh list. After a print, only the files that
        /// were not deleted reappear.
        /// </summary>
        private void CarregarArquivosImpressao()
        {
            gridNotasImpressao.DataSource = null;
            gridNotasImpressao.RefreshDataSource();
            gvNotasImpressao.RefreshData();

            var dInfo = new DirectoryInfo(Configuracao.DiretoriosAplicacao.DirImpressao);
            var listaNotas = new List<NotaImpressaoDto>();

            try
            {
                // GetFiles throws when the folder does not exist; the outer catch then leaves an
                // empty grid.
                foreach (FileInfo arquivo in dInfo.GetFiles("*.xml"))
                {
                    try
                    {
                        NotaImpressaoDto nota = LerArquivoXml(arquivo.FullName);
                        listaNotas.Add(nota);
                    }
                    catch (Exception ex)
                    {
                        string mensagem = string.Format("Erro ao carregar os arquivos(notas) para impressão: {0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                        // A logging failure is swallowed so that one bad file does not stop the
                        // others from loading.
                        try
                        {
                            GravadorLog.GravarLog(mensagem);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch {} // Quando a pasta não existe

            // ImprimirNotasSelecionadas and the select-all handler cast DataSource back to
            // List<NotaImpressaoDto>. Binding any other type makes both of them do nothing.
            gridNotasImpressao.DataSource = listaNotas;
            gridNotasImpressao.RefreshDataSource();
            gvNotasImpressao.RefreshData();

            gridNotasImpressao.Refresh();
        }

        /// <summary>
        /// XDocument.Load throws on malformed XML, and both callers catch that per file.
        /// NomeArquivo keeps the full path, which is later used for deletion.
        /// </summary>
        private static NotaImpressaoDto LerArquivoXml(string nomeArquivo)
        {
            NotaImpressaoDto nota = new NotaImpressaoDto();

            XDocument arquivo = XDocument.Load(nomeArquivo);
            XElement raiz = arquivo.Root;

            if (raiz != null)
            {
                nota = ObterDadosNota(raiz);
            }
            
            nota.NomeArquivo = nomeArquivo;

            return nota;
        }

        /// <summary>
        /// Passes the whole root, unformatted, to LayoutGinfes.ObterDadosNota. Note the mapping:
        /// NumeroNota takes NumeroNotaServico, while NumeroRps, the grid's Numero column, takes
        /// dadosNota.NumeroNota. New rows start ticked.
        /// </summary>
        private static NotaImpressaoDto ObterDadosNota(XContainer root)
        {
            NotaImpressaoDto notaImpressao = new NotaImpressaoDto();

            NotaPesquisaDto dadosNota = LayoutGinfes.ObterDadosNota(root.ToString(SaveOptions.DisableFormatting), string.Empty);
            notaImpressao.CodigoVerificacao = dadosNota.ChaveAcesso;
            notaImpressao.NumeroNota = dadosNota.NumeroNotaServico.ToString();
            notaImpressao.NumeroRps = dadosNota.NumeroNota.ToString();
            notaImpressao.Tomador = dadosNota.Tomador;
            notaImpressao.Valor = dadosNota.ValorTotal;
            notaImpressao.Selecionado = true;
            
            return notaImpressao;
        }

        private void btnImprimir_Click(object sender, EventArgs e)
        {
            ImprimirNotasSelecionadas();
        }

        /// <summary>
        /// Prints only the ticked rows and warns if none are ticked. It then reloads the grid so
        /// that deleted files drop out.
        /// </summary>
        private void ImprimirNotasSelecionadas()
        {
            try
            {
                var dataSource = gridNotasImpressao.DataSource as List<NotaImpressaoDto>;

                if (dataSource != null)
                {
                    List<NotaImpressaoDto> selectedList =
                        dataSource.Where(nota => nota.Selecionado).ToList();

                    if (selectedList.Count == 0)
                    {
                        MessageBox.Show("Não foi selecionada nenhuma nota para impressão.", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (this.Configuracao.ConfigImpressao.ImpressaoLocal)
                        this.ImpressaoPorLayout(selectedList);
                    else
                        this.ImprimirNoSite(selectedList);

                    CarregarArquivosImpressao();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ocorreram problemas na impressão da(s) nota(s) selecionada(s). {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The loading popup covers ProcessarNotas and is closed before the modal form opens. Files
        /// are deleted only after that form is closed. If an exception occurs, none of the files
        /// are deleted here.
        /// </summary>
        private void ImpressaoPorLayout(IEnumerable<NotaImpressaoDto> listaNotas)
        {
            using (PopupCarregando carregando = new PopupCarregando())
            {
                List<string> arquivosParaImpressao = listaNotas.Select(nota => nota.NomeArquivo).ToList();

                try
                {
                    FormImpressao form = new FormImpressao(this.Configuracao);
                    form.OnErro += formImpressao_OnErro;

                    carregando.ShowPopup();
                    form.ProcessarNotas(arquivosParaImpressao);
                    carregando.ClosePopup();

                    form.WindowState = FormWindowState.Maximized;
                    form.ShowDialog();

                    foreach (var nomeArquivo in arquivosParaImpressao)
                        DeletarArquivo(nomeArquivo);
                }
                catch (Exception ex)
                {
                    // Shows the inner exception's message when there is one, and the stack trace
                    // otherwise.
                    MessageBox.Show(string.Format("Erro ao iniciar impressão: {0}{1}{2}", ex.Message, Environment.NewLine,
                                                  ex.InnerException != null ? ex.InnerException.Message : ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Swallows logging failures so that reporting an error never throws back into the code
        /// that is processing notes.
        /// </summary>
        private void formImpressao_OnErro(string mensagem)
        {
            try
            {
                GravadorLog.GravarLog(mensagem);
            }
            catch {} // Propositalmente
        }

        /// <summary>
        /// Null becomes empty, and reserved characters are escaped: "AB 12/3" becomes
        /// "AB%2012%2F3".
        /// </summary>
        private static string ParametroUrl(string valor)
        {
            return Uri.EscapeDataString(valor ?? string.Empty);
        }

        /// <summary>
        /// For each note, a city and environment template is filled by replacing "{0}" with
        /// CodigoVerificacao and "{1}" with NumeroNota. Using Replace means any other braces in the
        /// template are left as they are.
        /// </summary>
        private void ImprimirNoSite(IEnumerable<NotaImpressaoDto> notas)
        {
            try
            {
                foreach (var nota in notas)
                {
                    string link;
                    if (Configuracao.ConfigWebService.TipoAmbiente == WebService.TipoOperacao.Homologacao)
                        link = FabricaLink.ObterLinkHomologacao(Configuracao.ConfigWebService.Cidade).Replace(@"{0}", ParametroUrl(nota.CodigoVerificacao)).Replace(@"{1}", ParametroUrl(nota.NumeroNota));
                    else
                        link = FabricaLink.ObterLinkProducao(Configuracao.ConfigWebService.Cidade).Replace(@"{0}", ParametroUrl(nota.CodigoVerificacao)).Replace(@"{1}", ParametroUrl(nota.NumeroNota));

                    try
                    {
                        // Takes the browser from the registry command for htmlfile: the text after
                        // the last backslash, lowercased and cut before the last ".exe". For
                        // example, C:\Apps\Navegador.EXE %1 gives navegador, which is then started
                        // with the link.
                        string navArg = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"htmlfile\shell\open\command", false).GetValue(string.Empty).ToString();
                        string browserPath = navArg.Substring(navArg.LastIndexOf(@"\") + 1).ToLower();
                        browserPath = browserPath.Substring(0, browserPath.LastIndexOf(".exe"));
                        Process.Start(browserPath, link);
                    }
                    catch (Exception ex)
                    {
                        // A missing key or a value without ".exe" ends up here. The outer catch
                        // shows the message, and the remaining notes are neither opened nor
                        // deleted.
                        throw new ApplicationException(string.Format("Browser não encontrado. {0}", ex.Message));
                    }

                    // Deletes the file right after the browser launch succeeds for that note.
                    DeletarArquivo(nota.NomeArquivo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro ao chamar browser p/ impressão. {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace),
                                "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void rpImprimir_CheckedChanged(object sender, EventArgs e)
        {
            AlterarSelecaoNota(sender);
        }

        /// <summary>
        /// Treats the focused row as the row being edited; sender is the grid's in-place CheckEdit.
        /// </summary>
        private void AlterarSelecaoNota(object sender)
        {
            var nota = gvNotasImpressao.GetRow(gvNotasImpressao.FocusedRowHandle) as NotaImpressaoDto;
            if (nota != null)
            {
                var cEdit = (CheckEdit)sender;
                nota.Selecionado = cEdit.Checked;
            }
        }

        private void chkSelecionarNotas_CheckedChanged(object sender, EventArgs e){}

        /// <summary>
        /// Writes the header check state to every row, then refreshes so the grid repaints the tick
        /// boxes.
        /// </summary>
        private void chkSelecionarNotas_CheckStateChanged(object sender, EventArgs e)
        {
            var dataSource = gridNotasImpressao.DataSource as List<NotaImpressaoDto>;
            if (dataSource == null)
                return;
            foreach (var item in dataSource)
            {
                item.Selecionado = chkSelecionarNotas.Checked;
            }
            gvNotasImpressao.RefreshData();
        }

    }

    /// <summary>
    /// One grid row. Selecionado is bound to the Imprimir column, and NomeArquivo is the full path
    /// used for deletion.
    /// </summary>
    public class NotaImpressaoDto
    {
        public string NumeroRps { get; set; }
        public string NumeroNota { get; set; }
        public string Tomador { get; set; }
        public double Valor { get; set; }
        public string NomeArquivo { get; set; }
        public string CodigoVerificacao { get; set; }
        public bool Selecionado { get; set; }
    }
}
