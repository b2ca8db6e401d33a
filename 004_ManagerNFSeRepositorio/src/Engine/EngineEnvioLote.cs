/*
 * Sends each pending batch file in the send folder through an IEnvioLoteRps client that is built
 * once at construction. Each file's response is saved in the return folder, and the file itself is
 * moved there. A pass runs either once on a background thread, through IniciaMonitoramento, or
 * repeatedly on a timer, through IniciarMonitoramento. OnEnvioCompleted is raised after every
 * pass. The class also queries single notes by RPS or note number and saves authorized notes for
 * treatment, updating the processor as it goes.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Modelo;
    using Modelo.Dto;
    using Modelo.Entidades;
    using Ixvinia2003;
    using Sefaz;
    using Sefaz.Fabrica;
    using System.Xml.Linq;

    public class EngineEnvioLote : Engine
    {
        private readonly EngineConsultaLote EngineConsulta;
        /// <summary>
        /// Created once from Configuracao in the constructor, so configuration changes made
        /// afterwards do not affect sending.
        /// </summary>
        private readonly IEnvioLoteRps EnvioLoteRps;
        /// <summary>
        /// Runs EnvioLotesPendentes once; the thread ends after a single pass over the send folder.
        /// </summary>
        private Thread ThreadMonitoramento;
        /// <summary>
        /// Raised at the end of every pass, on the monitoring or timer thread, even when files
        /// failed or none were found.
        /// </summary>
        public event Completed OnEnvioCompleted;

        private System.Threading.Timer TimerEnvioAutomatico { get; set; }

        /// <summary>
        /// The thread is created but not started. IsBackground means it does not keep the process
        /// alive.
        /// </summary>
        public EngineEnvioLote(IProcessadorRps processadorRps)
            : base(processadorRps)
        {
            this.EnvioLoteRps = FabricaEnvio.NovoEnvioLoteRps(
                    Configuracao.ConfigWebService.TipoAmbiente,
                    Configuracao.ConfigWebService.Tipo,
                    Configuracao.ConfigWebService.Url,
                    Configuracao.Certificado,
                    Configuracao.ConfigProxy);

            this.EngineConsulta = new EngineConsultaLote(processadorRps);
            this.ThreadMonitoramento = new Thread(new ThreadStart(this.EnvioLotesPendentes));
            this.ThreadMonitoramento.IsBackground = true;
        }

        /// <summary>
        /// An unstarted thread is started. An aborted one is replaced by a new thread. Any other
        /// state aborts the current thread and starts a fresh one. The method always returns true.
        /// </summary>
        public bool IniciaMonitoramento()
        {
            switch (this.ThreadMonitoramento.ThreadState)
            {
                case ThreadState.Unstarted:
                    this.ThreadMonitoramento.Start();
                    break;
                case ThreadState.Aborted:
                    this.ThreadMonitoramento = new Thread(new ThreadStart(this.EnvioLotesPendentes));
                    this.ThreadMonitoramento.IsBackground = true;
                    this.ThreadMonitoramento.Start();
                    break;
                // A running background thread reports Running combined with Background, which
                // matches neither case above, so it lands here and is aborted mid-pass.
                default:
                    this.ThreadMonitoramento.Abort();
                    this.ThreadMonitoramento = new Thread(new ThreadStart(this.EnvioLotesPendentes));
                    this.ThreadMonitoramento.IsBackground = true;
                    this.ThreadMonitoramento.Start();
                    break;
            }

            return true;
        }

        /// <summary>
        /// tempo is in seconds for both the first delay and the period. Example: 30 gives 30000 ms.
        /// Returns the result of Timer.Change.
        /// </summary>
        public bool IniciarMonitoramento(int tempo)
        {
            // A previous timer is disposed first, so calling this twice leaves one timer firing.
            this.TimerEnvioAutomatico?.Dispose();
            this.TimerEnvioAutomatico = new System.Threading.Timer(new TimerCallback(this.EnvioAutomatico));
            return this.TimerEnvioAutomatico.Change(tempo * 1000, tempo * 1000);
        }

        public bool PararMonitaramento()
        {
            // Running is the zero value, so after masking off Background the test passes only when
            // no other state flag is set.
            if ((this.ThreadMonitoramento.ThreadState & ~ThreadState.Background) == ThreadState.Running)
            {
                this.ThreadMonitoramento.Abort();
            }

            if (this.TimerEnvioAutomatico != null)
            {
                this.TimerEnvioAutomatico.Dispose();
            }

            return true;
        }

        public bool NotaEnviada(int nota)
        {
            var arquivos = Directory.GetFiles(Configuracao.DiretoriosAplicacao.DirRetorno, string.Format("{0}_*", nota));
            bool enviada = arquivos.Length == 0 ? false : true;

            foreach (var p in arquivos)
            {
                if (p.Contains("ERRO"))
                {
                    enviada = false;
                }
            }

            if (enviada)
            {
                // Verificar se o arquivo está na pasta de erros
                if (Directory.GetFiles(Configuracao.DiretoriosAplicacao.DirValidacaoErro, string.Format("{0}_*", nota)).Length != 0)
                {
                    enviada = false;
                }
            }

            return enviada;
        }

        /// <summary>
        /// After each run the period is reset from TempoResposta, which replaces the interval given
        /// to IniciarMonitoramento. The timer is held while a run lasts, so runs never overlap.
        /// </summary>
        private void EnvioAutomatico(object obj)
        {
            try
            {
                TimerEnvioAutomatico.Change(Timeout.Infinite, Timeout.Infinite);
                this.EnvioLotesPendentes();

                // Example: TempoResposta 20 restarts the timer with 20000 ms for both due time and
                // period.
                var tempo = Configuracao.ConfigWebService.TempoResposta;
                TimerEnvioAutomatico.Change(tempo * 1000, tempo * 1000);
            }
            catch (ObjectDisposedException)
            {
                // PararMonitaramento disposed the timer while this run was sending.
            }
        }

        /// <summary>
        /// Lists files matching "*ENV.*", for example "15_ENV.XML", and takes the note number from
        /// each file name. A file that fails to send stays in the send folder and gets an Erro file
        /// in the validation-error folder. A missing send folder makes GetFiles throw before any
        /// file is tried.
        /// </summary>
        private void EnvioLotesPendentes()
        {
            var dir = new DirectoryInfo(Configuracao.DiretoriosAplicacao.DirEnvio);

            foreach (var item in dir.GetFiles("*ENV.*"))
            {
                try
                {
                    var xmlLote = XDocument.Load(item.FullName, LoadOptions.PreserveWhitespace);
                    var nota = UtilGeradorArquivo.ObterNumeroNotaNomeArquivo(item.Name);

                    // DisableFormatting serializes the document without added indentation, sending
                    // the whitespace kept by PreserveWhitespace as it was loaded.
                    var retorno = EnvioLoteRps.EnviarLoteRps(nota, xmlLote.ToString(SaveOptions.DisableFormatting));
                    this.SalvarArquivo(retorno);
                    // SalvarArquivo logs its own failures, so the file is moved even when saving
                    // the response failed.
                    this.MoverArquivo(item.FullName, item.Name);

                    // The pause happens only after a successful send; a failed file moves straight
                    // on to the next one.
                    Thread.Sleep(Configuracao.ConfigWebService.TempoResposta * 1000);
                }
                catch (Exception ex)
                {
                    try
                    {
                        var arquivo = new EstruturaArquivoDto()
                        {
                            Mensagem = string.Format("Erro ao enviar lotes pendentes {0}-{1}", ex.Message, ex.StackTrace),
                            Numero = UtilGeradorArquivo.ObterNumeroNotaNomeArquivo(item.Name),
                            Status = StatusNota.Erro
                        };
                        // When the failure happens before the move, the file is still in the send
                        // folder and the next pass sends it again.
                        UtilGeradorArquivo.SalvarArquivo(Configuracao.DiretoriosAplicacao.DirValidacaoErro, arquivo);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Skipped when no handler is subscribed.
            if (this.OnEnvioCompleted != null)
            {
                this.OnEnvioCompleted();
            }
        }

        private static EstruturaArquivoDto ObterNotaDto(string pathArquivo)
        {
            return UtilGeradorArquivo.LerDadosArquivo(XDocument.Load(pathArquivo)
                .ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// An existing file with the same name in the return folder is deleted first because
        /// File.Move does not overwrite; errors from that delete are ignored. Nothing happens when
        /// the source no longer exists.
        /// </summary>
        private void MoverArquivo(string caminhoArquivo, string nomeArquivo)
        {
            if (File.Exists(caminhoArquivo))
            {
                var novoArquivo = string.Format(@"{0}\{1}", Configuracao.DiretoriosAplicacao.DirRetorno, nomeArquivo);

                try
                {
                    File.Delete(novoArquivo);
                }
                catch { }

                File.Move(caminhoArquivo, novoArquivo);
            }
        }

        /// <summary>
        /// Maps the send response onto a file DTO with status Erro when the response is flagged and
        /// EnviadaProcessamento otherwise, and always saves it in the return folder. Failures are
        /// logged with the date in dd/MM/yyyy form.
        /// </summary>
        private void SalvarArquivo(RetornoEnvioLoteRpsDto retornoEnvioLoteRps)
        {
            try
            {
                var dir = Configuracao.DiretoriosAplicacao.DirRetorno;
                var notaDto = new EstruturaArquivoDto
                {
                    Numero = retornoEnvioLoteRps.NumeroNota,
                    NumeroProtocolo = retornoEnvioLoteRps.Protocolo,
                    Mensagem = retornoEnvioLoteRps.MensagemRetorno,
                    XmlRetorno = retornoEnvioLoteRps.XmlRetorno,
                    Status = (retornoEnvioLoteRps.Erro) ? StatusNota.Erro : StatusNota.EnviadaProcessamento
                };
                UtilGeradorArquivo.SalvarArquivo(dir, notaDto);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Data: {0} " + "Erro ao salvar arquivo retorno - EnvioLote: {1}" + Environment.NewLine + "StackTrace:{2}", DateTime.Now.ToString("dd/MM/yyyy"), ex.Message, ex.StackTrace);
                GravadorLog.GravarLog(msg);
            }
        }

        /// <summary>
        /// Reads the taker's e-mail from XmlRetorno first. RsNet systems back up the note, save the
        /// file to the return folder and send the e-mail when configured. Other systems save to the
        /// treatment folder and then call SalvarNotaImpressao. There is no catch here, so
        /// exceptions reach the caller.
        /// </summary>
        public void SalvarArquivoTratamento(EstruturaArquivoDto arquivoNota)
        {
            //Ler o Email do tomador
            NotaPesquisaDto nota = LayoutGinfes.ObterDadosNota(arquivoNota.XmlRetorno, string.Empty);
            arquivoNota.EmailTomador = nota.EmailTomador;

            if (Configuracao.ConfigSistema.Tipo == Modelo.Dto.Sistema.TipoSistema.RsNet)
            {
                //Salvar backup do arquivo local a serem excluídos depois
                SalvarBackupNota(arquivoNota);

                //Salvar arquivo retorno no servidor
                UtilGeradorArquivo.SalvarArquivoTratamento(Configuracao.DiretoriosAplicacao.DirRetorno, arquivoNota);
            }
            else
            {
                UtilGeradorArquivo.SalvarArquivoTratamento(Configuracao.DiretoriosAplicacao.DirTratamento, arquivoNota);
                this.SalvarNotaImpressao(arquivoNota);
            }

            if (Configuracao.ConfigSistema.Tipo == Modelo.Dto.Sistema.TipoSistema.RsNet && Configuracao.ConfigImpressao.EnviarEmail)
            {
                EnvioEmail.EnviarEmail(Configuracao.ConfigImpressao.ConfigEmail, arquivoNota, Configuracao.ConfigSistema.NomeEmpresa, null);
            }
        }

        /// <summary>
        /// Chooses the number to query from ModoGeracaoRps: NumDocumento uses NumeroNota,
        /// CodControle uses CodControle, and any other mode uses NumeroRpsGerado. Example:
        /// NumeroRpsGerado 0 with NumeroNota 42 queries 42 and writes 42 back into NumeroRpsGerado.
        /// The returned DTO carries the queried number.
        /// </summary>
        public EstruturaArquivoDto ConsultarNotaRps(NotaPesquisaDto nota)
        {
            try
            {
                var protocolo = string.Empty;
                int numero = 0;
                switch (Configuracao.ConfigSistema.ModoGeracaoRps)
                {
                    case Modelo.Dto.Sistema.TipoGeracaoRps.NumDocumento:
                        numero = nota.NumeroNota;
                        break;
                    case Modelo.Dto.Sistema.TipoGeracaoRps.CodControle:
                        numero = nota.CodControle;
                        break;
                    default:
                        nota.NumeroRpsGerado = (nota.NumeroRpsGerado == 0) ? nota.NumeroNota : nota.NumeroRpsGerado;
                        numero = nota.NumeroRpsGerado;
                        break;
                }
                var respostaConsulta = FabricaConsulta.NovaConsultaNFseRps(
                    Configuracao.ConfigWebService.TipoAmbiente, 
                    Configuracao.ConfigWebService.Tipo, 
                    Configuracao.Emitente.CnpjPrestador, 
                    Configuracao.Emitente.InscricaoMunicipal, 
                    numero, 
                    nota.Serie,
                    "1",
                    Configuracao.ConfigWebService.Url, 
                    Configuracao.ConfigWebService.TimeOut, 
                    Configuracao.Certificado, 
                    Configuracao.ConfigProxy).ConsultarNFse();

                var arquivoDto = FabricaArquivoDto.NovoArquivoDto(numero.ToString(), protocolo);

                // Checked separately from Erro, so one response can both mark the note cancelled
                // and mark it sent.
                if (respostaConsulta.NotaCancelada)
                {
                    this.ProcessadorRps.AtualizarNotaCancelada(nota);
                }

                if (!respostaConsulta.Erro)
                {
                    arquivoDto.XmlRetorno = respostaConsulta.XmlNotas;
                    arquivoDto.Status = StatusNota.Autorizada;
                    this.ProcessadorRps.AtualizarNotaEnviada(nota);
                }
                else
                {
                    // Status is not set here, so ConsultaRpsIXVINIA50 treats an error response as
                    // not authorized and answers with this message.
                    arquivoDto.Mensagem = respostaConsulta.MensagemRetorno;
                }

                return arquivoDto;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar a nota rps. {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        /// <summary>
        /// Queries by note number as text and builds the same DTO shape as ConsultarNotaRps, but
        /// makes no processor updates. Failures are wrapped in ApplicationException with the same
        /// message text as ConsultarNotaRps.
        /// </summary>
        public EstruturaArquivoDto ConsultaNotaPorNumero(NotaPesquisaDto nota)
        {
            try
            {
                var protocolo = string.Empty;
                var respostaConsulta = FabricaConsulta.NovaConsultaNFse(
                        Configuracao.ConfigWebService.TipoAmbiente,
                        Configuracao.ConfigWebService.Tipo,
                        Configuracao.Emitente.CnpjPrestador,
                        Configuracao.Emitente.InscricaoMunicipal,
                        Configuracao.ConfigWebService.Url,
                        Configuracao.Certificado,
                        Configuracao.ConfigWebService.TimeOut,
                        Configuracao.ConfigProxy).
                        ConsultarNFse(nota.NumeroNota.ToString());

                var arquivoDto = FabricaArquivoDto.NovoArquivoDto(nota.NumeroNota.ToString(), protocolo);
                if (!respostaConsulta.Erro)
                {
                    arquivoDto.XmlRetorno = respostaConsulta.XmlNotas;
                    arquivoDto.Status = StatusNota.Autorizada;
                }
                else
                {
                    arquivoDto.Mensagem = respostaConsulta.MensagemRetorno;
                }

                return arquivoDto;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar a nota rps. {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }
    }
}
