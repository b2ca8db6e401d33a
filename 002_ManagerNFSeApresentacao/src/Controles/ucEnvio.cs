/*
 * Lists pending service-invoice notes and turns the selected ones into RPS lots through the shared
 * IProcessadorRps. It also watches a temp folder so files dropped there are handled automatically.
 * A manual send fills the processor's NotasDtoParaGeracao queue and builds and validates either
 * one lot per note or one lot for all of them, deleting each note's older files first. It then
 * starts EngineEnvioLote and a background wait that later raises OnEnvioCompleted, which opens the
 * lot-status screen. A thread-pool timer started by IniciarMonitoracao scans DirTemp for XML
 * files, routes each one by a tag in its name to EnviarRps or to an EngineConsultaLote method, and
 * deletes it. The processor must come through the second constructor, because almost every method
 * reads its configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.Sistema;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;

namespace ManagerNFSe.Apresentacao.Controles
{
    /// <summary>
    /// Screen control hosted inside FormMenu; it opens the consultation and treatment screens
    /// through FormMenu.AdicionaJanela and passes each of them the same processor.
    /// </summary>
    public class ucEnvio : UserControl
    {
        #region Atributos
        /// <summary>
        /// Processor shared with the screens this control opens. It is null when the parameterless
        /// constructor is used, and only AlterarSequenciaRps checks for that.
        /// </summary>
        private readonly IProcessadorRps _processadorIxvinia2003;
        /// <summary>
        /// Static, so every instance of this control shares one timer reference. PararMonitaracao
        /// disposes whichever timer IniciarMonitoracao created last.
        /// </summary>
        private static System.Threading.Timer TimerEnvioAutomatico;
        /// <summary>
        /// Replaced with a new EngineEnvioLote on each send, automatic send or SEFAZ query. It
        /// stays null until the first of these, which is why btnEnviar_Click checks it before
        /// calling IniciaMonitoramento.
        /// </summary>
        private EngineEnvioLote _engineMonitor;
        /// <summary>
        /// Loading popup for the manual send. btnEnviar_Click creates a new one on each click and
        /// closes it either on an early warning or later in ucEnvio_OnEnvioCompleted.
        /// </summary>
        private PopupCarregando PopupCarregando;

        GravacaoLog GravadorLog { get; set; }
        private Thread ThreadEsperaEnvio { get; set; }
        /// <summary>
        /// Set to 1 while a TimerTick is processing files and back to 0 in its finally block;
        /// Interlocked.Exchange reads and sets it in one step.
        /// </summary>
        private int _tickEmAndamento;

        public delegate void Envio();
        /// <summary>
        /// Raised from the background ThreadEsperaEnvio, not from the UI thread, so the handler
        /// must marshal before touching controls.
        /// </summary>
        public event Envio OnEnvioCompleted;
        #endregion

        #region Construtores
        /// <summary>
        /// Parameterless constructor; it skips CarregarInformacoesPadrao, so the processor, popup
        /// and log writer stay null.
        /// </summary>
        public ucEnvio()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Working constructor: the processor must be assigned before CarregarInformacoesPadrao,
        /// which reads its configuration immediately.
        /// </summary>
        public ucEnvio(IProcessadorRps processador)
        {
            InitializeComponent();

            _processadorIxvinia2003 = processador;

            CarregarInformacoesPadrao();
        }
        #endregion

        #region Métodos
        private void CarregarInformacoesPadrao()
        {
            // Subtracting the hour, minute, second and millisecond components leaves midnight of
            // today, e.g. 14:35:10.250 becomes 00:00:00.000 of the same date, so both filters
            // start as today's date with no time part.
            var data = DateTime.Now;
            txtDataInicial.DateTime = data.Add(-new TimeSpan(0, data.Hour, data.Minute, data.Second, data.Millisecond));
            txtDataFinal.EditValue = data.Add(-new TimeSpan(0, data.Hour, data.Minute, data.Second, data.Millisecond));

            // Subscribed once here; the event has no other subscriber in this code, so it always
            // ends in the success message and the lot-status screen.
            OnEnvioCompleted += ucEnvio_OnEnvioCompleted;

            // Grid multi-selection follows the same flag that decides whether btnEnviar_Click
            // sends one lot per note or one lot for all.
            gvNotasPendentes.OptionsSelection.MultiSelect =
                _processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas;

            PopupCarregando = new PopupCarregando();

            GravadorLog = new GravacaoLog();

            // Setting Value raises nupSequenciaRps_ValueChanged when it differs from the current
            // value, so loading the screen writes the sequence back through AtualizarSequenciaRps
            // in sequence mode. A value above the control's Maximum would make NumericUpDown throw
            // here.
            var codRPS = _processadorIxvinia2003.ObterSequenciaRps();
            nupSequenciaRps.Value = codRPS;

            if (_processadorIxvinia2003.ConfigAplicacao.Certificado == null)
            {
                lblCertificado.Text = "Nenhum Certificado Digital configurado.";
            }
            else
            {
                lblCertificado.Text = _processadorIxvinia2003.ConfigAplicacao.NomeCertificado;
            }
        }

        /// <summary>
        /// Runs after EsperarEnvio's wait. When called off the UI thread it re-posts itself with
        /// BeginInvoke and returns, so the popup, message box and screen change all happen on the
        /// UI thread.
        /// </summary>
        void ucEnvio_OnEnvioCompleted()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ucEnvio_OnEnvioCompleted));

                return;
            }

            PopupCarregando.ClosePopup();

            BringToFrontPrincipal();

            MessageBox.Show("Notas geradas com sucesso", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            ChamarConsultaSituacaoLote();
        }

        private void btnPesquisar_Click(object sender, EventArgs e)
        {
            Pesquisar();
        }

        /// <summary>
        /// Builds the four filter bounds and binds the processor's pending-note list to the grid.
        /// Any failure only shows a message and leaves the previous grid data in place.
        /// </summary>
        private void Pesquisar()
        {
            try
            {
                // A date not after the editor's MinValue (e.g. an empty editor) falls back to
                // MinValue, the widest lower bound.
                var dataInicial = txtDataInicial.DateTime > txtDataInicial.Properties.MinValue
                    ? txtDataInicial.DateTime
                    : txtDataInicial.Properties.MinValue;

                // An empty final date is compared to MinValue but replaced by MaxValue, so the
                // range stays open at the top instead of collapsing to 1899.
                var dataFinal = txtDataFinal.DateTime > txtDataFinal.Properties.MinValue
                    ? txtDataFinal.DateTime
                    : txtDataFinal.Properties.MaxValue;

                // An empty initial number means 0; the final number treats both empty and 0 as
                // int.MaxValue, e.g. 150..0 searches 150 to int.MaxValue.
                var notaInicial = txtNotaInicial.EditValue != null
                    ? Convert.ToInt32(txtNotaInicial.EditValue)
                    : 0;
                var notaFinal = txtNotaFinal.EditValue != null
                    ? Convert.ToInt32(txtNotaFinal.EditValue) == 0
                        ? int.MaxValue
                        : Convert.ToInt32(txtNotaFinal.EditValue)
                    : int.MaxValue;

                var listaNotaDto = _processadorIxvinia2003.ObterListaNotasPendentes(dataInicial, dataFinal, notaInicial, notaFinal);

                gcNotasPendentes.DataSource = listaNotaDto;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("Ocorreram problemas ao realizar a pesquisa. {0}{1}",
                        ex.Message, Environment.NewLine), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            try
            {
                PopupCarregando = new PopupCarregando();

                // Stops before any work when no row is selected; the popup just created is never
                // shown in that case.
                if (!gvNotasPendentes.GetSelectedRows().Any())
                {
                    MessageBox.Show("Selecione uma nota para envio!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Sequence mode is refused unless the processor reports that its 'do not manage
                // document number' option is set, and the warning tells the user which settings to
                // change.
                if (_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.ModoGeracaoRps ==
                    TipoGeracaoRps.SequenciaRps && !_processadorIxvinia2003.VerificaOpcaoNaoGerenciarNumeroDocumentoEstaMarcada())
                {
                    MessageBox.Show(
                        string.Format(
                            "Para utilizar a opção de geração do número do RPS por sequência, no parâmetro de controle do Ixvinia2003 é necessário: {0}{1}",
                            Environment.NewLine,
                            "Marcar a opção 'Não Gerenciar Número Documento' e zerar os campos 'Última Nota' e 'Última Duplicata'"),
                        "Validação", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return;
                }

                var msgNotasEnviar = "";

                PopupCarregando.ShowPopup();

                // Rows whose GetRow result is null are skipped, so the lot list can be shorter
                // than the selection.
                var listaNotasSelecionadas = new List<NotaPesquisaDto>();
                foreach (var rowHandle in gvNotasPendentes.GetSelectedRows())
                {
                    var notas = (NotaPesquisaDto) gvNotasPendentes.GetRow(rowHandle);
                    if (notas != null)
                    {
                        listaNotasSelecionadas.Add(notas);
                    }
                }

                var tipoGeracao = _processadorIxvinia2003.ConfigAplicacao.ConfigSistema.ModoGeracaoRps;

                // Sends in ascending order of the key the generation mode numbers by (control
                // code, generated RPS number or note number), so earlier numbers go out before
                // later ones.
                foreach (var notaDto in
                    listaNotasSelecionadas.OrderBy(x => tipoGeracao == TipoGeracaoRps.CodControle
                        ? x.CodControle
                        : tipoGeracao == TipoGeracaoRps.SequenciaRps
                            ? x.NumeroRpsGerado
                            : x.NumeroNota))
                {
                    //Verifica se o envio atual é maior que o último número de sequência de RPS enviada
                    if (!_processadorIxvinia2003.ConfigAplicacao.Emitente.CnpjPrestador.Equals("11111111000111")
                        && !_processadorIxvinia2003.ConfigAplicacao.Emitente.CnpjPrestador.Equals("22222222000122")
                        && !_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas
                        && !_processadorIxvinia2003.VerificarSequenciaNotaEnviada(notaDto))
                    {
                        // Joins SequenciaNotas with ", " between items and none after the last;
                        // e.g. [10, 11, 12] gives "10, 11, 12". The break then stops the loop, so
                        // this note and every later one are neither queued nor sent. When
                        // SequenciaNotas is null the check has no effect and the note goes ahead.
                        var sequenciaNotas = string.Empty;

                        if (_processadorIxvinia2003.SequenciaNotas != null)
                        {
                            var i = 1;
                            foreach (var numeroNota in _processadorIxvinia2003.SequenciaNotas)
                            {
                                sequenciaNotas += string.Format("{0}{1}", numeroNota,
                                    i < _processadorIxvinia2003.SequenciaNotas.Count ? ", " : "");
                                i++;
                            }

                            // Placeholder {1} takes the label and {0} the joined list, so the
                            // label appears before the numbers in the text.
                            msgNotasEnviar +=
                                string.Format(
                                    "É preciso enviar antes a(s) nota(s) {1} {0}. Para manter os números(sequência) das notas corretos.",
                                    sequenciaNotas, _processadorIxvinia2003.ConfigAplicacao.ConfigSistema.ModoGeracaoRps ==
                                    TipoGeracaoRps.SequenciaRps ? "Cod. Controle " : " nº ");
                            break;
                        }
                    }

                    // In single-note mode the queue is sent and cleared at once, so each lot holds
                    // exactly one note. In multi-note mode notes keep accumulating for the lot
                    // sent after the loop.
                    _processadorIxvinia2003.NotasDtoParaGeracao.Add(notaDto);

                    if (!_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas)
                    {
                        var msgNotas = EnviarNotas();
                        if (!string.IsNullOrEmpty(msgNotas))
                        {
                            msgNotasEnviar += string.Format("{0}{1}", msgNotas, Environment.NewLine);
                        }

                        _processadorIxvinia2003.NotasDtoParaGeracao.Clear();
                    }
                }

                // Multi-note mode sends every queued note as one lot, only after all of them were
                // added, and then clears the queue for the next lot.
                if (_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas)
                {
                    var msgNotas = EnviarNotas();
                    if (!string.IsNullOrEmpty(msgNotas))
                    {
                        msgNotasEnviar += string.Format("{0}{1}", msgNotas, Environment.NewLine);
                    }

                    _processadorIxvinia2003.NotasDtoParaGeracao.Clear();
                }

                // Any accumulated message, whether a sequence warning, a validation error or a
                // missing certificate, cancels the monitor start and the wait thread; the user
                // sees every message at once instead.
                if (string.IsNullOrEmpty(msgNotasEnviar))
                {
                    //Envia dados para SEFAZ
                    if (_engineMonitor != null)
                    {
                        _engineMonitor.IniciaMonitoramento();
                    }

                    // Background thread, so it never keeps the process alive; it ends by raising
                    // OnEnvioCompleted.
                    ThreadEsperaEnvio = new Thread(EsperarEnvio) {IsBackground = true};
                    ThreadEsperaEnvio.Start();
                }
                else
                {
                    PopupCarregando.ClosePopup();
                    BringToFrontPrincipal();
                    MessageBox.Show(msgNotasEnviar, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exception)
            {
                // Closes the popup even when the exception came before ShowPopup; the queue is not
                // cleared on this path.
                PopupCarregando.ClosePopup();
                MessageBox.Show(string.Format("Problemas com envio da NFSe: {0}", exception.Message), "ERRO",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Ctrl+F7 toggles the RPS sequence editor, which starts disabled; HabilitarNumRps does the
        /// same for outside callers.
        /// </summary>
        private void ucEnvio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.F7)
            {
                nupSequenciaRps.Enabled = !nupSequenciaRps.Enabled;
            }
        }

        /// <summary>
        /// Checks elapsed time in a loop with no sleep until it exceeds TempoResposta + 1 seconds;
        /// e.g. TempoResposta 30 raises OnEnvioCompleted after just over 31 seconds. Dispose aborts
        /// this thread if the control goes away first.
        /// </summary>
        private void EsperarEnvio()
        {
            var tempo = _processadorIxvinia2003.ConfigAplicacao.ConfigWebService.TempoResposta + 1;
            var agora = DateTime.Now;
            do
            {
                var now = DateTime.Now;
                var res = now.Subtract(agora);

                if (res.TotalSeconds > tempo)
                {
                    OnEnvioCompleted();
                    return;
                }
            } while (true);
        }

        /// <summary>
        /// Opens the treatment screen only when this control sits inside a FormMenu; any other host
        /// makes this a no-op.
        /// </summary>
        private void ChamarTratamento()
        {
            var form = FindForm();

            if (form != null)
            {
                var formMenu = form as FormMenu;
                if (formMenu != null)
                {
                    var tela = new ucTratamento(_processadorIxvinia2003) {Dock = DockStyle.Fill};
                    formMenu.AdicionaJanela(tela);
                }
            }
        }

        /// <summary>
        /// Same hosting rule as ChamarTratamento, opening the lot consultation screen instead; it
        /// is called after a successful manual send.
        /// </summary>
        private void ChamarConsultaSituacaoLote()
        {
            var form = FindForm();

            if (form != null)
            {
                var formMenu = form as FormMenu;
                if (formMenu != null)
                {
                    var tela = new ucConsulta(_processadorIxvinia2003) {Dock = DockStyle.Fill};
                    formMenu.AdicionaJanela(tela);
                }
            }
        }

        /// <summary>
        /// TempoRespostaRSNET is in seconds and is used both as the first delay and as the period;
        /// e.g. 5 gives a first tick after 5000 ms and one every 5000 ms after that. The callback
        /// runs on thread-pool threads.
        /// </summary>
        public void IniciarMonitoracao()
        {
            TimerEnvioAutomatico = new System.Threading.Timer(TimerTick);
            TimerEnvioAutomatico.Change(_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.TempoRespostaRSNET * 1000,
                _processadorIxvinia2003.ConfigAplicacao.ConfigSistema.TempoRespostaRSNET * 1000);
        }

        /// <summary>
        /// Timer callback: handles every XML file in DirTemp in one pass, classified by name tag.
        /// </summary>
        void TimerTick(Object state)
        {
            var tipoArquivo = 0;

            // Built before the reentrancy guard, so a missing directory is only noticed by
            // GetFiles inside the try and is swallowed there.
            var diretorioTemp = new DirectoryInfo(_processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirTemp);

            // A tick that finds the previous one still at work returns, so no file is handled twice.
            if (Interlocked.Exchange(ref _tickEmAndamento, 1) == 1)
                return;

            try
            {
                var arquivos = diretorioTemp.GetFiles("*.xml");

                foreach (var arquivo in arquivos)
                {
                    // Tags are checked in order and a later match overwrites an earlier one, so a
                    // name holding both "_CON" and "_RPS" is treated as 3. A name with none of the
                    // four tags is an RPS lot to validate and send.
                    tipoArquivo = 0;

                    var engine = new EngineConsultaLote(_processadorIxvinia2003);

                    if (arquivo.Name.Contains("_CON"))
                    {
                        tipoArquivo = 1;
                    }
                    if (arquivo.Name.Contains("_CERT"))
                    {
                        tipoArquivo = 2;
                    }
                    if (arquivo.Name.Contains("_RPS"))
                    {
                        tipoArquivo = 3;
                    }
                    if (arquivo.Name.Contains("_MAI"))
                    {
                        tipoArquivo = 4;
                    }
                    switch (tipoArquivo)
                    {
                        case 0:

                            EnviarRps(arquivo);
                            break;

                        case 1:

                            engine.ConsultaLoteIXVINIA50(arquivo);
                            break;

                        case 2:

                            engine.GeraDadosCertificado(arquivo);
                            break;

                        case 3:

                            engine.ConsultaRpsIXVINIA50(arquivo);
                            break;

                        case 4:

                            engine.EnviarEmailIXVINIA50(arquivo);
                            break;
                    }
                    
                    // The file is deleted after its handler returns, whether or not the handler
                    // succeeded. If a handler throws, the outer catch ends this pass, that file
                    // stays, and the remaining files wait for the next tick.
                    DeletarArquivo(arquivo.FullName);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Released in finally so an exception cannot leave later ticks locked out.
                _tickEmAndamento = 0;
            }
        }

        /// <summary>
        /// Sends an RPS lot read from a dropped file. Called only from TimerTick, so it runs off
        /// the UI thread and reports through files and the log, not dialogs.
        /// </summary>
        private void EnviarRps(FileInfo arquivo)
        {
            try
            {
                // Ignoring DTDs and setting no resolver keeps the reader from processing a DTD or
                // fetching external resources named in the file.
                var configuracaoLeitura = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                string xml;
                using (var leitor = XmlReader.Create(arquivo.FullName, configuracaoLeitura))
                {
                    // Whitespace is preserved on load and formatting disabled on output, so the
                    // validated and saved text keeps the file's own layout.
                    xml = XDocument.Load(leitor, LoadOptions.PreserveWhitespace).ToString(SaveOptions.DisableFormatting);
                }

                var msgErro = _processadorIxvinia2003.ValidarLoteXml(xml);

                if (string.IsNullOrEmpty(msgErro))
                {
                    // The note number comes from the file name; when it is not an integer TryParse
                    // leaves 0, which both branches then use.
                    var numeroNota = UtilGeradorArquivo.ObterNumeroNotaNomeArquivo(arquivo.Name);
                    var numeroNotaInt = 0;
                    int.TryParse(numeroNota, out numeroNotaInt);

                    // Older files of the same note are deleted before the new lot is saved, so the
                    // save does not sit beside leftovers. A failed delete throws
                    // ApplicationException, and the catch below logs it, so the lot is not saved.
                    DeletarArquivosNota(numeroNotaInt);

                    _processadorIxvinia2003.SalvarLoteXmlParaEnvio(xml);

                    EnviarNotasAutomatico();
                }
                else
                {
                    var numeroNota = UtilGeradorArquivo.ObterNumeroNotaNomeArquivo(arquivo.Name);
                    var numeroNotaInt = 0;
                    int.TryParse(numeroNota, out numeroNotaInt);

                    // A validation error goes to DirRetorno under the note number instead of
                    // sending.
                    UtilGeradorArquivo.SalvarArquivo(_processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirRetorno, numeroNotaInt.ToString(), msgErro);
                }
            }
            catch (Exception ex)
            {
                var msg = string.Format("{0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);

                try
                {
                    // A failing logger is ignored so a timer tick never throws out of this method.
                    GravadorLog.GravarLog(msg);
                }
                catch (Exception)
                {
                    //ignored
                }
            }
        }

        /// <summary>
        /// Without a certificate nothing is started and the saved lot waits for a later start. Each
        /// call replaces _engineMonitor with a new engine.
        /// </summary>
        private void EnviarNotasAutomatico()
        {
            if (_processadorIxvinia2003.ConfigAplicacao.Certificado != null)
            {
                _engineMonitor = new EngineEnvioLote(_processadorIxvinia2003);
                _engineMonitor.IniciaMonitoramento();
            }
        }

        /// <summary>
        /// Builds one lot from NotasDtoParaGeracao, clears that note's old files, and validates the
        /// lot. A valid lot is saved for sending; otherwise an error file holding the lot XML goes
        /// to the return directory. Returns empty only when the lot was saved for sending;
        /// otherwise the reason (no certificate, the validation errors or the failure).
        /// </summary>
        private string EnviarNotas()
        {
            var msgNotas = string.Empty;

            try
            {
                if (_processadorIxvinia2003.ConfigAplicacao.Certificado != null)
                {
                    _engineMonitor = new EngineEnvioLote(_processadorIxvinia2003);

                    var loteRps = _processadorIxvinia2003.ObtemLoteRPS();

                    // Deletion runs before validation, so a lot that then fails validation has
                    // already lost the note's older files. A failed delete throws and ends up in
                    // this method's catch.
                    DeletarArquivosNota(loteRps.ObterNumeroNota());

                    var msgErro = _processadorIxvinia2003.ValidarLote(loteRps);

                    if (string.IsNullOrEmpty(msgErro))
                    {
                        _processadorIxvinia2003.SalvarLoteParaEnvio(loteRps);
                        // In single-note mode the queue is also cleared here; btnEnviar_Click
                        // clears it again after the call.
                        if (!_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas)
                        {
                            _processadorIxvinia2003.NotasDtoParaGeracao.Clear();
                        }
                    }
                    else
                    {
                        msgNotas = msgErro;
                        // Names the error file: a multi-note lot with more than one note uses the
                        // lot number; any other lot uses its note number. E.g. 3 notes with multi
                        // mode on gives NumeroLote.
                        var numeroNota = _processadorIxvinia2003.ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas
                            ? loteRps.NotasServico.Count > 1
                                ? loteRps.NumeroLote
                                : loteRps.ObterNumeroNota()
                            : loteRps.ObterNumeroNota();

                        var arquivo = FabricaArquivoDto.NovoArquivoDto(numeroNota.ToString(), msgErro);
                        arquivo.XmlRetorno = loteRps.XML;

                        UtilGeradorArquivo.SalvarArquivo(
                            _processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirRetorno, arquivo);
                    }
                }
                else
                {
                    msgNotas = "Nenhum Certificado Digital configurado.";
                }
            }
            catch (Exception ex)
            {
                // Falls back to "00000" when the queue is empty, so the error file still gets a
                // name.
                var numeroNota = _processadorIxvinia2003.NotasDtoParaGeracao.Count > 0
                    ? _processadorIxvinia2003.NotasDtoParaGeracao[0].NumeroNota.ToString()
                    : "00000";

                // The report joins message, stack trace, source and the processor's current XML,
                // each on its own line.
                var mensagem = string.Format("Mensagem:{0}{1}StackTrace:{2}{3}Source:{4}{5}{6}", ex.Message,
                    Environment.NewLine, ex.StackTrace, Environment.NewLine, ex.Source, Environment.NewLine,
                    _processadorIxvinia2003.Xml);

                var arquivo = FabricaArquivoDto.NovoArquivoDto(numeroNota, mensagem);
                msgNotas = ex.Message;
                try
                {
                    UtilGeradorArquivo.SalvarArquivo(
                        _processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirRetorno, arquivo);
                }
                catch (Exception)
                {
                    // Only when the error file cannot be written is the full report shown in a
                    // dialog; the short message is still returned either way.
                    MessageBox.Show(mensagem, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return msgNotas;
        }

        /// <summary>
        /// Disposes the timer but leaves the static field set, so calling this again disposes the
        /// same timer again.
        /// </summary>
        public void PararMonitaracao()
        {
            if (TimerEnvioAutomatico != null)
            {
                TimerEnvioAutomatico.Dispose();
            }
        }

        /// <summary>
        /// Does nothing for a missing file, and delete failures are swallowed so TimerTick carries
        /// on with the next file.
        /// </summary>
        private static void DeletarArquivo(string nomeArquivo)
        {
            if (!File.Exists(nomeArquivo))
                return;

            try
            {
                File.Delete(nomeArquivo);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Depends on _engineMonitor already existing from a send or query; before that it is null.
        /// </summary>
        private bool VerificarSeNotaFoiEnviada(int numeroNota)
        {
            return _engineMonitor.NotaEnviada(numeroNota);
        }

        /// <summary>
        /// Deletes every file named "{nota}_*" anywhere under DirRoot, e.g. nota 123 matches
        /// "123_RPS.xml" in any subfolder but not "1234_x.xml". Any path containing "RET",
        /// including in a folder name, is kept.
        /// </summary>
        private void DeletarArquivosNota(int nota)
        {
            try
            {
                var arquivos =
                    Directory.GetFiles(_processadorIxvinia2003.ConfigAplicacao.DiretoriosAplicacao.DirRoot, string.Format("{0}_*", nota), SearchOption.AllDirectories);

                foreach (var arquivo in arquivos)
                {
                    // A file can disappear between the search and the delete, so existence is
                    // checked again.
                    if (!File.Exists(arquivo))
                        continue;

                    try
                    {
                        if (!arquivo.Contains("RET"))
                        {
                            File.Delete(arquivo);
                        }
                    }
                    catch (Exception ex)
                    {
                        var msg = string.Format("Erro ao deletar arquivos da nota: {0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                        try
                        {
                            GravadorLog.GravarLog(msg);
                        }
                        catch (Exception)
                        {
                            //ignored
                        }

                        // The outer catch of this method passes this on to the caller, so the note
                        // is not sent beside the files that could not be deleted.
                        throw new ApplicationException(
                            string.Format(
                                "Erro ao deletar arquivos temporários de envio. Tente enviar a nota novamente ou exclua os arquivos.{0}",
                                ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the delete failure raised above reaches the caller; search errors such as a
                // missing DirRoot are logged and the send goes on.
                if (ex is ApplicationException)
                    throw;

                var msg = string.Format("Ocorreram problemas ao deletar arquivos da nota. Erro ao buscar os arquivos: {0}{1}StackTrace:{2}", ex.Message,
                        Environment.NewLine, ex.StackTrace);

                try
                {
                    GravadorLog.GravarLog(msg);
                }
                catch (Exception)
                {
                    //ignored
                }
            }
        }

        private void btnBuscarNota_Click(object sender, EventArgs e)
        {
            if (!gvNotasPendentes.GetSelectedRows().Any())
            {
                MessageBox.Show(this, "Selecione uma nota!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            VerificarNotaSefaz();
        }

        /// <summary>
        /// Queries the focused row, not every selected row, so with several rows selected only the
        /// focused note is checked; a row that is not a NotaPesquisaDto passes null to the engine.
        /// </summary>
        private void VerificarNotaSefaz()
        {
            try
            {
                using (var popupCarregando = new PopupCarregando())
                {
                    popupCarregando.ShowPopup();

                    var listaNotasSelecionadas = gvNotasPendentes.GetRow(gvNotasPendentes.FocusedRowHandle) as NotaPesquisaDto;

                    _engineMonitor = new EngineEnvioLote(_processadorIxvinia2003);
                    var arquivo = _engineMonitor.ConsultarNotaRps(listaNotasSelecionadas);

                    popupCarregando.ClosePopup();
                    BringToFrontPrincipal();

                    // Only an authorized note offers treatment: the result is saved through the
                    // engine, the thread pauses 500 ms, and the treatment screen opens.
                    if (arquivo.Status != StatusNota.Autorizada)
                    {
                        MessageBox.Show(this, arquivo.Mensagem, "Informação",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        var msgTratamento = string.Format("Nota está autorizada!!!{0}Deseja realizar o tratamento?",
                            Environment.NewLine);

                        if (MessageBox.Show(this, msgTratamento, "Confirmação",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            _engineMonitor.SalvarArquivoTratamento(arquivo);
                            Thread.Sleep(500);
                            ChamarTratamento();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                        ex.Message, "Erro",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Both this control and its host form are brought forward, so dialogs that follow appear
        /// over the main window.
        /// </summary>
        private void BringToFrontPrincipal()
        {
            var formMae = FindForm();
            if (formMae != null)
            {
                BringToFront();
                formMae.BringToFront();
            }
        }

        /// <summary>
        /// Same flow as VerificarNotaSefaz, but it checks for a selection here and queries by note
        /// number through ConsultaNotaPorNumero instead of by RPS.
        /// </summary>
        private void btnVerificarNotaSite_Click(object sender, EventArgs e)
        {
            try
            {
                if (!gvNotasPendentes.GetSelectedRows().Any())
                {
                    MessageBox.Show("Selecione uma nota!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                using (var popupCarregando = new PopupCarregando())
                {
                    popupCarregando.ShowPopup();

                    var notaSelecionada = gvNotasPendentes.GetRow(gvNotasPendentes.FocusedRowHandle) as NotaPesquisaDto;

                    _engineMonitor = new EngineEnvioLote(_processadorIxvinia2003);
                    var arquivo = _engineMonitor.ConsultaNotaPorNumero(notaSelecionada);

                    popupCarregando.ClosePopup();
                    BringToFrontPrincipal();

                    if (arquivo.Status != StatusNota.Autorizada)
                    {
                        MessageBox.Show(this, arquivo.Mensagem, "Informação",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        var msgTratamento = string.Format("Nota está autorizada!!!{0}Deseja realizar o tratamento?",
                            Environment.NewLine);

                        if (MessageBox.Show(this, msgTratamento, "Confirmação",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            _engineMonitor.SalvarArquivoTratamento(arquivo);
                            Thread.Sleep(500);
                            ChamarTratamento();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erro",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void nupSequenciaRps_ValueChanged(object sender, EventArgs e)
        {
            AlterarSequenciaRps(nupSequenciaRps.Value);
        }

        /// <summary>
        /// Writes the sequence only in sequence mode; a value beyond int range makes
        /// Convert.ToInt32 throw, and the error is shown instead of saved.
        /// </summary>
        private void AlterarSequenciaRps(decimal numeroSequencia)
        {
            if (_processadorIxvinia2003 != null)
            {
                try
                {
                    if (_processadorIxvinia2003.ConfigAplicacao.ConfigSistema.ModoGeracaoRps ==
                    TipoGeracaoRps.SequenciaRps)
                    {
                        var sequencia = Convert.ToInt32(numeroSequencia);
                        _processadorIxvinia2003.AtualizarSequenciaRps(sequencia);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        string.Format("Ocorreram problemas ao atualizar a sequência de número do RPS{0}{1}",
                            Environment.NewLine, ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public void HabilitarNumRps()
        {
            nupSequenciaRps.Enabled = !nupSequenciaRps.Enabled;
        }

        /// <summary>
        /// Besides the designer components, aborts a wait thread still running; any exception from
        /// Abort is ignored. The static timer is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (ThreadEsperaEnvio != null)
            {
                try
                {
                    ThreadEsperaEnvio.Abort();
                }
                catch
                {
                    // ignored
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnEnviar = new DevExpress.XtraEditors.SimpleButton();
            this.btnPesquisar = new DevExpress.XtraEditors.SimpleButton();
            this.gcNotasPendentes = new DevExpress.XtraGrid.GridControl();
            this.gvNotasPendentes = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEmpresa = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTipoControle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNumeroNota = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNumeroRps = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSerie = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCodControle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTomador = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDataMovimento = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValorTotal = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.lblCertificado = new System.Windows.Forms.Label();
            this.txtNotaFinal = new DevExpress.XtraEditors.TextEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.txtNotaInicial = new DevExpress.XtraEditors.TextEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.txtDataFinal = new DevExpress.XtraEditors.DateEdit();
            this.txtDataInicial = new DevExpress.XtraEditors.DateEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.nupSequenciaRps = new System.Windows.Forms.NumericUpDown();
            this.btnVerificarNotaSite = new DevExpress.XtraEditors.SimpleButton();
            this.btnBuscarNota = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.cachedcrPrincipal1 = new ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal();
            this.cachedcrPrincipal2 = new ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal();
            ((System.ComponentModel.ISupportInitialize)(this.gcNotasPendentes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotasPendentes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupSequenciaRps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnEnviar
            // 
            this.btnEnviar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEnviar.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note_pinned;
            this.btnEnviar.Location = new System.Drawing.Point(479, 2);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(133, 35);
            this.btnEnviar.TabIndex = 8;
            this.btnEnviar.Text = "Gerar e Transmitir";
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // 
            // btnPesquisar
            // 
            this.btnPesquisar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPesquisar.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note_find;
            this.btnPesquisar.Location = new System.Drawing.Point(489, 5);
            this.btnPesquisar.Name = "btnPesquisar";
            this.btnPesquisar.Size = new System.Drawing.Size(123, 35);
            this.btnPesquisar.TabIndex = 5;
            this.btnPesquisar.Text = "&Pesquisar Notas";
            this.btnPesquisar.Click += new System.EventHandler(this.btnPesquisar_Click);
            // 
            // gcNotasPendentes
            // 
            this.gcNotasPendentes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcNotasPendentes.Location = new System.Drawing.Point(2, 2);
            this.gcNotasPendentes.MainView = this.gvNotasPendentes;
            this.gcNotasPendentes.Name = "gcNotasPendentes";
            this.gcNotasPendentes.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.gcNotasPendentes.Size = new System.Drawing.Size(616, 278);
            this.gcNotasPendentes.TabIndex = 6;
            this.gcNotasPendentes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNotasPendentes});
            // 
            // gvNotasPendentes
            // 
            this.gvNotasPendentes.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEmpresa,
            this.colTipoControle,
            this.colNumeroNota,
            this.colNumeroRps,
            this.colSerie,
            this.colCodControle,
            this.colTomador,
            this.colDataMovimento,
            this.colValorTotal});
            this.gvNotasPendentes.GridControl = this.gcNotasPendentes;
            this.gvNotasPendentes.Name = "gvNotasPendentes";
            this.gvNotasPendentes.OptionsBehavior.Editable = false;
            this.gvNotasPendentes.OptionsSelection.UseIndicatorForSelection = false;
            this.gvNotasPendentes.OptionsView.ShowGroupPanel = false;
            this.gvNotasPendentes.OptionsView.ShowIndicator = false;
            // 
            // colEmpresa
            // 
            this.colEmpresa.FieldName = "Empresa";
            this.colEmpresa.MinWidth = 55;
            this.colEmpresa.Name = "colEmpresa";
            this.colEmpresa.OptionsColumn.AllowEdit = false;
            this.colEmpresa.Width = 55;
            // 
            // colTipoControle
            // 
            this.colTipoControle.FieldName = "TipoControle";
            this.colTipoControle.MinWidth = 94;
            this.colTipoControle.Name = "colTipoControle";
            this.colTipoControle.OptionsColumn.AllowEdit = false;
            this.colTipoControle.Width = 94;
            // 
            // colNumeroNota
            // 
            this.colNumeroNota.Caption = "Numero";
            this.colNumeroNota.FieldName = "NumeroNota";
            this.colNumeroNota.MinWidth = 53;
            this.colNumeroNota.Name = "colNumeroNota";
            this.colNumeroNota.OptionsColumn.AllowEdit = false;
            this.colNumeroNota.Visible = true;
            this.colNumeroNota.VisibleIndex = 0;
            this.colNumeroNota.Width = 58;
            // 
            // colNumeroRps
            // 
            this.colNumeroRps.Caption = "Num. RPS";
            this.colNumeroRps.FieldName = "NumeroRpsGerado";
            this.colNumeroRps.Name = "colNumeroRps";
            this.colNumeroRps.Visible = true;
            this.colNumeroRps.VisibleIndex = 1;
            // 
            // colSerie
            // 
            this.colSerie.FieldName = "Serie";
            this.colSerie.MinWidth = 45;
            this.colSerie.Name = "colSerie";
            this.colSerie.OptionsColumn.AllowEdit = false;
            this.colSerie.Visible = true;
            this.colSerie.VisibleIndex = 3;
            this.colSerie.Width = 51;
            // 
            // colCodControle
            // 
            this.colCodControle.FieldName = "CodControle";
            this.colCodControle.MinWidth = 75;
            this.colCodControle.Name = "colCodControle";
            this.colCodControle.OptionsColumn.AllowEdit = false;
            this.colCodControle.Visible = true;
            this.colCodControle.VisibleIndex = 2;
            this.colCodControle.Width = 86;
            // 
            // colTomador
            // 
            this.colTomador.Caption = "Entidade";
            this.colTomador.FieldName = "Tomador";
            this.colTomador.Name = "colTomador";
            this.colTomador.Visible = true;
            this.colTomador.VisibleIndex = 4;
            this.colTomador.Width = 203;
            // 
            // colDataMovimento
            // 
            this.colDataMovimento.FieldName = "DataMovimento";
            this.colDataMovimento.MinWidth = 96;
            this.colDataMovimento.Name = "colDataMovimento";
            this.colDataMovimento.OptionsColumn.AllowEdit = false;
            this.colDataMovimento.Visible = true;
            this.colDataMovimento.VisibleIndex = 5;
            this.colDataMovimento.Width = 103;
            // 
            // colValorTotal
            // 
            this.colValorTotal.DisplayFormat.FormatString = "{0:c2}";
            this.colValorTotal.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colValorTotal.FieldName = "ValorTotal";
            this.colValorTotal.MinWidth = 99;
            this.colValorTotal.Name = "colValorTotal";
            this.colValorTotal.OptionsColumn.AllowEdit = false;
            this.colValorTotal.Visible = true;
            this.colValorTotal.VisibleIndex = 6;
            this.colValorTotal.Width = 111;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.lblCertificado);
            this.panelControl1.Controls.Add(this.txtNotaFinal);
            this.panelControl1.Controls.Add(this.labelControl5);
            this.panelControl1.Controls.Add(this.txtNotaInicial);
            this.panelControl1.Controls.Add(this.labelControl4);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.txtDataFinal);
            this.panelControl1.Controls.Add(this.txtDataInicial);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.btnPesquisar);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(620, 68);
            this.panelControl1.TabIndex = 9;
            // 
            // lblCertificado
            // 
            this.lblCertificado.AutoSize = true;
            this.lblCertificado.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCertificado.ForeColor = System.Drawing.Color.Red;
            this.lblCertificado.Location = new System.Drawing.Point(6, 45);
            this.lblCertificado.Name = "lblCertificado";
            this.lblCertificado.Size = new System.Drawing.Size(155, 16);
            this.lblCertificado.TabIndex = 16;
            this.lblCertificado.Text = "Dados do Certificado";
            // 
            // txtNotaFinal
            // 
            this.txtNotaFinal.EnterMoveNextControl = true;
            this.txtNotaFinal.Location = new System.Drawing.Point(358, 20);
            this.txtNotaFinal.Name = "txtNotaFinal";
            this.txtNotaFinal.Properties.Mask.EditMask = "n0";
            this.txtNotaFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaFinal.Size = new System.Drawing.Size(95, 20);
            this.txtNotaFinal.TabIndex = 4;
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(360, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(52, 13);
            this.labelControl5.TabIndex = 15;
            this.labelControl5.Text = "Nota Final:";
            // 
            // txtNotaInicial
            // 
            this.txtNotaInicial.EnterMoveNextControl = true;
            this.txtNotaInicial.Location = new System.Drawing.Point(257, 20);
            this.txtNotaInicial.Name = "txtNotaInicial";
            this.txtNotaInicial.Properties.Mask.EditMask = "n0";
            this.txtNotaInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaInicial.Size = new System.Drawing.Size(95, 20);
            this.txtNotaInicial.TabIndex = 3;
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(259, 3);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(57, 13);
            this.labelControl4.TabIndex = 13;
            this.labelControl4.Text = "Nota Inicial:";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(5, 23);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(33, 13);
            this.labelControl3.TabIndex = 12;
            this.labelControl3.Text = "Filtros:";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(151, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(52, 13);
            this.labelControl2.TabIndex = 11;
            this.labelControl2.Text = "Data Final:";
            // 
            // txtDataFinal
            // 
            this.txtDataFinal.EditValue = null;
            this.txtDataFinal.EnterMoveNextControl = true;
            this.txtDataFinal.Location = new System.Drawing.Point(150, 20);
            this.txtDataFinal.Name = "txtDataFinal";
            this.txtDataFinal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataFinal.Properties.Mask.AutoComplete = DevExpress.XtraEditors.Mask.AutoCompleteType.None;
            this.txtDataFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataFinal.Properties.MaxValue = new System.DateTime(7000, 12, 12, 0, 0, 0, 0);
            this.txtDataFinal.Properties.MinValue = new System.DateTime(1899, 1, 1, 0, 0, 0, 0);
            this.txtDataFinal.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataFinal.Size = new System.Drawing.Size(100, 20);
            this.txtDataFinal.TabIndex = 2;
            // 
            // txtDataInicial
            // 
            this.txtDataInicial.EditValue = null;
            this.txtDataInicial.EnterMoveNextControl = true;
            this.txtDataInicial.Location = new System.Drawing.Point(44, 20);
            this.txtDataInicial.Name = "txtDataInicial";
            this.txtDataInicial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataInicial.Properties.Mask.AutoComplete = DevExpress.XtraEditors.Mask.AutoCompleteType.None;
            this.txtDataInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataInicial.Properties.MaxValue = new System.DateTime(7000, 12, 12, 0, 0, 0, 0);
            this.txtDataInicial.Properties.MinValue = new System.DateTime(1899, 1, 1, 0, 0, 0, 0);
            this.txtDataInicial.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataInicial.Size = new System.Drawing.Size(100, 20);
            this.txtDataInicial.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(45, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(57, 13);
            this.labelControl1.TabIndex = 8;
            this.labelControl1.Text = "Data Inicial:";
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.labelControl6);
            this.panelControl2.Controls.Add(this.nupSequenciaRps);
            this.panelControl2.Controls.Add(this.btnVerificarNotaSite);
            this.panelControl2.Controls.Add(this.btnBuscarNota);
            this.panelControl2.Controls.Add(this.btnEnviar);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(0, 350);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(620, 42);
            this.panelControl2.TabIndex = 10;
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(7, 2);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(78, 13);
            this.labelControl6.TabIndex = 10;
            this.labelControl6.Text = "Número de RPS:";
            // 
            // nupSequenciaRps
            // 
            this.nupSequenciaRps.Enabled = false;
            this.nupSequenciaRps.Location = new System.Drawing.Point(5, 17);
            this.nupSequenciaRps.Maximum = new decimal(new int[] {
            -1981284353,
            -1966660860,
            0,
            0});
            this.nupSequenciaRps.Name = "nupSequenciaRps";
            this.nupSequenciaRps.Size = new System.Drawing.Size(136, 20);
            this.nupSequenciaRps.TabIndex = 9;
            this.nupSequenciaRps.TabStop = false;
            this.nupSequenciaRps.ValueChanged += new System.EventHandler(this.nupSequenciaRps_ValueChanged);
            // 
            // btnVerificarNotaSite
            // 
            this.btnVerificarNotaSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVerificarNotaSite.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note;
            this.btnVerificarNotaSite.Location = new System.Drawing.Point(147, 2);
            this.btnVerificarNotaSite.Name = "btnVerificarNotaSite";
            this.btnVerificarNotaSite.Size = new System.Drawing.Size(159, 35);
            this.btnVerificarNotaSite.TabIndex = 6;
            this.btnVerificarNotaSite.Text = "Consultar Pelo Nr. Nota";
            this.btnVerificarNotaSite.Click += new System.EventHandler(this.btnVerificarNotaSite_Click);
            // 
            // btnBuscarNota
            // 
            this.btnBuscarNota.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBuscarNota.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note;
            this.btnBuscarNota.Location = new System.Drawing.Point(312, 2);
            this.btnBuscarNota.Name = "btnBuscarNota";
            this.btnBuscarNota.Size = new System.Drawing.Size(161, 35);
            this.btnBuscarNota.TabIndex = 7;
            this.btnBuscarNota.Text = "Consultar Pelo Nr. RPS";
            this.btnBuscarNota.Click += new System.EventHandler(this.btnBuscarNota_Click);
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.gcNotasPendentes);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl3.Location = new System.Drawing.Point(0, 68);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(620, 282);
            this.panelControl3.TabIndex = 11;
            // 
            // ucEnvio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelControl3);
            this.Controls.Add(this.panelControl2);
            this.Controls.Add(this.panelControl1);
            this.Name = "ucEnvio";
            this.Size = new System.Drawing.Size(620, 392);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ucEnvio_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.gcNotasPendentes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotasPendentes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            this.panelControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupSequenciaRps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Designer container disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton btnEnviar;
        private DevExpress.XtraEditors.SimpleButton btnPesquisar;
        private DevExpress.XtraGrid.GridControl gcNotasPendentes;
        /// <summary>
        /// Its MultiSelect setting is not made here; CarregarInformacoesPadrao takes it from
        /// configuration at load.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gvNotasPendentes;
        private DevExpress.XtraGrid.Columns.GridColumn colEmpresa;
        private DevExpress.XtraGrid.Columns.GridColumn colTipoControle;
        private DevExpress.XtraGrid.Columns.GridColumn colCodControle;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroNota;
        private DevExpress.XtraGrid.Columns.GridColumn colSerie;
        private DevExpress.XtraGrid.Columns.GridColumn colValorTotal;
        private DevExpress.XtraGrid.Columns.GridColumn colDataMovimento;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit txtDataFinal;
        private DevExpress.XtraEditors.DateEdit txtDataInicial;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.TextEdit txtNotaFinal;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.TextEdit txtNotaInicial;
        private DevExpress.XtraGrid.Columns.GridColumn colTomador;
        private DevExpress.XtraEditors.SimpleButton btnBuscarNota;
        private DevExpress.XtraEditors.SimpleButton btnVerificarNotaSite;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroRps;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        /// <summary>
        /// Starts disabled; enabled only by Ctrl+F7 or HabilitarNumRps. Every value change is
        /// written back as the RPS sequence.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nupSequenciaRps;
        private System.Windows.Forms.Label lblCertificado;
        private ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal cachedcrPrincipal1;
        private ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal cachedcrPrincipal2;
        #endregion

    }
}
