/*
 * Loads pending note files from the configured treatment folder into a grid and, on request,
 * processes the ticked ones on a worker thread. PesquisarNotas reads each *TRAT.xml file into a
 * DTO that keeps its path. TratarNotasSelecionadas passes each selected DTO to TratarNota, which
 * hands it to the injected processor, then backs it up, may e-mail it and removes its working
 * files. Progress and messages travel from the worker through the control's own events, whose
 * handlers marshal onto the UI thread. The processor's validation event stores its text in
 * MensagemValidacaoTratamento, which the worker clears before each note and reads after a rejected
 * one.
 */
namespace ManagerNFSe.Apresentacao.Controles
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;

    using ManagerNFSe.Modelo.Dto;
    using ManagerNFSe.Repositorio;
    using ManagerNFSe.Repositorio.Engine;
    using ManagerNFSe.Repositorio.Ixvinia2003;

    public partial class ucTratamento : UserControl
    {
        /// <summary>
        /// Supplies the note processing, the application configuration, and the validation and
        /// alert events that this control subscribes to.
        /// </summary>
        private readonly IProcessadorRps _processadorIxvinia2003;
        private ConfigAplicacaoDto _configuracao;
        private Thread ThreadTratamento;
        private EngineTratamento engineTratamento;

        private GravacaoLog GravadorLog { get; set; }

        /// <summary>
        /// Raised by the worker after each note with the count done and the total; the constructor
        /// subscribes it to update the progress bar.
        /// </summary>
        public event ProgressoTratamento OnProgresso;
        /// <summary>
        /// Raised for each note that fails or is rejected, and for an error that ends the whole
        /// run.
        /// </summary>
        public event MensagemAndamento OnMensagemTratamento;
        /// <summary>
        /// Raised once at the end of a run, and only when no note raised a message.
        /// </summary>
        public event MensagemAndamento OnMensagemTratamentoCompleto;

        /// <summary>
        /// Holds the latest text from the processor's validation event. It is set from whichever
        /// thread raises that event and is cleared per note by the worker.
        /// </summary>
        public string MensagemValidacaoTratamento { get; private set; }

        public ucTratamento()
        {
            this.InitializeComponent();
            this.GravadorLog = new GravacaoLog();
            this.engineTratamento = new EngineTratamento(this._processadorIxvinia2003);
        }

        /// <summary>
        /// Order matters here: _configuracao must be read from the processor before PesquisarNotas
        /// runs, because that method needs the treatment folder. This constructor does not start
        /// the thread it builds; btnTratarNotas_Click uses the thread's state to decide whether to
        /// start it or to build a fresh one with the current grid list.
        /// </summary>
        public ucTratamento(IProcessadorRps processadorRps)
        {
            this._processadorIxvinia2003 = processadorRps;
            this._processadorIxvinia2003.OnValidacao += this.OnMensagemValidacao;
            this._processadorIxvinia2003.OnMensagemAlerta += this.OnMensagemDeAlerta;
            this._configuracao = this._processadorIxvinia2003.ConfigAplicacao;

            this.OnMensagemTratamento += this.ucTratamento_OnMensagemTratamento;
            this.OnMensagemTratamentoCompleto += this.ucTratamento_OnMensagemTratamentoCompleto;
            this.OnProgresso += this.ucTratamento_OnProgresso;

            this.GravadorLog = new GravacaoLog();
            this.engineTratamento = new EngineTratamento(processadorRps);

            this.InitializeComponent();
            var listaNotas = this.gridNotas.DataSource as List<EstruturaArquivoDto>;
            this.ThreadTratamento = new Thread(() => this.TratarNotasSelecionadas(listaNotas));

            // Fills the grid at once so the pending notes show when the control opens.
            this.PesquisarNotas();
        }

        private void OnMensagemDeAlerta(string mensagem)
        {
            // Off the UI thread, the method re-posts itself with BeginInvoke and returns, so the
            // raising thread does not wait for the dialog to close.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.OnMensagemDeAlerta(mensagem)));
                return;
            }

            MessageBox.Show(mensagem, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void OnMensagemValidacao(string mensagem)
        {
            // Not marshalled. The worker reads this property after TratarNota returns false, so
            // the last message raised during that call is the one reported.
            this.MensagemValidacaoTratamento = mensagem;
        }

        private void ucTratamento_OnProgresso(int atual, int total)
        {
            // Uses the same re-posting as OnMensagemDeAlerta; the other handlers below do too.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.ucTratamento_OnProgresso(atual, total)));
                return;
            }

            // Gives the percentage done, truncated: 3 of 4 notes gives 0.75 * 100 = 75, and 1 of 3
            // gives 33. total is at least 1 here, because the event is raised only inside the loop
            // over selected notes.
            this.pgTratamento.EditValue = (int)(((float)atual / (float)total) * 100f);
            this.pgTratamento.Refresh();
        }

        private void ucTratamento_OnMensagemTratamentoCompleto(string mensagem)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.ucTratamento_OnMensagemTratamentoCompleto(mensagem)));
                return;
            }

            this.pgTratamento.Visible = false;
            MessageBox.Show(mensagem, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ucTratamento_OnMensagemTratamento(string mensagem)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.ucTratamento_OnMensagemTratamento(mensagem)));
                return;
            }

            // Hides the bar on every message, so after the first failing note the bar stays hidden
            // while later notes continue.
            this.pgTratamento.Visible = false;
            MessageBox.Show(mensagem, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void btnCarregarNotas_Click(object sender, EventArgs e)
        {
            this.PesquisarNotas();
        }

        private void PesquisarNotas()
        {
            // The worker calls this at the end of a run, so it must move to the UI thread before
            // touching the grid.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.PesquisarNotas));
                return;
            }

            try
            {
                this.pgTratamento.Visible = false;
                List<EstruturaArquivoDto> listaNotas = new List<EstruturaArquivoDto>();
                // Each matching file becomes one row, and every row starts ticked. NomeArquivoTemp
                // keeps the file's full path so that DeletarNota can later remove exactly that
                // file.
                DirectoryInfo infoDir = new DirectoryInfo(this._configuracao.DiretoriosAplicacao.DirTratamento);
                foreach (var file in infoDir.GetFiles("*TRAT.xml"))
                {
                    EstruturaArquivoDto nota = ObterNotaDto(file.FullName);

                    // A file that yields a null DTO is left out of the list without a message.
                    if (nota != null)
                    {
                        nota.NomeArquivoTemp = file.FullName;
                        nota.Selecionado = true;
                        listaNotas.Add(nota);
                    }
                }

                // Replaces the list object; a thread built before this point keeps the list it
                // captured.
                this.gridNotas.DataSource = listaNotas;
                this.gridNotas.RefreshDataSource();
                this.gvNotas.RefreshData();
            }
            catch (Exception erro)
            {
                // Any failure, such as a missing folder or an unreadable XML file, leaves the grid
                // with its previous list.
                MessageBox.Show(string.Format("Ocorreram problemas ao pesquisar notas: {0}{1}StackTrace:{2}", erro.Message, Environment.NewLine, erro.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static EstruturaArquivoDto ObterNotaDto(string pathArquivo)
        {
            // The whole file is parsed and re-serialized without indentation before
            // LerDadosArquivo reads it as a string.
            return UtilGeradorArquivo.LerDadosArquivo(XDocument.Load(pathArquivo).ToString(SaveOptions.DisableFormatting));
        }

        private void btnTratarNotas_Click(object sender, EventArgs e)
        {
            // A run still in progress is left to finish its notes; the click starts no other.
            if (this.ThreadTratamento.IsAlive)
            {
                return;
            }

            // The new thread's lambda captures the grid's current list; the ticked rows are chosen
            // from it when the run starts.
            var listaNotas = this.gridNotas.DataSource as List<EstruturaArquivoDto>;
            this.pgTratamento.Visible = true;

            // Any earlier thread, which has ended by now, is replaced. Only a background thread that
            // has never started is reused.
            switch (this.ThreadTratamento.ThreadState)
            {
                case ThreadState.Background:
                    this.ThreadTratamento.Abort();
                    this.ThreadTratamento = new Thread(() => this.TratarNotasSelecionadas(listaNotas))
                    {
                        IsBackground = true
                    };
                    this.ThreadTratamento.Start();
                    break;
                case ThreadState.Background | System.Threading.ThreadState.Unstarted:
                    // Starts the existing thread, whose lambda holds the list captured when it was
                    // built.
                    this.ThreadTratamento.Start();
                    break;
                case ThreadState.Stopped:
                    this.ThreadTratamento.Abort();
                    this.ThreadTratamento = new Thread(() => this.TratarNotasSelecionadas(listaNotas))
                    {
                        IsBackground = true
                    };
                    this.ThreadTratamento.Start();
                    break;
                default:
                    this.ThreadTratamento.Abort();
                    this.ThreadTratamento = new Thread(() => this.TratarNotasSelecionadas(listaNotas))
                    {
                        IsBackground = true
                    };
                    this.ThreadTratamento.Start();
                    break;
            }            
        }

        /// <summary>
        /// Runs on the worker thread. Each selected note is treated on its own: a rejection or
        /// exception is reported through OnMensagemTratamento and the loop goes on. Progress counts
        /// every note, whether it succeeded or not.
        /// </summary>
        private void TratarNotasSelecionadas(IEnumerable<EstruturaArquivoDto> listaNotas)
        {
            try
            {
                bool existemNotasComMensagem = false;

                if (listaNotas != null)
                {
                    // ToList fixes the selection and its count once, so total stays the same for
                    // the whole run.
                    var listaSelecionadas = listaNotas.Where(nota => nota.Selecionado).ToList();

                    int progresso = 0;
                    int total = listaSelecionadas.Count;

                    foreach (var nota in listaSelecionadas)
                    {
                        // Cleared so that a validation message left from an earlier note is not
                        // reported against this one.
                        this.MensagemValidacaoTratamento = string.Empty;

                        try
                        {
                            if (this.TratarNota(nota))
                            {
                                // Only a successful note loses its TRAT file; a rejected one stays
                                // on disk and shows up again on the next load.
                                DeletarNota(nota);
                            }
                            else
                            {
                                existemNotasComMensagem = true;
                                if (this.OnMensagemTratamento != null)
                                {
                                    this.OnMensagemTratamento(string.Format("RPS Nr: {0} não confere com o Sistema.{1}{2}", nota.Numero, Environment.NewLine, this.MensagemValidacaoTratamento));
                                }
                            }
                        }
                        catch (Exception erro)
                        {
                            existemNotasComMensagem = true;
                            if (this.OnMensagemTratamento != null)
                            {
                                this.OnMensagemTratamento(string.Format("Erro ao tratar nota {0}{1}", erro.Message, Environment.NewLine));
                            }
                        }

                        progresso++;
                        if (this.OnProgresso != null)
                        {
                            this.OnProgresso(progresso, total);
                        }
                    }

                    // Reloads from disk so that notes whose files were deleted drop out of the
                    // grid.
                    this.PesquisarNotas();

                    if (!existemNotasComMensagem)
                    {
                        if (this.OnMensagemTratamentoCompleto != null)
                        {
                            this.OnMensagemTratamentoCompleto("Nota(s) fiscai(s) tratadas com sucesso");
                        }
                    }
                }

            }
            catch (Exception erro)
            {
                // Reached by a failure outside the per-note try, such as in the selection query;
                // the completion message is then not raised.
                if (this.OnMensagemTratamento != null)
                {
                    this.OnMensagemTratamento(string.Format("Ocorreram problemas ao tratar notas. {0}", erro.Message));
                }                
            }
        }

        /// <summary>
        /// Returns the processor's result. Only after a successful save does it back up the note,
        /// optionally check the attachments and send e-mail, and delete the note's working files.
        /// Backup and e-mail errors do not change the result. A No answer to a missing-attachment
        /// question returns false before the working files are deleted, and the caller then reports
        /// the note as not matching.
        /// </summary>
        private bool TratarNota(EstruturaArquivoDto nota)
        {
            bool salvo = this._processadorIxvinia2003.TratarNota(nota);

            if (salvo)
            {
                try // SALVANDO ARQUIVO NA PASTA BACKUP 
                {
                    // A failed backup is logged and leaves NomeArquivoXml unchanged; the steps
                    // below still run.
                    nota.NomeArquivoXml = this.engineTratamento.SalvarBackupNota(nota);
                }
                catch (Exception erro)
                {
                    string mensagemErro = string.Format("Erro ao salvar arquivo da nota na Pasta Backup: {0}{1}StackTrace:{2}", erro.Message, Environment.NewLine, erro.StackTrace);
                    try
                    {
                        this.GravadorLog.GravarLog(mensagemErro);
                    }
                    catch (Exception)
                    {
                    }
                }

                // E-mail is attempted only when both local printing and e-mail sending are
                // enabled.
                if (this._configuracao.ConfigImpressao.ImpressaoLocal)
                {
                    if (this._configuracao.ConfigImpressao.EnviarEmail)
                    {
                        nota.NomeArquivoPdf = this.engineTratamento.ObterNomeArquivoPdf(nota);
                        nota.NomeArquivoPdfBoleto = this.engineTratamento.ObterNomeArquivoBoleto(nota);

                        // The file checks apply only when PDF export is on; otherwise the names go
                        // to EnvioEmail unchecked.
                        if (this._configuracao.ConfigImpressao.HabilitarExportacaoPdf)
                        {
                            if (!File.Exists(nota.NomeArquivoPdf))
                            {
                                DialogResult resultado = MessageBox.Show(string.Format("Nota: {0} - Não foi encontrado o arquivo pdf {2} da nota.{1}Deseja enviar o email sem o arquivo?", nota.Numero, Environment.NewLine, nota.NomeArquivoPdf), "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                                if (resultado == DialogResult.Yes)
                                {
                                    // Yes clears the name, so the e-mail is sent without the note
                                    // PDF.
                                    nota.NomeArquivoPdf = string.Empty;
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            bool boletoNaoEncontrado = false;

                            // Any missing boleto leads to a single question covering all of them.
                            // Yes clears the whole list, which also drops boletos that do exist.
                            foreach (var boleto in nota.NomeArquivoPdfBoleto)
                            {
                                if (!File.Exists(boleto))
                                {
                                    boletoNaoEncontrado = true;
                                }
                            }

                            if (boletoNaoEncontrado)
                            {
                                DialogResult resultado = MessageBox.Show(string.Format("Nota: {0} - Não foi encontrado o boleto em pdf da nota.{1}Deseja enviar o email sem o arquivo?", nota.Numero, Environment.NewLine), "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                                if (resultado == DialogResult.Yes)
                                {
                                    nota.NomeArquivoPdfBoleto.Clear();
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }

                        try
                        {
                            EnvioEmail.EnviarEmail(this._configuracao.ConfigImpressao.ConfigEmail, nota, this._configuracao.ConfigSistema.NomeEmpresa, this._processadorIxvinia2003);
                        }
                        catch (Exception erroEmail)
                        {
                            // The note counts as treated even when sending fails.
                            MessageBox.Show(string.Format("Erro ao enviar Email. Nota Fiscal já foi tratada!{0}{1}", Environment.NewLine, erroEmail.Message), "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }

                // Runs on every successful save, even when the backup or the e-mail failed.
                this.DeletarArquivosNota(nota.Numero);
            }

            return salvo;
        }

        /// <summary>
        /// Deletes every file under DirRoot, in any subfolder, whose name begins with the note
        /// number and an underscore, except paths containing the printing or backup folder. For
        /// note 123 it removes 123_x.xml but not 1234_x.xml. Each failure is logged and the
        /// remaining files are still processed; a failed log write is ignored.
        /// </summary>
        private void DeletarArquivosNota(string nota)
        {
            try
            {
                string[] arquivos = Directory.GetFiles(this._processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirRoot, string.Format("{0}_*", nota), SearchOption.AllDirectories);

                // The folder exclusion is a substring match on the full path.
                foreach (var arquivo in arquivos.Where(arquivo => File.Exists(arquivo) && !arquivo.Contains(this._processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirImpressao) && !arquivo.Contains(this._processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirBackup)))
                {
                    try
                    {
                        File.Delete(arquivo);
                    }
                    catch (Exception erro)
                    {
                        string mensagemErro = string.Format("Erro ao deletar arquivos da nota: {0}{1}StackTrace:{2}", erro.Message, Environment.NewLine, erro.StackTrace);
                        try
                        {
                            this.GravadorLog.GravarLog(mensagemErro);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                string mensagemErro = string.Format("Ocorreram problemas ao deletar arquivos da nota. Erro ao buscar os arquivos: {0}{1}StackTrace:{2}", erro.Message, Environment.NewLine, erro.StackTrace);
                try
                {
                    this.GravadorLog.GravarLog(mensagemErro);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Removes the TRAT file recorded by PesquisarNotas; a missing file or a failed delete is
        /// ignored.
        /// </summary>
        private static void DeletarNota(EstruturaArquivoDto nota)
        {
            if (File.Exists(nota.NomeArquivoTemp))
            {
                try
                {
                    File.Delete(nota.NomeArquivoTemp);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
