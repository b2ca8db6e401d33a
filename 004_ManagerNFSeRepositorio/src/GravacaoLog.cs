/*
 * Writes timestamped messages to one log file per weekday, kept in a Log folder under the
 * application base directory. Each call rebuilds the folder and file path and checks whether the
 * file's first line carries today's date. If it does, the old content is kept and the new line is
 * added after it. If it does not, the file starts over with only the new line. Either way, the
 * whole file is rewritten. The folder and path live in static fields, which are shared by every
 * instance and overwritten on each call.
 */
using System;
using System.IO;

namespace ManagerNFSe.Repositorio
{
    public class GravacaoLog
    {
        private static string CaminhoArquivo;
        private static string DiretorioGravacao;

        public GravacaoLog()
        {}

        /// <summary>
        /// Any failure, including one raised in the helpers, is rethrown as ApplicationException
        /// carrying only the inner message.
        /// </summary>
        public void GravarLog(string mensagem)
        {
            try
            {
                CaminhoArquivo = string.Empty;

                CriarDiretorio();

                DateTime data = DateTime.Now;
                // The switch covers every DayOfWeek value, so the path is always set before use.
                // On a Monday, for example, it is the Log folder plus Semana.Segunda plus ".txt".
                switch (data.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Segunda, ".txt");
                        break;
                    case DayOfWeek.Tuesday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Terca, ".txt");
                        break;
                    case DayOfWeek.Wednesday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Quarta, ".txt");
                        break;
                    case DayOfWeek.Thursday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Quinta, ".txt");
                        break;
                    case DayOfWeek.Friday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Sexta, ".txt");

                        break;
                    case DayOfWeek.Saturday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Sabado, ".txt");

                        break;
                    case DayOfWeek.Sunday:
                        CaminhoArquivo = string.Format("{0}{1}{2}", DiretorioGravacao, Semana.Domingo, ".txt");
                        break;
                }

                // A file left from the same weekday a week earlier fails the date check, so its
                // content is discarded. Last Monday's entries, for example, are replaced on this
                // Monday's first write.
                if (ArquivoEhDeHoje(CaminhoArquivo))
                {
                    string mensagemAnterior = LeituraArquivoLog(CaminhoArquivo);

                    mensagem = ObterMensagem(mensagem);

                    mensagem = string.Format("{0}{1}", mensagemAnterior, mensagem);
                }
                else
                {
                    mensagem = ObterMensagem(mensagem);
                }
                
                // Opening StreamWriter on a path overwrites the file, which is why the earlier
                // content is read first and placed ahead of the new line.
                using (StreamWriter arquivoLog = new StreamWriter(CaminhoArquivo))
                {
                    arquivoLog.Write(mensagem);
                    arquivoLog.Close();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Erro ao gravar arquivo de log. {0}", e.Message));
            }
        }

        private static void CriarDiretorio()
        {
            // The path ends in a backslash so the weekday file name can be appended directly.
            DiretorioGravacao = string.Format("{0}\\{1}\\", AppDomain.CurrentDomain.BaseDirectory, "Log");

            if (!Directory.Exists(DiretorioGravacao))
            {
                Directory.CreateDirectory(DiretorioGravacao);
            }
        }

        private static string ObterMensagem(string mensagem)
        {
            // The date is written as dd/MM/yyyy, the format the same-day check looks for.
            return string.Format("Data: {0} - Mensagem: {1}{2}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), mensagem, Environment.NewLine);
        }

        /// <summary>
        /// Only the first line is checked, and it holds the date of the oldest entry written since
        /// the file last started over.
        /// </summary>
        private static bool ArquivoEhDeHoje(string caminhoArquivo)
        {
            try
            {
                if (!File.Exists(caminhoArquivo))
                {
                    return false;
                }

                using (StreamReader leitura = new StreamReader(caminhoArquivo))
                {
                    string primeiraLinha = leitura.ReadLine();

                    leitura.Close();
                    leitura.Dispose();

                    // An empty file makes ReadLine return null and counts as not from today.
                    if (primeiraLinha != null && primeiraLinha.Contains(string.Format("{0}", DateTime.Now.ToString("dd/MM/yyyy"))))
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException(string.Format("{0}", exception.Message));
            }
        }

        /// <summary>
        /// The whole file is read into memory, so each write costs time in proportion to the day's
        /// log size.
        /// </summary>
        private static string LeituraArquivoLog(string caminhoArquivo)
        {
            try
            {
                using (StreamReader read = new StreamReader(caminhoArquivo))
                {
                    string retorno = read.ReadToEnd();

                    read.Close();
                    read.Dispose();

                    return retorno;
                }

            }
            catch (Exception exception)
            {
                throw new ApplicationException(string.Format("{0}", exception.Message));
            }
        }
    }
}
