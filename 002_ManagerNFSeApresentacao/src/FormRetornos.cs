/*
 * Builds a read-only, unwrapped text listing for one invoice number: each matching XML file in the
 * configured return and validation-error folders, with its status and message. The text is built
 * once, in the constructor, so files added later appear only in a new form.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio.Engine;

namespace ManagerNFSe.Apresentacao
{
    /// <summary>
    /// Shows the return and error messages filed for one invoice (its "&lt;n&gt;_*.xml" files).
    /// </summary>
    public class FormRetornos : DevExpress.XtraEditors.XtraForm
    {
        private readonly TextBox txtRetornos;

        public FormRetornos(string numero, ConfigAplicacaoDto configuracao)
        {
            Text = string.Format("Retornos da nota {0}", numero);
            Width = 700;
            Height = 450;
            StartPosition = FormStartPosition.CenterParent;

            txtRetornos = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };
            txtRetornos.Text = ObterRetornos(numero, configuracao);
            Controls.Add(txtRetornos);
        }

        public string Retornos
        {
            get { return txtRetornos.Text; }
        }

        private static string ObterRetornos(string numero, ConfigAplicacaoDto configuracao)
        {
            var texto = new StringBuilder();
            // Missing folders are skipped, and Distinct reads a folder once when both settings
            // hold the same string.
            var diretorios = new[] { configuracao.DiretoriosAplicacao.DirRetorno, configuracao.DiretoriosAplicacao.DirValidacaoErro };

            // For number 15 the pattern matches 15_ret.xml but not 150_ret.xml.
            foreach (var arquivo in diretorios.Where(Directory.Exists).Distinct().SelectMany(d => Directory.GetFiles(d, string.Format("{0}_*.xml", numero))))
            {
                EstruturaArquivoDto retorno = null;
                // A file that fails to read or parse is reported by name with the error, and the
                // loop goes on.
                try
                {
                    retorno = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(arquivo));
                }
                catch (Exception ex)
                {
                    texto.AppendLine(string.Format("{0}: {1}", Path.GetFileName(arquivo), ex.Message));
                }

                if (retorno == null) continue;

                texto.AppendLine(string.Format("{0} - {1}", Path.GetFileName(arquivo), retorno.Status));
                texto.AppendLine(retorno.Mensagem);
                texto.AppendLine();
            }

            // Empty text means no file produced any line.
            return texto.Length > 0 ? texto.ToString() : "Nenhum retorno encontrado para a nota.";
        }
    }
}
