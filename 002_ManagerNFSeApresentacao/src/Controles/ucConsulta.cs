/*
 * Lists the notes found as XML files in the configured return directory in a DevExpress grid, and
 * lets the user query the selected note's batch or status through EngineConsultaLote. The
 * processor-based constructor stores the shared configuration, builds the engine and loads the
 * grid at once. Each file is parsed by ObterNotaDto into an EstruturaArquivoDto. The focused row
 * drives whether the receive button is enabled. Every action that calls the engine first runs
 * GetCertificado, which writes the certificate into the shared configuration. Double-clicking a
 * note lists every XML file under the root directory that carries its number, and double-clicking
 * a file opens it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;

namespace ManagerNFSe.Apresentacao.Controles
{
    public class ucConsulta : UserControl
    {
        #region Campos

        /// <summary>
        /// Configuration object taken from the processor; GetCertificado overwrites its Certificado
        /// before each engine call.
        /// </summary>
        private ConfigAplicacaoDto _configuracao;
        /// <summary>
        /// One engine per control, built from the same processor that supplied the configuration.
        /// </summary>
        private EngineConsultaLote _engineMonitor;

        #endregion Campos

        #region Construtores

        /// <summary>
        /// Builds only the layout and leaves both fields null, so any method that reads the
        /// configuration or the engine needs the other constructor.
        /// </summary>
        public ucConsulta()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The fields must be set before PesquisarNotas runs, because it reads the return directory
        /// from the configuration.
        /// </summary>
        public ucConsulta(IProcessadorRps processadorRps)
        {
            this._configuracao = processadorRps.ConfigAplicacao;
            this._engineMonitor = new EngineConsultaLote(processadorRps);
            this.InitializeComponent();
            this.PesquisarNotas();
        }

        #endregion Construtores

        #region Métodos

        /// <summary>
        /// Scans the return directory for names containing an underscore (for example
        /// "123_RETORNO.xml" matches and "123.xml" does not), parses each file, drops null results
        /// and rebinds the grid. Any exception shows a message and leaves the grid's previous list
        /// in place, including a single unreadable file, because the catch sits outside the loop.
        /// </summary>
        private void PesquisarNotas()
        {
            try
            {
                var files = new DirectoryInfo(this._configuracao.DiretoriosAplicacao.DirRetorno).GetFiles("*_*.xml");

                var notasDto = new List<EstruturaArquivoDto>();

                foreach (var fileInfo in files)
                {
                    var nota = ObterNotaDto(fileInfo.FullName);
                    if (nota != null)
                    {
                        notasDto.Add(nota);
                    }
                }

                // Rebinding to a new list replaces all rows, including any removed earlier with
                // DeleteRow.
                this.gridNotas.DataSource = notasDto;
                this.gridNotas.RefreshDataSource();
                this.gvNotas.RefreshData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ocorreram problemas ao pesquisar notas: {0}{1}StackTrace:{2}", ex.Message, System.Environment.NewLine, ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Looks in the validation-error directory for the exact name "{number}_ERRO.xml" (note
        /// "45" gives "45_ERRO.xml") and returns the first file that parses to a non-null DTO. It
        /// returns null when nothing matches or after reporting an exception.
        /// </summary>
        private EstruturaArquivoDto ObterNotaComErro(string numeroNota)
        {
            try
            {
                var files = new DirectoryInfo(this._configuracao.DiretoriosAplicacao.DirValidacaoErro).GetFiles(string.Format("{0}_ERRO.xml", numeroNota));

                foreach (var fileInfo in files)
                {
                    var nota = ObterNotaDto(fileInfo.FullName);
                    if (nota != null)
                    {
                        return nota;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ocorreram problemas ao obter os dados do erro da nota: {0}{1}StackTrace:{2}", ex.Message, System.Environment.NewLine, ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Parses the file and re-serializes it without indentation before handing the string to
        /// LerDadosArquivo; load or parse errors propagate to the caller.
        /// </summary>
        private static EstruturaArquivoDto ObterNotaDto(string pathArquivo)
        {
            var xml = XDocument.Load(pathArquivo);
            return UtilGeradorArquivo.LerDadosArquivo(xml.ToString(SaveOptions.DisableFormatting));
        }

        private void btnPesquisarLotes_Click(object sender, EventArgs e)
        {
            this.PesquisarNotas();
        }

        /// <summary>
        /// Works on the focused row, not the whole selection. When no certificate is found it does
        /// nothing and shows no message.
        /// </summary>
        private void btnConsultarLote_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.gvNotas.SelectedRowsCount > 0)
                {
                    if (this.GetCertificado())
                    {
                        var dto = (EstruturaArquivoDto)this.gvNotas.GetRow(this.gvNotas.FocusedRowHandle);

                        if (dto == null)
                        {
                            throw new ApplicationException(string.Format("Não foi possível carregar os dados da nota através do arquivo XML.", ""));
                        }

                        //Consultar o lote
                        if (!dto.Erro)
                        {
                            // Stays false when the engine call throws, but that path returns
                            // before the flag is read.
                            var retornoConsultaLote = false;
                            using (PopupCarregando carregando = new PopupCarregando())
                            {
                                try
                                {
                                    carregando.ShowPopup();
                                    // The boolean result picks the branch below: true goes on to
                                    // treatment, false opens the returns dialog.
                                    retornoConsultaLote = this._engineMonitor.ConsultarLote(dto.Numero, dto.NumeroProtocolo);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(string.Format("Erro ao consultar status do lote. {0} {1}", ex.Message, ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    // Returning here still runs the finally block and disposes the
                                    // popup through the using.
                                    return;
                                }
                                finally
                                {
                                    carregando.ClosePopup();
                                }
                            }

                            // Runs after the popup closes, so the host form is brought back in
                            // front of the other windows.
                            this.BringToFrontPrincipal();

                            if (retornoConsultaLote)
                            {
                                MessageBox.Show(string.Format("Notas processadas com sucesso.{0}Faça o tratamento das notas.", System.Environment.NewLine), "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                // Removes the row from the bound list, so it disappears until the
                                // next PesquisarNotas reloads the directory.
                                this.gvNotas.DeleteRow(this.gvNotas.FocusedRowHandle);

                                //Adiciona o controle de tratamento
                                System.Threading.Thread.Sleep(500);
                                // Adds the treatment control only when the host is a FormMenu.
                                this.ChamarTratamento();
                            }
                            else
                            {
                                // An RsNet company files the refusal in the return directory, where
                                // FormRetornos finds it under the queried note's number.
                                var nota = this.ObterNotaComErro(dto.Numero);
                                // Uses the number from the error file's DTO when one was found,
                                // otherwise the number of the selected row.
                                using (var formRetornos = new FormRetornos((nota ?? dto).Numero, this._configuracao))
                                {
                                    formRetornos.ShowDialog(this.ParentForm);
                                }
                            }
                        }
                        else
                        {
                            // Rows whose DTO has Erro set never reach the engine.
                            MessageBox.Show("Nota com erro!!! Verifique-os.", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Selecione uma nota para receber os dados", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // The outer handler shows only the exception message, without the stack trace.
                MessageBox.Show(ex.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Finds the form hosting this control; does nothing when the control is not on a form.
        /// </summary>
        private void BringToFrontPrincipal()
        {
            var formFind = this.FindForm();
            if (formFind != null)
            {
                formFind.BringToFront();
                formFind.BringToFront();
            }
        }

        /// <summary>
        /// Looks up the certificate by the configured name and stores the result, even null, in the
        /// shared configuration. It returns true only when a certificate was found.
        /// </summary>
        private bool GetCertificado()
        {
            var certificadoDigital = new CertificadoDigital();
            this._configuracao.Certificado = certificadoDigital.BuscarCertificado(this._configuracao.NomeCertificado);
            return this._configuracao.Certificado != null;
        }

        /// <summary>
        /// Only a double-click that lands on a row cell lists files; clicks on headers or empty
        /// space are ignored.
        /// </summary>
        private void gvLotes_DoubleClick(object sender, EventArgs e)
        {
            GridHitInfo info = this.gvNotas.CalcHitInfo(((DevExpress.Utils.DXMouseEventArgs)e).Location);
            if (info.InRowCell)
            {
                if (this.gvNotas.SelectedRowsCount > 0)
                {
                    var dto = (EstruturaArquivoDto)this.gvNotas.GetRow(this.gvNotas.FocusedRowHandle);
                    this.ListarArquivos(dto.Numero);
                }
            }
        }

        /// <summary>
        /// Searches the root directory and all its subdirectories for "{number}_*.xml". The title
        /// is the text between the first underscore and the first dot: "123_LOTE.xml" gives
        /// "123_LOTE", the underscore sits at index 3, the substring starts at 4, giving "LOTE".
        /// Any error shows a message and leaves the previous list bound.
        /// </summary>
        private void ListarArquivos(string numeroNota)
        {
            try
            {
                var dtArquivos = CriaDtListaArquivos();

                var files = new DirectoryInfo(this._configuracao.DiretoriosAplicacao.DirRoot).GetFiles(string.Format("{0}_*.xml", numeroNota), SearchOption.AllDirectories);

                foreach (var fileInfo in files)
                {
                    var newRow = dtArquivos.NewRow();
                    var nomeArquivoTitulo = fileInfo.Name.Substring(0, fileInfo.Name.IndexOf("."));
                    var indexOfHifen = nomeArquivoTitulo.IndexOf("_") + 1;
                    var titulo = nomeArquivoTitulo.Substring(indexOfHifen);
                    newRow["Titulo"] = titulo;
                    newRow["Diretorio"] = fileInfo.DirectoryName;
                    newRow["Arquivo"] = fileInfo.Name;
                    newRow["Data"] = fileInfo.CreationTime;
                    dtArquivos.Rows.Add(newRow);
                }

                this.gridArquivos.DataSource = dtArquivos;
                this.gridArquivos.RefreshDataSource();
                this.gvArquivos.RefreshData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ocorreram problemas ao listar os arquivos da nota: {0}{1}StackTrace:{2}", ex.Message, System.Environment.NewLine, ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The column names must match the FieldName values of the file grid's columns and the keys
        /// used by ListarArquivos and ExibirArquivo.
        /// </summary>
        private static DataTable CriaDtListaArquivos()
        {
            return new DataTable
            {
                Columns =
                {
                    {"Titulo", typeof (string)},
                    {"Diretorio", typeof (string)},
                    {"Arquivo", typeof (string)},
                    {"Data", typeof (DateTime)}
                }
            };
        }

        /// <summary>
        /// Requires exactly one selected row. It passes the provider's CNPJ and municipal
        /// registration from the configured issuer, together with the focused row's DTO.
        /// </summary>
        private void btnConsultarSituacao_Click(object sender, EventArgs e)
        {
            if (this.gvNotas.SelectedRowsCount > 0)
            {
                if (this.gvNotas.SelectedRowsCount > 1)
                {
                    MessageBox.Show("Selecione somente uma nota para consulta da situação. {0}", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (this.GetCertificado())
                {
                    var dto = (EstruturaArquivoDto)this.gvNotas.GetRow(this.gvNotas.FocusedRowHandle);

                    if (!dto.Erro)
                    {
                        using (PopupCarregando carregando = new PopupCarregando())
                        {
                            var resultado = string.Empty;
                            try
                            {
                                carregando.ShowPopup();
                                resultado = this._engineMonitor.ConsultarSituacaoLote(this._configuracao.Emitente.CnpjPrestador, this._configuracao.Emitente.InscricaoMunicipal, dto);
                                // The status is read after the engine call returns. The button is
                                // enabled only for a note sent for processing or processed with
                                // errors.
                                if (dto.Status == StatusNota.EnviadaProcessamento || dto.Status == StatusNota.ProcessadaComErro)
                                {
                                    this.btnConsultarLote.Enabled = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // On an exception the result stays empty, so the second message
                                // box below is skipped.
                                MessageBox.Show(ex.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            finally
                            {
                                carregando.ClosePopup();
                            }

                            this.BringToFrontPrincipal();

                            // Any non-empty text returned by the engine is shown to the user as a
                            // warning.
                            if (!string.IsNullOrEmpty(resultado))
                            {
                                MessageBox.Show(resultado, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Não é possível consultar a situação. Verifique os erros da nota.", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show("Selecione uma nota para consultar a situação do processamento.", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The host form is brought to the front even when VerificarRetorno showed nothing.
        /// </summary>
        private void btnVerificaRetorno_Click(object sender, EventArgs e)
        {
            this.VerificarRetorno();
            this.BringToFrontPrincipal();
        }

        /// <summary>
        /// Opens the returns dialog only for a focused row flagged Erro; for any other row it does
        /// nothing.
        /// </summary>
        private void VerificarRetorno()
        {
            try
            {
                if (this.gvNotas.SelectedRowsCount > 0)
                {
                    var dto = (EstruturaArquivoDto)this.gvNotas.GetRow(this.gvNotas.FocusedRowHandle);
                    if (dto.Erro)
                    {
                        //Notas com erro
                        using (var formRetornos = new FormRetornos(dto.Numero, this._configuracao))
                        {
                            // The dialog is owned by this control, whereas the receive flow passes
                            // ParentForm as owner.
                            formRetornos.ShowDialog(this);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro ao verificar o retorno. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The handler is attached to the grid control's own DoubleClick, so the arguments are cast
        /// to the WinForms MouseEventArgs instead of the DevExpress type used for the notes view.
        /// </summary>
        private void gvArquivos_DoubleClick(object sender, EventArgs e)
        {
            GridHitInfo info = this.gvArquivos.CalcHitInfo(((System.Windows.Forms.MouseEventArgs)e).Location);
            if (info.InRowCell)
            {
                this.ExibirArquivo();
            }
        }

        /// <summary>
        /// Joins the directory and the file name and hands the path to the shell, which opens it
        /// with the default program for its extension.
        /// </summary>
        private void ExibirArquivo()
        {
            try
            {
                var dataRowView = (DataRowView)this.gvArquivos.GetRow(this.gvArquivos.FocusedRowHandle);
                Process.Start(dataRowView["Diretorio"] + @"\" + dataRowView["Arquivo"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro ao exibir o arquivo. {0}{1}{2}", ex.Message, System.Environment.NewLine, ex.StackTrace), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The new control gets a processor from Registry.ObterProcessador for the same
        /// configuration and fills the space that FormMenu gives it.
        /// </summary>
        private void ChamarTratamento()
        {
            var formFind = this.FindForm();
            if (formFind != null)
            {
                var formPai = formFind as FormMenu;
                if (formPai != null)
                {
                    var controle = new ucTratamento(Registry.ObterProcessador(this._configuracao)) { Dock = DockStyle.Fill };
                    formPai.AdicionaJanela(controle);
                }
            }
        }

        #endregion Métodos

        /// <summary>
        /// When no row is focused the DTO is null and the button keeps its current state.
        /// </summary>
        private void gvNotas_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            var dto = (EstruturaArquivoDto)this.gvNotas.GetRow(this.gvNotas.FocusedRowHandle);
            if (dto != null)
            {
                this.btnConsultarLote.Enabled = dto.Status == StatusNota.EnviadaProcessamento || dto.Status == StatusNota.ProcessadaComErro;
            }
        }

        #region Designer

        private IContainer components;
        private SimpleButton btnPesquisarLotes;
        private SimpleButton btnConsultarLote;
        private PanelControl panelControl1;
        private SimpleButton btnConsultarSituacao;
        private PanelControl panelControl3;
        private PanelControl panelControl2;
        private DevExpress.XtraGrid.GridControl gridNotas;
        private GridView gvNotas;
        private GridColumn colNota;
        private GridColumn colNumeroProtocolo;
        private GridColumn colStatus;
        private SimpleButton btnVerificaRetorno;
        private GroupControl gcArquivosNotas;
        private GroupControl gcListaArquivos;
        private DevExpress.XtraGrid.GridControl gridArquivos;
        private GridView gvArquivos;
        private GridColumn colTitulo;
        private GridColumn colDiretorio;
        private GridColumn colArquivo;
        private GridColumn colData;
        private PanelControl panelControl4;

        /// <summary>
        /// Disposes the designer components container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a top panel with the search button, a notes grid filling the middle, and a
        /// bottom panel holding the action buttons above the file grid. The receive button starts
        /// disabled until a qualifying row gains focus.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ucConsulta));
            this.btnPesquisarLotes = new SimpleButton();
            this.btnConsultarLote = new SimpleButton();
            this.panelControl1 = new PanelControl();
            this.btnVerificaRetorno = new SimpleButton();
            this.btnConsultarSituacao = new SimpleButton();
            this.panelControl3 = new PanelControl();
            this.gcListaArquivos = new GroupControl();
            this.gridArquivos = new DevExpress.XtraGrid.GridControl();
            this.gvArquivos = new GridView();
            this.colTitulo = new GridColumn();
            this.colDiretorio = new GridColumn();
            this.colArquivo = new GridColumn();
            this.colData = new GridColumn();
            this.panelControl4 = new PanelControl();
            this.panelControl2 = new PanelControl();
            this.gcArquivosNotas = new GroupControl();
            this.gridNotas = new DevExpress.XtraGrid.GridControl();
            this.gvNotas = new GridView();
            this.colNota = new GridColumn();
            this.colNumeroProtocolo = new GridColumn();
            this.colStatus = new GridColumn();
            ((ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            ((ISupportInitialize)(this.gcListaArquivos)).BeginInit();
            this.gcListaArquivos.SuspendLayout();
            ((ISupportInitialize)(this.gridArquivos)).BeginInit();
            ((ISupportInitialize)(this.gvArquivos)).BeginInit();
            ((ISupportInitialize)(this.panelControl4)).BeginInit();
            this.panelControl4.SuspendLayout();
            ((ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((ISupportInitialize)(this.gcArquivosNotas)).BeginInit();
            this.gcArquivosNotas.SuspendLayout();
            ((ISupportInitialize)(this.gridNotas)).BeginInit();
            ((ISupportInitialize)(this.gvNotas)).BeginInit();
            this.SuspendLayout();
            // 
            // btnPesquisarLotes
            // 
            this.btnPesquisarLotes.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnPesquisarLotes.Image = (System.Drawing.Image)resources.GetObject("btnPesquisarLotes.Image");
            this.btnPesquisarLotes.Location = new System.Drawing.Point(470, 4);
            this.btnPesquisarLotes.Name = "btnPesquisarLotes";
            this.btnPesquisarLotes.Size = new System.Drawing.Size(127, 35);
            this.btnPesquisarLotes.TabIndex = 1;
            this.btnPesquisarLotes.Text = "Pesquisar Notas";
            this.btnPesquisarLotes.Click += new EventHandler(this.btnPesquisarLotes_Click);
            // 
            // btnConsultarLote
            // 
            this.btnConsultarLote.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnConsultarLote.Enabled = false;
            this.btnConsultarLote.Image = (System.Drawing.Image)resources.GetObject("btnConsultarLote.Image");
            this.btnConsultarLote.Location = new System.Drawing.Point(451, 5);
            this.btnConsultarLote.Name = "btnConsultarLote";
            this.btnConsultarLote.Size = new System.Drawing.Size(144, 35);
            this.btnConsultarLote.TabIndex = 3;
            this.btnConsultarLote.Text = "Receber Nota Enviada";
            this.btnConsultarLote.Click += new EventHandler(this.btnConsultarLote_Click);
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.btnPesquisarLotes);
            this.panelControl1.Dock = DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(604, 41);
            this.panelControl1.TabIndex = 3;
            // 
            // btnVerificaRetorno
            // 
            this.btnVerificaRetorno.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnVerificaRetorno.Image = (System.Drawing.Image)resources.GetObject("btnVerificaRetorno.Image");
            this.btnVerificaRetorno.Location = new System.Drawing.Point(154, 5);
            this.btnVerificaRetorno.Name = "btnVerificaRetorno";
            this.btnVerificaRetorno.Size = new System.Drawing.Size(127, 35);
            this.btnVerificaRetorno.TabIndex = 1;
            this.btnVerificaRetorno.Text = "Verificar Erros";
            this.btnVerificaRetorno.Click += new EventHandler(this.btnVerificaRetorno_Click);
            // 
            // btnConsultarSituacao
            // 
            this.btnConsultarSituacao.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnConsultarSituacao.Image = (System.Drawing.Image)resources.GetObject("btnConsultarSituacao.Image");
            this.btnConsultarSituacao.Location = new System.Drawing.Point(286, 5);
            this.btnConsultarSituacao.Name = "btnConsultarSituacao";
            this.btnConsultarSituacao.Size = new System.Drawing.Size(162, 35);
            this.btnConsultarSituacao.TabIndex = 2;
            this.btnConsultarSituacao.Text = "Consultar Situação Lote";
            this.btnConsultarSituacao.Click += new EventHandler(this.btnConsultarSituacao_Click);
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.gcListaArquivos);
            this.panelControl3.Controls.Add(this.panelControl4);
            this.panelControl3.Dock = DockStyle.Bottom;
            this.panelControl3.Location = new System.Drawing.Point(0, 333);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(604, 267);
            this.panelControl3.TabIndex = 2;
            // 
            // gcListaArquivos
            // 
            this.gcListaArquivos.Controls.Add(this.gridArquivos);
            this.gcListaArquivos.Dock = DockStyle.Fill;
            this.gcListaArquivos.Location = new System.Drawing.Point(2, 48);
            this.gcListaArquivos.Name = "gcListaArquivos";
            this.gcListaArquivos.Size = new System.Drawing.Size(600, 217);
            this.gcListaArquivos.TabIndex = 2;
            this.gcListaArquivos.Text = "Lista de Arquivos encontrados nos diretórios";
            // 
            // gridArquivos
            // 
            this.gridArquivos.Dock = DockStyle.Fill;
            this.gridArquivos.Location = new System.Drawing.Point(2, 21);
            this.gridArquivos.MainView = this.gvArquivos;
            this.gridArquivos.Name = "gridArquivos";
            this.gridArquivos.Size = new System.Drawing.Size(596, 194);
            this.gridArquivos.TabIndex = 4;
            this.gridArquivos.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvArquivos });
            this.gridArquivos.DoubleClick += new EventHandler(this.gvArquivos_DoubleClick);
            // 
            // gvArquivos
            // 
            this.gvArquivos.Columns.AddRange(new GridColumn[] { this.colTitulo, this.colDiretorio, this.colArquivo, this.colData });
            this.gvArquivos.GridControl = this.gridArquivos;
            this.gvArquivos.Name = "gvArquivos";
            this.gvArquivos.OptionsBehavior.Editable = false;
            this.gvArquivos.OptionsSelection.UseIndicatorForSelection = false;
            this.gvArquivos.OptionsView.ShowGroupPanel = false;
            this.gvArquivos.OptionsView.ShowIndicator = false;
            this.gvArquivos.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // colTitulo
            // 
            this.colTitulo.Caption = "Tipo";
            this.colTitulo.FieldName = "Titulo";
            this.colTitulo.Name = "colTitulo";
            this.colTitulo.Visible = true;
            this.colTitulo.VisibleIndex = 0;
            this.colTitulo.Width = 63;
            // 
            // colDiretorio
            // 
            this.colDiretorio.Caption = "Diretório";
            this.colDiretorio.FieldName = "Diretorio";
            this.colDiretorio.Name = "colDiretorio";
            this.colDiretorio.Visible = true;
            this.colDiretorio.VisibleIndex = 1;
            this.colDiretorio.Width = 305;
            // 
            // colArquivo
            // 
            this.colArquivo.Caption = "Arquivo";
            this.colArquivo.FieldName = "Arquivo";
            this.colArquivo.Name = "colArquivo";
            this.colArquivo.Visible = true;
            this.colArquivo.VisibleIndex = 2;
            this.colArquivo.Width = 192;
            // 
            // colData
            // 
            this.colData.Caption = "Data";
            this.colData.FieldName = "Data";
            this.colData.Name = "colData";
            this.colData.Visible = true;
            this.colData.VisibleIndex = 3;
            this.colData.Width = 122;
            // 
            // panelControl4
            // 
            this.panelControl4.Controls.Add(this.btnVerificaRetorno);
            this.panelControl4.Controls.Add(this.btnConsultarSituacao);
            this.panelControl4.Controls.Add(this.btnConsultarLote);
            this.panelControl4.Dock = DockStyle.Top;
            this.panelControl4.Location = new System.Drawing.Point(2, 2);
            this.panelControl4.Name = "panelControl4";
            this.panelControl4.Size = new System.Drawing.Size(600, 46);
            this.panelControl4.TabIndex = 1;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.gcArquivosNotas);
            this.panelControl2.Dock = DockStyle.Fill;
            this.panelControl2.Location = new System.Drawing.Point(0, 41);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(604, 292);
            this.panelControl2.TabIndex = 4;
            // 
            // gcArquivosNotas
            // 
            this.gcArquivosNotas.Controls.Add(this.gridNotas);
            this.gcArquivosNotas.Dock = DockStyle.Fill;
            this.gcArquivosNotas.Location = new System.Drawing.Point(2, 2);
            this.gcArquivosNotas.Name = "gcArquivosNotas";
            this.gcArquivosNotas.Size = new System.Drawing.Size(600, 288);
            this.gcArquivosNotas.TabIndex = 2;
            this.gcArquivosNotas.Text = "Notas Enviadas";
            // 
            // gridNotas
            // 
            this.gridNotas.Dock = DockStyle.Fill;
            this.gridNotas.Location = new System.Drawing.Point(2, 21);
            this.gridNotas.MainView = this.gvNotas;
            this.gridNotas.Name = "gridNotas";
            this.gridNotas.Size = new System.Drawing.Size(596, 265);
            this.gridNotas.TabIndex = 1;
            this.gridNotas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvNotas });
            // 
            // gvNotas
            // 
            this.gvNotas.Columns.AddRange(new GridColumn[] { this.colNota, this.colNumeroProtocolo, this.colStatus });
            this.gvNotas.GridControl = this.gridNotas;
            this.gvNotas.Name = "gvNotas";
            this.gvNotas.OptionsBehavior.Editable = false;
            this.gvNotas.OptionsView.ShowDetailButtons = false;
            this.gvNotas.OptionsView.ShowGroupPanel = false;
            this.gvNotas.OptionsView.ShowIndicator = false;
            this.gvNotas.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvNotas_FocusedRowChanged);
            this.gvNotas.DoubleClick += new EventHandler(this.gvLotes_DoubleClick);
            // 
            // colNota
            // 
            this.colNota.Caption = "Numero RPS";
            this.colNota.FieldName = "Numero";
            this.colNota.Name = "colNota";
            this.colNota.Visible = true;
            this.colNota.VisibleIndex = 0;
            // 
            // colNumeroProtocolo
            // 
            this.colNumeroProtocolo.Caption = "Numero Protocolo";
            this.colNumeroProtocolo.FieldName = "NumeroProtocolo";
            this.colNumeroProtocolo.Name = "colNumeroProtocolo";
            this.colNumeroProtocolo.Visible = true;
            this.colNumeroProtocolo.VisibleIndex = 1;
            // 
            // colStatus
            // 
            this.colStatus.Caption = "Status";
            this.colStatus.FieldName = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.Visible = true;
            this.colStatus.VisibleIndex = 2;
            // 
            // ucConsulta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelControl2);
            this.Controls.Add(this.panelControl3);
            this.Controls.Add(this.panelControl1);
            this.Name = "ucConsulta";
            this.Size = new System.Drawing.Size(604, 600);
            ((ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            ((ISupportInitialize)(this.gcListaArquivos)).EndInit();
            this.gcListaArquivos.ResumeLayout(false);
            ((ISupportInitialize)(this.gridArquivos)).EndInit();
            ((ISupportInitialize)(this.gvArquivos)).EndInit();
            ((ISupportInitialize)(this.panelControl4)).EndInit();
            this.panelControl4.ResumeLayout(false);
            ((ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((ISupportInitialize)(this.gcArquivosNotas)).EndInit();
            this.gcArquivosNotas.ResumeLayout(false);
            ((ISupportInitialize)(this.gridNotas)).EndInit();
            ((ISupportInitialize)(this.gvNotas)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
