/*
 * Lets the user filter notes by emission date, control number, note number and entity code ranges,
 * lists the matches in the grid, and copies the backup XML of the selected rows into the print
 * directory. The configuration constructor sets config, GravadorLog and processador, which the
 * search and print handlers read. Load fills the filters with default ranges. The search parses
 * the filters into the range fields and asks processador for the list. The print handler builds a
 * file name for each selected row and copies that file from the backup directory to the print
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using static ManagerNFSe.Modelo.Dto.Sistema;

namespace ManagerNFSe.Apresentacao.Controles
{
    public partial class ucReimpressao : UserControl
    {
        /// <summary>
        /// Built by Registry from the configuration; its ObterListaAReimprimir supplies the grid
        /// rows.
        /// </summary>
        private readonly IProcessadorRps processador;
        private ConfigAplicacaoDto config;
        /// <summary>
        /// Range bounds are parsed from the text boxes at search time and passed straight to the
        /// query.
        /// </summary>
        private int controleInicial;
        private int controleFinal;
        private int notaInicial;
        private int notaFinal;
        /// <summary>
        /// The Leave handlers pad these values, but ListarNotas overwrites them with the raw box
        /// text before querying.
        /// </summary>
        private string entidadeInicial;
        private string entidadeFinal;
        private GravacaoLog GravadorLog { get; set; }

        public ucReimpressao()
        {
            InitializeComponent();            
            config = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs before config and
        /// processador are set.
        /// </summary>
        public ucReimpressao(ConfigAplicacaoDto configuracao)
            : this()
        {            
            config = configuracao;
            GravadorLog = new GravacaoLog();
            processador = Registry.ObterProcessador(config);
        }

        private void ucReimpressao_Load(object sender, EventArgs e)
        {
            ConfiguraDadosIniciais();
            txtDataInicial.Focus();
        }

        /// <summary>
        /// Defaults cover today's date and the widest values the boxes accept: 999999 fits the
        /// 6-character control limit, 999999999 the 9-character note limit, and the entity range
        /// runs from empty to Z999999.
        /// </summary>
        private void ConfiguraDadosIniciais()
        {
            txtDataInicial.DateTime = DateTime.Now;
            txtDataFinal.DateTime = DateTime.Now;
            txtControleInicial.EditValue = 0;
            txtControleFinal.EditValue = 999999;
            txtNotaInicial.EditValue = 0;
            txtNotaFinal.EditValue = 999999999;
            txtEntidadeInicial.Text = string.Empty;
            txtEntidadeFinal.EditValue = "Z999999";
        }

        private bool ValidaCampos()
        {
            return true;
        }

        /// <summary>
        /// Pads the digits after the first character to six, so "A12" becomes "A000012". An empty
        /// box leaves entidadeInicial empty.
        /// </summary>
        private void txtEntidadeInicial_Leave(object sender, EventArgs e)
        {
            entidadeInicial = string.Empty;
            if (txtEntidadeInicial.Text.Length > 0)
            {
                var letra = txtEntidadeInicial.Text.Substring(0, 1);
                var numero = txtEntidadeInicial.Text.Substring(1).PadLeft(6, '0');
                txtEntidadeInicial.Text = letra + numero;
                entidadeInicial = txtEntidadeInicial.Text;
            }
        }

        /// <summary>
        /// Same padding as the initial side, but an empty box is refilled with Z999999 so the upper
        /// bound returns to its default.
        /// </summary>
        private void txtEntidadeFinal_Leave(object sender, EventArgs e)
        {
            entidadeFinal = string.Empty;
            if (txtEntidadeFinal.Text.Length > 0)
            {
                var letra = txtEntidadeFinal.Text.Substring(0, 1);
                var numero = txtEntidadeFinal.Text.Substring(1).PadLeft(6, '0');
                txtEntidadeFinal.Text = letra + numero;
                entidadeFinal = txtEntidadeFinal.Text;
            }
            else
            {
                txtEntidadeFinal.Text = "Z999999";
                entidadeFinal = txtEntidadeFinal.Text;
            }

        }

        private void btnPesquisar_Click(object sender, EventArgs e)
        {
            ListarNotas();
            
        }

        private void ListarNotas()
        {
            try
            {
                // A cleared date editor falls back to today rather than reaching the query as
                // null.
                if (txtDataInicial.EditValue == null)
                {
                    txtDataInicial.EditValue = DateTime.Now;
                }

                if (txtDataFinal.EditValue == null)
                {
                    txtDataFinal.EditValue = DateTime.Now;
                }

                // Each failed parse warns, focuses the offending box and stops before the query
                // runs.
                if (!int.TryParse(txtControleInicial.Text, out controleInicial))
                {
                    MessageBox.Show("Controle Inicial informado não é um valor válido!", "Atenção!", MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    txtControleInicial.Focus();
                    return;
                }
                
                if (!int.TryParse(txtControleFinal.Text, out controleFinal))
                {
                    MessageBox.Show("Controle Final informado não é um valor válido!", "Atenção!", MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    txtControleFinal.Focus();
                    return;
                }
                
                if (!int.TryParse(txtNotaInicial.Text, out notaInicial))
                {
                    MessageBox.Show("Nota Inicial informada não é um valor válido!", "Atenção!", MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    txtNotaInicial.Focus();
                    return;
                }
                
                if (!int.TryParse(txtNotaFinal.Text, out notaFinal))
                {
                    MessageBox.Show("Nota Final informada não é um valor válido!", "Atenção!", MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    txtNotaFinal.Focus();
                    return;
                }

                // Reads the box text directly, so a value typed without leaving the field is still
                // used.
                entidadeInicial = txtEntidadeInicial.Text;
                entidadeFinal = txtEntidadeFinal.Text;

                // The TryParseExact results are not checked; text that doesn't match dd/MM/yyyy
                // leaves the date at DateTime.MinValue.
                DateTime.TryParseExact(txtDataInicial.Text, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime inicial);
                DateTime.TryParseExact(txtDataFinal.Text, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime final);
                // Moves the final date from 00:00 to 23:59:59 of the same day, so notes issued at
                // any time on the last day fall inside the range.
                final = final.AddHours(23);
                final = final.AddMinutes(59);
                final = final.AddSeconds(59);

                IList<NotaPesquisaDto> lista = processador.ObterListaAReimprimir(inicial, final, controleInicial, controleFinal, notaInicial, notaFinal, entidadeInicial, entidadeFinal);

                // Replaces the grid contents with the new result list.
                gcNotas.DataSource = lista;
            }
            catch (Exception ex)
            {
                // Any exception from parsing or the query is shown to the user instead of escaping
                // the handler.
                MessageBox.Show(ex.Message, "ERRO!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnImprimir_Click(object sender, EventArgs e)
        {
            // Returns the row handles of all selected rows; the designer enables MultiSelect on
            // gvNotas.
            int[] selecao = gvNotas.GetSelectedRows();
            int total = 0;
            if (selecao.Length == 0)
            {
                MessageBox.Show("Nenhuma Nota Selecionada!", "Atenção!", MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return;
            }

            NotaPesquisaDto nota = new NotaPesquisaDto();
            lblImprimindo.Visible = true;
            StringBuilder sbMsgs = new StringBuilder();
            foreach (var idx in selecao)
            {
                var origem = string.Empty;
                var destino = string.Empty;
                nota = (NotaPesquisaDto)gvNotas.GetRow(idx);
                // The mode picks which number starts the file name: with CodControle 42 and key K,
                // the source is DirBackup\42_K.xml and the target is DirImpressao\42_K.xml. The
                // default case uses NumeroNota, like NumDocumento.
                switch (config.ConfigSistema.ModoGeracaoRps)
                {
                    case TipoGeracaoRps.SequenciaRps:
                    {
                        origem = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirBackup, nota.NumeroRpsGerado, nota.ChaveAcesso);
                        destino = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirImpressao, nota.NumeroRpsGerado, nota.ChaveAcesso);
                        break;
                    }
                    case TipoGeracaoRps.NumDocumento:
                    {
                        origem = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirBackup, nota.NumeroNota, nota.ChaveAcesso);
                        destino = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirImpressao, nota.NumeroNota, nota.ChaveAcesso);
                        break;
                    }
                    case TipoGeracaoRps.CodControle:
                    {
                        origem = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirBackup, nota.CodControle, nota.ChaveAcesso);
                        destino = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirImpressao, nota.CodControle, nota.ChaveAcesso);
                        break;
                    }
                    default:
                    {
                        origem = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirBackup, nota.NumeroNota, nota.ChaveAcesso);
                        destino = string.Format("{0}\\{1}_{2}.xml", config.DiretoriosAplicacao.DirImpressao, nota.NumeroNota, nota.ChaveAcesso);
                        break;
                    }
                }

                // A missing backup file counts as a failure and is listed by its path.
                if (File.Exists(origem))
                {
                    try
                    {
                        // File.Copy without an overwrite flag throws when the target already
                        // exists, so a note already in the print directory is reported as a failed
                        // copy.
                        File.Copy(origem, destino);
                    }
                    catch (Exception)
                    {
                        // Failures are counted and described, and the loop goes on to the
                        // remaining selected rows.
                        total++;
                        sbMsgs.AppendLine("ERRO: Cópia para Impressão não efetuada.");
                        sbMsgs.AppendLine(string.Format("Arquivo Origem: {0}", origem));
                        sbMsgs.AppendLine(string.Format("Arquivo Destino: {0}", destino));
                    }
                }
                else
                {
                    total++;
                    sbMsgs.AppendLine(string.Format("ERRO: Arquivo {0} inexistente.", origem));
                }
            }
            // The progress label is hidden only after every selected row has been handled.
            lblImprimindo.Visible = false;
            // A single failure shows all the collected messages; the success message appears only
            // when every copy worked.
            if (total > 0)
            {
                MessageBox.Show(sbMsgs.ToString(), "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("Cópia para impressão efetuada com sucesso!", 
                "Sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
