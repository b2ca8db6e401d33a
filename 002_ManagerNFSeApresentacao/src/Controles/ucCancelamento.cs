/*
 * Lists sent notes and lets the user query the RPS status of one note or cancel it. Pesquisar
 * reads the date and number filters, asks ProcessadorRps for matching NotaPesquisaDto items and
 * binds them to the grid. The two bottom buttons take the note from the grid's focused row and
 * pass it to EngineCancelamento. When a queried note comes back Autorizada and the user agrees,
 * the result is saved as a treatment file and a ucTratamento is opened in the hosting FormMenu.
 * Only the constructor that takes a processor sets ProcessadorRps, _engineMonitor and GravadorLog;
 * the parameterless one just builds the controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagerNFSe.Apresentacao.Properties;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;

namespace ManagerNFSe.Apresentacao.Controles
{
    public partial class ucCancelamento : UserControl
    {
        /// <summary>
        /// The same processor feeds the search, the cancellation engine and any ucTratamento opened
        /// from here.
        /// </summary>
        private IProcessadorRps ProcessadorRps { get; set; }

        #region Variáveis - Escopo

        private GravacaoLog GravadorLog;
        private EngineCancelamento _engineMonitor;

        #endregion Variáveis - Escopo

        #region Construtores

        /// <summary>
        /// Construtor padrao para o designer
        /// </summary>
        public ucCancelamento()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Construtor principal.
        /// </summary>
        public ucCancelamento(IProcessadorRps processadorRps)
        {
            ProcessadorRps = processadorRps;
            _engineMonitor = new EngineCancelamento(ProcessadorRps);
            InitializeComponent();
            GravadorLog = new GravacaoLog();
            // Runs after InitializeComponent because it writes into the date editors, which must
            // exist first.
            CarregarInformacoesPadrao();
        }

        #endregion Construtores

        #region Eventos

        private void btnConsultarStatus_Click(object sender, EventArgs e)
        {
            // Exactly one row must be selected, but the note actually sent comes from the focused
            // row.
            if (gvNotas.SelectedRowsCount == 0)
            {
                MessageBox.Show("Selecione uma nota para consultar a situação!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (gvNotas.SelectedRowsCount > 1)
            {
                MessageBox.Show("Selecione somente uma nota!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                using (var splash = new PopupCarregando())
                {
                    splash.ShowPopup();
                    NotaPesquisaDto notaPesquisaDto = (NotaPesquisaDto)gvNotas.GetRow(gvNotas.FocusedRowHandle);
                    var retorno = _engineMonitor.ConsultarSituacaoRps(notaPesquisaDto);
                    // The popup is closed before any message box, so the dialogs are not hidden
                    // behind it.
                    splash.ClosePopup();
                    BringToFrontPrincipal();
                    // Any status other than Autorizada only shows the returned message; only an
                    // authorized note offers treatment.
                    if (retorno.Status != StatusNota.Autorizada)
                    {
                        MessageBox.Show(this, retorno.Mensagem, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        string mensagem = string.Format("Nota autorizada!!!{0}Deseja realizar o tratamento?", Environment.NewLine);
                        var result = MessageBox.Show(this, mensagem, "Confirmação", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes)
                        {
                            // The treatment file is written before ucTratamento is opened.
                            _engineMonitor.SalvarArquivoTratamento(retorno);
                            ChamarTratamento();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BringToFrontPrincipal();
                var log = string.Format("Ocorreram problemas ao consultar o status da nota. {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                MessageBox.Show(string.Format("Ocorreram problemas ao consultar o status da nota. {0}{1}", ex.Message, Environment.NewLine), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failure while writing the log is swallowed, so the catch block cannot throw a
                // second exception.
                try
                {
                    GravadorLog.GravarLog(log);
                }
                catch (Exception)
                {
                }

            }
            finally
            {
                // Runs on every path, including after the catch block, which has already done the
                // same.
                BringToFrontPrincipal();
            }
        }

        private void ChamarTratamento()
        {
            // Does nothing unless this control sits inside a FormMenu; there, the new ucTratamento
            // fills the window added through AdicionaJanela.
            var mainForm = this.FindForm();
            if (mainForm != null)
            {
                var formMenu = mainForm as FormMenu;
                if (formMenu != null)
                {
                    ucTratamento ucTratamento = new ucTratamento(ProcessadorRps);
                    ucTratamento.Dock = DockStyle.Fill;
                    formMenu.AdicionaJanela(ucTratamento);
                }
            }
        }

        /// <summary>
        /// The multi-row check runs before the empty check, the reverse of the status query; either
        /// one stops before confirmation.
        /// </summary>
        private void btnCancelarNota_Click(object sender, EventArgs e)
        {
            //Verificação se tem selecionado mais de uma linha, e se esta alguma selecionada
            if (gvNotas.SelectedRowsCount > 1)
            {
                MessageBox.Show("Selecione somente uma nota!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (gvNotas.SelectedRowsCount == 0)
            {
                MessageBox.Show("Selecione uma nota para cancelar!!!", "Informação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var result = MessageBox.Show("Deseja mesmo cancelar a nota selecionada?", "Confirmação", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
            {
                return;
            }

            CancelarNota();
        }

        /// <summary>
        /// Shows whatever message CancelarNFse returns; errors are shown to the user but, unlike
        /// the status query, not written to the log.
        /// </summary>
        private void CancelarNota()
        {
            try
            {
                using (var splash = new PopupCarregando())
                {
                    splash.ShowPopup();
                    NotaPesquisaDto notaPesquisaDto = (NotaPesquisaDto)gvNotas.GetRow(gvNotas.FocusedRowHandle);
                    string mensagem = _engineMonitor.CancelarNFse(notaPesquisaDto);

                    splash.ClosePopup();
                    string strMsg = mensagem;
                    BringToFrontPrincipal();
                    MessageBox.Show(this, strMsg, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format("Ocorreram problemas ao cancelar a nota selecionada. {0}{1}", ex.Message, Environment.NewLine), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void btnPesquisar_Click(object sender, EventArgs e)
        {
            Pesquisar();
        }

        #endregion Eventos

        #region Métodos - Privados

        private void CarregarInformacoesPadrao()
        {
            var _dataAtual = DateTime.Now;
            // Subtracts the time of day to get midnight: 14:35:20.500 on a date becomes 00:00:00
            // on that same date. Both filters start at today.
            txtDataInicial.DateTime = _dataAtual.Add(-(new TimeSpan(0, _dataAtual.Hour, _dataAtual.Minute, _dataAtual.Second, _dataAtual.Millisecond)));
            txtDataFinal.EditValue = _dataAtual.Add(-(new TimeSpan(0, _dataAtual.Hour, _dataAtual.Minute, _dataAtual.Second, _dataAtual.Millisecond)));
        }

        private void Pesquisar()
        {
            try
            {
                using (var splash = new PopupCarregando())
                {
                    try
                    {
                        splash.ShowPopup();
                        // A start date not above MinValue, such as a cleared editor, becomes
                        // 1899-01-01. An end date not above its MinValue becomes MaxValue,
                        // 7000-12-12, so the range stays open.
                        DateTime dataInicial = txtDataInicial.DateTime > txtDataInicial.Properties.MinValue ? txtDataInicial.DateTime : txtDataInicial.Properties.MinValue;
                        DateTime dataFinal = txtDataFinal.DateTime > txtDataFinal.Properties.MinValue ? txtDataFinal.DateTime : txtDataFinal.Properties.MaxValue;
                        // A blank start number searches from 0. A blank or zero end number becomes
                        // Int32.MaxValue, so start 10 with no end searches 10 to 2147483647.
                        Int32 notaInicial = txtNotaInicial.EditValue != null ? Convert.ToInt32(txtNotaInicial.EditValue) : 0;
                        Int32 notaFinal = txtNotaFinal.EditValue != null ? (Convert.ToInt32(txtNotaFinal.EditValue) == 0 ? Int32.MaxValue : Convert.ToInt32(txtNotaFinal.EditValue)) : Int32.MaxValue;
                        IList<NotaPesquisaDto> notas = ProcessadorRps.ObterListaNotasEnviadas(dataInicial, dataFinal, notaInicial, notaFinal);
                        // The grid columns pick their values from these DTOs by FieldName.
                        gridNotas.DataSource = notas;
                    }
                    finally
                    {
                        // Closes the popup even when the query throws; the outer catch then shows
                        // the error.
                        splash.ClosePopup();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format("Ocorreram problemas ao realizar a pesquisa. {0}{1}", ex.Message, Environment.NewLine), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Brings the containing form forward after the popup closes; does nothing if the control
        /// is not on a form.
        /// </summary>
        private void BringToFrontPrincipal()
        {
            var mainForm = this.FindForm();
            if (mainForm != null)
            {
                mainForm.BringToFront();
            }
        }

        #endregion Métodos - Privados
    }
}
