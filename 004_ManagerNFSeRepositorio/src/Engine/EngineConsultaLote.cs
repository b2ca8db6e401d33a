/*
 * Queries the NFS-e web service for a batch's result or status and turns the answers into files.
 * The query objects come from FabricaConsulta, built from the shared Configuracao. ConsultarLote
 * runs the result query and passes the response to SalvarArquivo. SalvarArquivo writes one file
 * per returned note; on RsNet systems it also backs up the note, sends the e-mail and deletes
 * related files. Most IXVINIA50 handlers load a request XML from a FileInfo, gather values into a
 * dictionary and may save them as a response XML in the return folder; EnviarEmailIXVINIA50 only
 * sends an e-mail. The handlers log their failures and write no response, while the query methods
 * wrap failures in ApplicationException.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;
    using Modelo;
    using Modelo.Dto;
    using static Modelo.Dto.Sistema;
    using Modelo.Entidades;
    using Ixvinia2003;
    using Sefaz.Fabrica;

    /// <summary>
    /// Queries batch status and batch results, and answers the request files dropped for IXVINIA50
    /// with _RET.XML files in the return folder.
    /// </summary>
    public class EngineConsultaLote : Engine
    {
        /// <summary>
        /// Holds the processor passed to the constructor. SalvarArquivo uses it to delete return
        /// files for each note on RsNet systems, and ConsultaRpsIXVINIA50 passes it to the
        /// EngineEnvioLote it creates.
        /// </summary>
        public IProcessadorRps ProcessadorRps { get; set; }

        /// <summary>
        /// Passes the processor to the base Engine and also keeps its own reference in
        /// ProcessadorRps.
        /// </summary>
        public EngineConsultaLote(IProcessadorRps processadorRps)
            : base(processadorRps)
        {
            this.ProcessadorRps = processadorRps;
        }

        /// <summary>
        /// Uses the configured provider CNPJ and municipal registration, queries the batch
        /// identified by numeroProtocolo, and writes the outcome through SalvarArquivo. It returns
        /// true when the response's Erro flag is false. SalvarArquivo logs its own failures instead
        /// of throwing, so a failed file write does not change the returned value.
        /// </summary>
        public bool ConsultarLote(string numeroNota, string numeroProtocolo)
        {
            try
            {
                var dadosconsulta = new DadosConsultaDto
                {
                    CnpjPrestador = Configuracao.Emitente.CnpjPrestador,
                    NumeroNota = numeroNota,
                    NumeroProtocolo = numeroProtocolo
                };

                var retornoConsultaLoteRps = FabricaConsulta.NovaConsultaLoteRps(
                    Configuracao.ConfigWebService.TipoAmbiente,
                    Configuracao.ConfigWebService.Tipo,
                    dadosconsulta.CnpjPrestador,
                    Configuracao.Emitente.InscricaoMunicipal,
                    dadosconsulta.NumeroProtocolo,
                    Configuracao.ConfigWebService.Url,
                    Configuracao.Certificado,
                    Configuracao.ConfigWebService.TimeOut,
                    Configuracao.ConfigProxy).ConsultaLote();
                // Runs for error responses too: SalvarArquivo then writes a single error file
                // instead of note files.
                this.SalvarArquivo(dadosconsulta, retornoConsultaLoteRps);

                return !retornoConsultaLoteRps.Erro;
            }
            catch (Exception ex)
            {
                // The original exception is not attached as InnerException. Its message, a newline
                // and its stack trace are folded into the new message text.
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar o lote: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        /// <summary>
        /// Unlike ConsultarLote, this uses the CNPJ and municipal registration passed in. Only
        /// those two and the lote's protocol reach the status query; lote.Numero is carried in the
        /// DTO but not sent. The method updates lote.Status in place and returns the service's
        /// message text.
        /// </summary>
        public string ConsultarSituacaoLote(string cnpjPrestador, string inscricaoMunicipal, EstruturaArquivoDto lote)
        {
            try
            {
                var dadosconsulta = new DadosConsultaDto
                {
                    CnpjPrestador = cnpjPrestador,
                    NumeroNota = lote.Numero,
                    NumeroProtocolo = lote.NumeroProtocolo
                };
                               
                var retorno = FabricaConsulta.NovaConsultaStatusLoteRps(
                    Configuracao.ConfigWebService.TipoAmbiente,
                    Configuracao.ConfigWebService.Tipo,
                    dadosconsulta.CnpjPrestador,
                    inscricaoMunicipal,
                    dadosconsulta.NumeroProtocolo,
                    Configuracao.ConfigWebService.Url,
                    Configuracao.Certificado,
                    Configuracao.ConfigWebService.TimeOut,
                    Configuracao.ConfigProxy).ConsultarStatus();

                lote.Status = (retorno.Situacao == Sefaz.RetornoConsultarStatusLoteDto.SituacaoLote.ProcessadoComErro) ? StatusNota.ProcessadaComErro : (retorno.Situacao == Sefaz.RetornoConsultarStatusLoteDto.SituacaoLote.ProcessadoComErro) ? StatusNota.Erro : StatusNota.EnviadaProcessamento;
                // The message is returned whatever the batch situation is, so callers must read
                // lote.Status to know the outcome.
                return retorno.MensagemRetorno;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar o lote: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        /// <summary>
        /// Runs the same status query as the overload above, but changes no status and only returns
        /// the message text. ConsultaLoteIXVINIA50 calls this overload with the configured CNPJ and
        /// municipal registration.
        /// </summary>
        public string ConsultarSituacaoLote(string cnpjPrestador, string inscricaoMunicipal, string numeroNota, string protocolo)
        {
            try
            {
                var dadosconsulta = new DadosConsultaDto
                {
                    CnpjPrestador = cnpjPrestador,
                    NumeroNota = numeroNota,
                    NumeroProtocolo = protocolo
                };

                var retorno = FabricaConsulta.NovaConsultaStatusLoteRps(
                    Configuracao.ConfigWebService.TipoAmbiente,
                    Configuracao.ConfigWebService.Tipo,
                    dadosconsulta.CnpjPrestador,
                    inscricaoMunicipal,
                    dadosconsulta.NumeroProtocolo,
                    Configuracao.ConfigWebService.Url,
                    Configuracao.Certificado,
                    Configuracao.ConfigWebService.TimeOut,
                    Configuracao.ConfigProxy).ConsultarStatus();

                return retorno.MensagemRetorno;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar o lote: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }
       
        /// <summary>
        /// An error response produces one file with status ProcessadaComErro. It is saved to the
        /// return folder on RsNet systems and to the validation-error folder otherwise. A
        /// successful response produces one Autorizada file per XML in XmlNotas. An empty XmlNotas
        /// writes nothing and deletes nothing.
        /// </summary>
        private void SalvarArquivo(DadosConsultaDto dadosConsulta, Sefaz.RetornoConsultaLoteRpsDto retornoConsultaLoteRps)
        {
            try
            {
                //Tratar retorno
                if (retornoConsultaLoteRps.Erro)
                {
                    var arquivoDto = FabricaArquivoDto.NovoArquivoDto(dadosConsulta.NumeroNota, retornoConsultaLoteRps.MensagemRetorno);
                    arquivoDto.Status = StatusNota.ProcessadaComErro;
                    UtilGeradorArquivo.SalvarArquivo(Configuracao.ConfigSistema.Tipo == TipoSistema.RsNet ? Configuracao.DiretoriosAplicacao.DirRetorno : Configuracao.DiretoriosAplicacao.DirValidacaoErro, arquivoDto);
                }
                else
                {
                    // With several notes, each file is named by the number parsed from its own
                    // XML; with exactly one, the number that was requested is used. Example: a
                    // query for note 10 that returns notes 10 and 11 produces files for 10 and 11,
                    // then deletes files matching "10_*".
                    bool possuiMultiplasNFSeRetornadas = retornoConsultaLoteRps.XmlNotas.Count > 1;
                    foreach (var item in retornoConsultaLoteRps.XmlNotas)
                    {
                        EstruturaArquivoDto arquivoDto = null;
                        if (possuiMultiplasNFSeRetornadas)
                        {
                            arquivoDto = FabricaArquivoDto.NovoArquivoDto(LerNumeroNota(item).ToString(), retornoConsultaLoteRps.MensagemRetorno);
                        }
                        else
                        {
                            arquivoDto = FabricaArquivoDto.NovoArquivoDto(dadosConsulta.NumeroNota, retornoConsultaLoteRps.MensagemRetorno);
                        }
                        //Ler o Email do tomador
                        string emailTomador = LerEmailTomador(item);

                        arquivoDto.NumeroProtocolo = dadosConsulta.NumeroProtocolo;
                        arquivoDto.XmlRetorno = item;
                        arquivoDto.Status = StatusNota.Autorizada;
                        arquivoDto.EmailTomador = emailTomador;

                        // Runs for every note on both system types, before the treatment file is
                        // saved.
                        SalvarNotaImpressao(arquivoDto);

                        // RsNet systems save the treatment file to the return folder; other system
                        // types save it to the treatment folder.
                        if (Configuracao.ConfigSistema.Tipo == TipoSistema.RsNet)
                        {
                            UtilGeradorArquivo.SalvarArquivoTratamento(Configuracao.DiretoriosAplicacao.DirRetorno,
                                                                       arquivoDto);
                        }
                        else
                        {
                            UtilGeradorArquivo.SalvarArquivoTratamento(Configuracao.DiretoriosAplicacao.DirTratamento,
                                                                       arquivoDto);
                        }

                        // Backup, e-mail and return-file deletion happen only on RsNet systems.
                        if (Configuracao.ConfigSistema.Tipo == TipoSistema.RsNet)
                        {
                            if (Configuracao.ConfigImpressao.EnviarEmail)
                            {
                                // SalvarBackupNota's return value becomes the XML path used for
                                // the e-mail; the PDF and boleto paths are derived from the same
                                // DTO.
                                arquivoDto.NomeArquivoXml = SalvarBackupNota(arquivoDto);
                                arquivoDto.NomeArquivoPdf = ObterNomeArquivoPdf(arquivoDto);
                                arquivoDto.NomeArquivoPdfBoleto = ObterNomeArquivoBoleto(arquivoDto);
                            }

                            if (Configuracao.ConfigImpressao.EnviarEmail)
                            {
                                // If the PDF path does not exist on disk, it is cleared before the
                                // e-mail is sent.
                                if (!File.Exists(arquivoDto.NomeArquivoPdf))
                                {
                                    arquivoDto.NomeArquivoPdf = string.Empty;
                                }

                                // The RsNet processor has no contacts, so the addresses come from the note.
                                EnvioEmail.EnviarEmail(Configuracao.ConfigImpressao.ConfigEmail, arquivoDto, Configuracao.ConfigSistema.NomeEmpresa, null);
                            }

                            // Runs on RsNet whether or not an e-mail was sent. It uses the number
                            // parsed from this note's XML, not the requested number.
                            this.ProcessadorRps.DeletarArquivosRetornos(LerNumeroNota(item).ToString());
                        }
                    }                   

                    //Deletar arquivos relacionados a nota consultada
                    if (possuiMultiplasNFSeRetornadas)
                    {
                        // Runs only when more than one note came back, and uses the requested
                        // number, so files named after that number anywhere under the root folder
                        // are removed.
                        this.DeletarArquivosNota(dadosConsulta.NumeroNota);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. A failure partway through the loop
                // leaves later notes unwritten, and ConsultarLote still returns its result from
                // the Erro flag.
                string msg = string.Format("Erro ao salvar arquivo retorno - Consulta Lote: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                GravadorLog.GravarLog(msg);
            }
        }

        /// <summary>
        /// Searches the root folder and all subfolders for names matching "{nota}_*". Example: nota
        /// "10" matches "10_RET.XML" but not "100_RET.XML". Each failed delete is logged and the
        /// loop continues. Failures while logging are ignored.
        /// </summary>
        private void DeletarArquivosNota(string nota)
        {
            try
            {
                string[] arquivos = Directory.GetFiles(Configuracao.DiretoriosAplicacao.DirRoot, string.Format("{0}_*", nota), SearchOption.AllDirectories);
                foreach (var arquivo in arquivos)
	            {
                    // Skips paths that no longer exist when their turn comes in the loop.
                    if (File.Exists(arquivo))
                    {
                        try
                        {
                            File.Delete(arquivo);
                        }
                        catch (Exception ex)
                        {
                           string msg = string.Format("Erro ao deletar arquivos da nota: {0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                           try
                           {
                               GravadorLog.GravarLog(msg);
                           }
                           catch (Exception)
                           {
                           }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Reached when the search itself throws, for example when the root folder does not
                // exist. No file is deleted in that case.
                string msg = string.Format("Ocorreram problemas ao deletar arquivos da nota. Erro ao buscar os arquivos: {0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                try
                {
                    GravadorLog.GravarLog(msg);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Parses the note XML through LayoutGinfes.ObterDadosNota with an empty second argument
        /// and returns only the note number.
        /// </summary>
        private static int LerNumeroNota(string xml)
        {
            NotaPesquisaDto nota = LayoutGinfes.ObterDadosNota(xml, string.Empty);
            return nota.NumeroNota;
        }

        /// <summary>
        /// Runs the same ObterDadosNota parse as LerNumeroNota but returns the taker's e-mail, so
        /// each note XML is parsed once per helper call.
        /// </summary>
        private static string LerEmailTomador(string xml)
        {
            NotaPesquisaDto nota = LayoutGinfes.ObterDadosNota(xml, string.Empty);
            return nota.EmailTomador;
        }

        //Request via IXVINIA50
        public void ConsultaLoteIXVINIA50(FileInfo arquivo)
        {
            // Reads NumeroNota and Protocolo from the request root and runs the status query with
            // the configured CNPJ and municipal registration. The resulting Mensagem is saved as
            // "{NumeroNota}_RET.XML" in the return folder. Example: NumeroNota "123" produces
            // "123_RET.XML".
            try
            {
                XDocument xmlIxvinia50 = XDocument.Load(arquivo.FullName, LoadOptions.PreserveWhitespace);

                // If either element is missing, Element returns null and reading Value throws
                // NullReferenceException. The outer catch then logs it and no response file is
                // written.
                string numeroNota = xmlIxvinia50.Root.Element("NumeroNota").Value;
                string protocolo = xmlIxvinia50.Root.Element("Protocolo").Value;

                try
                {
                    // CR and LF become spaces, and only ç and ã are replaced; other accented
                    // letters stay. Example: "Lote\r\nnão" becomes "Lote  nao".
                    var mensagemRetorno = (ConsultarSituacaoLote(Configuracao.Emitente.CnpjPrestador, Configuracao.Emitente.InscricaoMunicipal, numeroNota, protocolo)).Replace('\r', ' ').Replace('\n', ' ').Replace('ç', 'c').Replace('ã', 'a');
                    // An empty message writes no response file.
                    if (mensagemRetorno != string.Empty)
                    {
                        Dictionary<string, string> listaDados = new Dictionary<string, string> { { "Mensagem", mensagemRetorno } };

                        string ixvinia50RetLote = UtilGeradorArquivo.GerarRetornoIXVINIA50(listaDados);
                        string nomeArquivoRetorno = string.Format("{0}_RET.XML", numeroNota);

                        UtilGeradorArquivo.SalvarRetornoIXVINIA50(Configuracao.DiretoriosAplicacao.DirRetorno, ixvinia50RetLote, nomeArquivoRetorno);
                    }
                }
                catch (Exception ex)
                {
                    // Passes the failure to the outer catch, which logs it.
                    throw ex;
                }                
            
            }
            catch (Exception ex)//ERRO GERAL -- NÃO SERÁ RESPONDIDO
            {
                // Only logs the failure; the request gets no _RET file. Failures while logging are
                // swallowed.
                string msgErro = string.Format("{0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);

                try
                {
                    GravadorLog.GravarLog(msgErro);
                }
                catch (Exception exLog)
                {
                }
            }
        }

        /// <summary>
        /// Each of DataValidade, Ambiente and TipoRegimeTributacao whose text is exactly "SIM" adds
        /// one entry; the match is case-sensitive. Ambiente and regime are written as their enum's
        /// integer values. The response is saved even when no entry was added. Example: a request
        /// with only Ambiente "SIM" returns a single Ambiente entry.
        /// </summary>
        public void GeraDadosCertificado(FileInfo arquivo)
        {
            try
            {
                XDocument xmlIxvinia50 = XDocument.Load(arquivo.FullName, LoadOptions.PreserveWhitespace);

                string dataValidade = xmlIxvinia50.Root.Element("DataValidade").Value;
                string ambiente = xmlIxvinia50.Root.Element("Ambiente").Value;
                string tipoRegimeTributacao = xmlIxvinia50.Root.Element("TipoRegimeTributacao").Value;

                Dictionary<string, string> listaDados = new Dictionary<string, string>();
                
                // These configuration values are read before the inner try. A failure here goes
                // straight to the outer catch and is logged.
                var validadeCert = Configuracao.ObterDataValidadeCertificado();
                var tipoAmbiente = (int)Configuracao.ConfigWebService.TipoAmbiente;
                var tipoRegime = (int)Configuracao.Emitente.TipoRegimeTributacao;

                try
                {
                    if (dataValidade == "SIM")
                    {
                        listaDados.Add("DataValidade", validadeCert.ToString());
                    }

                    if (ambiente == "SIM")
                    {
                        listaDados.Add("Ambiente", tipoAmbiente.ToString());
                    }

                    if (tipoRegimeTributacao == "SIM")
                    {
                        listaDados.Add("TipoRegimeTributacao", tipoRegime.ToString());
                    }

                    string ixvinia50RetLote = UtilGeradorArquivo.GerarRetornoIXVINIA50(listaDados);
                    // The response name is fixed and does not depend on the request file's name.
                    UtilGeradorArquivo.SalvarRetornoIXVINIA50(Configuracao.DiretoriosAplicacao.DirRetorno, ixvinia50RetLote, "DADOS_RET.XML");
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)//ERRO GERAL -- NÃO SERÁ RESPONDIDO
            {
                string msgErro = string.Format("{0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);

                try
                {
                    GravadorLog.GravarLog(msgErro);
                }
                catch (Exception exLog)
                {
                }
            }
        }

        /// <summary>
        /// Reads NumeroRps and SerieRps from the request and queries that RPS through a new
        /// EngineEnvioLote. A note that is not authorized is answered with "{name}_RET.XML"
        /// carrying StatusNota and Mensagem. An authorized note gets no response file; it is saved
        /// as a treatment file instead.
        /// </summary>
        public void ConsultaRpsIXVINIA50(FileInfo arquivo)
        {
            try
            {
                XDocument xmlIxvinia50 = XDocument.Load(arquivo.FullName, LoadOptions.PreserveWhitespace);

                // The response file is named by the number taken from the request's file name,
                // which need not equal NumeroRps inside the XML.
                string nomeArquivo = UtilGeradorArquivo.ObterNumeroNotaNomeArquivo(arquivo.Name);
                string numeroNota = xmlIxvinia50.Root.Element("NumeroRps").Value;
                string serie = xmlIxvinia50.Root.Element("SerieRps").Value;

                NotaPesquisaDto nota = new NotaPesquisaDto();
                // Convert.ToInt32 throws FormatException on non-numeric text, and the outer catch
                // logs it.
                nota.NumeroNota = (numeroNota != null) ? Convert.ToInt32(numeroNota) : 0;
                nota.Serie = serie;

                // The EngineEnvioLote constructor builds its own send client from configuration,
                // an EngineConsultaLote and an unstarted monitoring thread. Only ConsultarNotaRps
                // and SalvarArquivoTratamento are used here.
                EngineEnvioLote retornoRpsTratamento = new EngineEnvioLote(this.ProcessadorRps);
                var arquivoRpsTratamento = retornoRpsTratamento.ConsultarNotaRps(nota);
                

                if (arquivoRpsTratamento.Status != StatusNota.Autorizada)
                {
                    
                    Dictionary<string, string> listaDados = new Dictionary<string, string>();
                    StatusNota StatusNota = arquivoRpsTratamento.Status;
                    string msgTrat = arquivoRpsTratamento.Mensagem;

                    // Enum ToString writes the status name, not its numeric value.
                    listaDados.Add("StatusNota", StatusNota.ToString());
                    listaDados.Add("Mensagem", msgTrat.ToString());

                    string ixvinia50RetLote = UtilGeradorArquivo.GerarRetornoIXVINIA50(listaDados);
                    string nomeArquivoRetorno = string.Format("{0}_RET.XML", nomeArquivo);

                    UtilGeradorArquivo.SalvarRetornoIXVINIA50(Configuracao.DiretoriosAplicacao.DirRetorno, ixvinia50RetLote, nomeArquivoRetorno);
                }
                else
                {
                    // SalvarArquivoTratamento has no catch of its own, so its failures reach the
                    // outer catch here and are logged.
                    retornoRpsTratamento.SalvarArquivoTratamento(arquivoRpsTratamento);
                }

            }
            catch (Exception ex)//ERRO GERAL -- NÃO SERÁ RESPONDIDO
            {
                string msgErro = string.Format("{0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);

                try
                {
                    GravadorLog.GravarLog(msgErro);
                }
                catch (Exception exLog)
                {
                }
            }
        }

        /// <summary>
        /// Builds the XML and PDF paths from NumeroNota and ChaveAcesso and e-mails them to
        /// EmailTomador. Example: number 55 with key K uses "55_K.xml" in the backup folder. No
        /// response file is written, and failures are only logged.
        /// </summary>
        public void EnviarEmailIXVINIA50(FileInfo arquivo)
        {
            try
            {
                EstruturaArquivoDto arquivoEnvEmail = new EstruturaArquivoDto();

                XDocument xmlIxvinia50 = XDocument.Load(arquivo.FullName, LoadOptions.PreserveWhitespace);

                string chaveAcesso = xmlIxvinia50.Root.Element("ChaveAcesso").Value;
                arquivoEnvEmail.Numero = xmlIxvinia50.Root.Element("NumeroNota").Value;
                arquivoEnvEmail.EmailTomador = xmlIxvinia50.Root.Element("EmailTomador").Value;
                // The XML path is in the backup folder as number_key.xml and the PDF path is in
                // the export folder as number_key.pdf; neither file is checked before sending.
                arquivoEnvEmail.NomeArquivoXml = string.Format(@"{0}\{1}_{2}.xml", Configuracao.DiretoriosAplicacao.DirBackup, arquivoEnvEmail.Numero, chaveAcesso);
                arquivoEnvEmail.NomeArquivoPdf = string.Format(@"{0}\{1}_{2}.pdf", Configuracao.ConfigImpressao.CaminhoArquivoExportacao, arquivoEnvEmail.Numero, chaveAcesso);



                // Passes null as the last argument, as SalvarArquivo does for RsNet e-mails.
                EnvioEmail.EnviarEmail(Configuracao.ConfigImpressao.ConfigEmail, arquivoEnvEmail, Configuracao.ConfigSistema.NomeEmpresa, null);
                

            }
            catch (Exception ex)//ERRO GERAL -- NÃO SERÁ RESPONDIDO
            {
                string msgErro = string.Format("{0}{1}StackTrace:{2}", ex.Message, Environment.NewLine, ex.StackTrace);

                try
                {
                    GravadorLog.GravarLog(msgErro);
                }
                catch (Exception exLog)
                {
                }
            }
        }

    }
}
