/*
 * Stores the folder paths for sending, returns, errors, processing, printing, backup and temp
 * files, plus the schedule for clearing old XML files. Validar checks that each required folder is
 * filled in and exists; the temp folder is optional. When DeletarArquivosTemp finds that
 * QuantDiasApagarArquivos days have passed since DataDeletouArquivos, it deletes XML files from
 * the send, return, error and temp folders. It then stamps the new date, which must be saved with
 * the configuration to carry over between runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class DiretorioAplicacao
    {
        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        public DiretorioAplicacao()
        {
            MensagemValidacao = new List<string>();
        }

        [XmlElement()]
        public string DirEnvio { get; set; }

        [XmlElement()]
        public string DirValidacaoErro { get; set; }

        [XmlElement()]
        public string DirRetorno { get; set; }

        [XmlElement()]
        public string DirTratamento { get; set; }

        [XmlElement()]
        public string DirImpressao { get; set; }

        [XmlElement()]
        public string DirBackup { get; set; }

        [XmlElement()]
        public string DirTemp { get; set; }

        [XmlIgnore()]
        public string DirRoot
        {
            get
            {
                // Taken as the parent of the send folder: a send folder of C:\NFSe\Envio gives
                // C:\NFSe. A drive root has no parent and is returned as it is.
                if (!string.IsNullOrEmpty(DirEnvio))
                {
                    DirectoryInfo dir = new DirectoryInfo(DirEnvio);
                    string dirPai = dir.Parent != null ? dir.Parent.FullName : DirEnvio;

                    return dirPai;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [XmlElement()]
        public int QuantDiasApagarArquivos { get; set; }

        /// <summary>
        /// Holds DateTime.MinValue when it was never set, so the first check finds the cleanup due.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime DataDeletouArquivos { get; set; }

        public void DeletarArquivosTemp()
        {
            // Days counts whole days only. With a 3-day interval and a last run 2 days 23 hours
            // ago, Days is 2 and nothing is deleted. An interval of 0 or less deletes on every
            // call.
            if (DateTime.Now.Subtract(this.DataDeletouArquivos).Days >= this.QuantDiasApagarArquivos)
            {
                DeletarArquivos();
                this.DataDeletouArquivos = DateTime.Now;
            }
        }

        /// <summary>
        /// The processing, printing and backup folders are left untouched.
        /// </summary>
        private void DeletarArquivos()
        {
            DeletarArquivosDiretorio(this.DirEnvio);
            DeletarArquivosDiretorio(this.DirRetorno);
            DeletarArquivosDiretorio(this.DirValidacaoErro);
            DeletarArquivosDiretorio(this.DirTemp);
        }

        private static void DeletarArquivosDiretorio(string diretorio)
        {
            if (string.IsNullOrEmpty(diretorio))
                return;

            try
            {
                // Looks only in the folder itself, not its subfolders, and the pattern also
                // matches names that have more text after .xml.
                var diretorios = Directory.GetFiles(diretorio, string.Format("*.xml*"));

                foreach (var criouDiretorio in diretorios)
                {
                    try
                    {
                        // A failure on one file is swallowed so the remaining files are still
                        // tried. A missing or unreadable folder is swallowed by the outer catch.
                        File.Delete(criouDiretorio);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public bool Validar()
        {
            MensagemValidacao.Clear();

            // Each required folder yields at most one message: either it is empty or it was not
            // found.
            if (string.IsNullOrEmpty(DirValidacaoErro))
                MensagemValidacao.Add("É preciso informar o diretório de erros");

            else if (!Directory.Exists(DirValidacaoErro))
                MensagemValidacao.Add("Diretório de erros informado, não existe.");

            if (string.IsNullOrEmpty(DirEnvio))
                MensagemValidacao.Add("É preciso informar o diretório de envio");

            else if (!Directory.Exists(DirEnvio))
                MensagemValidacao.Add("Diretório de envio informado, não existe");

            if (string.IsNullOrEmpty(DirRetorno))
                MensagemValidacao.Add("É preciso informar o diretório de retorno");

            else if (!Directory.Exists(DirRetorno))
                MensagemValidacao.Add("Diretório de retorno informado, não existe");

            if (string.IsNullOrEmpty(DirTratamento))
                MensagemValidacao.Add("É preciso informar o diretório de tratamento");

            else if (!Directory.Exists(DirTratamento))
                MensagemValidacao.Add("Diretório de tratamento informado, não existe");

            if (string.IsNullOrEmpty(DirImpressao))
                MensagemValidacao.Add("É preciso informar o diretório de impressão");

            else if (!Directory.Exists(DirImpressao))
                MensagemValidacao.Add("Diretório de impressão informado, não existe");

            if (string.IsNullOrEmpty(DirBackup))
                MensagemValidacao.Add("É preciso informar o diretório de backup");

            else if (!Directory.Exists(DirBackup))
                MensagemValidacao.Add("Diretório de backup informado, não existe");

            // The temp folder is optional and is checked only when filled in.
            if (!string.IsNullOrEmpty(DirTemp) && !Directory.Exists(DirTemp))
                MensagemValidacao.Add("Diretório temp informado, não existe");

            return MensagemValidacao.Count == 0 ? true : false;
        }
    }
}
