/*
 * Cancels an issued service invoice and queries its status through web-service clients that
 * factories build from the application configuration. Any failure is logged, and its text is
 * returned instead of thrown. A successful cancellation is then recorded through the processor.
 * Queries by RPS and saving for handling are passed to a new EngineEnvioLote built on the same
 * processor, so both engines work with that processor and its configuration.
 */
using System;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using ManagerNFSe.Sefaz.Fabrica;
using ManagerNFSe.Modelo;
using ManagerNFSe.Sefaz;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Repositorio.Engine
{
    public class EngineCancelamento : Engine
    {
        public ICancelamentoNFse Cancelamento { get; set; }
        /// <summary>
        /// Hides the base property with new. The constructor sets both this property and the base
        /// one to the same processor, so the base code and this class agree unless one of them is
        /// reassigned later.
        /// </summary>
        public new IProcessadorRps ProcessadorRps { get; set; }

        public EngineCancelamento(IProcessadorRps processadorRps)
            : base(processadorRps)
        {
            ProcessadorRps = processadorRps;
        }

        /// <summary>
        /// Builds a fresh cancellation client on each call, sends the invoice number as text, and
        /// returns the service's message whether or not the request succeeded. Only on success is
        /// the processor told to mark the note as cancelled, so a rejected request leaves the local
        /// record unchanged.
        /// </summary>
        public string CancelarNFse(Modelo.Dto.NotaPesquisaDto nota)
        {
            try
            {
                var cancelamentoNfse = FabricaCancelamento.NovoCancelamentoNFse(Configuracao.ConfigWebService.TipoAmbiente,
                                                                                Configuracao.ConfigWebService.Tipo,
                                                                                Configuracao.Emitente.CnpjPrestador,
                                                                                Configuracao.Emitente.InscricaoMunicipal,
                                                                                Configuracao.Certificado,
                                                                                Configuracao.ConfigWebService.Url,
                                                                                Configuracao.ConfigWebService.TimeOut);

                var retorno = cancelamentoNfse.CancelarNFse(nota.NumeroNotaServico.ToString());

                if (retorno.Sucesso)
                {
                    ProcessadorRps.AtualizarNotaCancelada(nota);
                }

                return retorno.MensagemRetorno;
            }
            catch (Exception exc)
            {
                // Any exception from building the client, from the call or from the local update
                // is logged with a dd/MM/yyyy HH:mm:ss timestamp, the message and the stack trace.
                // That same text is returned, so the caller always gets a string back.
                var mensagemErro = String.Format("Data: {0} Erro ao cancelar nfse {1}{2}{3}",
                    DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), exc.Message, Environment.NewLine, exc.StackTrace);
                GravadorLog.GravarLog(mensagemErro);

                return mensagemErro;
            }
        }

        /// <summary>
        /// Queries the status of one invoice number. Unlike the cancellation client, this one also
        /// receives the proxy settings. Errors are logged and returned as text in the same way as
        /// in CancelarNFse.
        /// </summary>
        public string ConsultarSituacaoNota(String numeroNfse)
        {
            try
            {
                var consultaNfse = FabricaConsulta.NovaConsultaSituacaoNFse(Configuracao.ConfigWebService.TipoAmbiente,
                                                                            Configuracao.ConfigWebService.Tipo,
                                                                            Configuracao.Emitente.CnpjPrestador,
                                                                            Configuracao.Emitente.InscricaoMunicipal,                                                                                                        
                                                                            numeroNfse,
                                                                            Configuracao.ConfigWebService.Url,
                                                                            Configuracao.ConfigWebService.TimeOut,
                                                                            Configuracao.Certificado,
                                                                            Configuracao.ConfigProxy);

                return consultaNfse.ConsultarNFse().MensagemRetorno;
            }
            catch (Exception exc)
            {
                var mensagemErro = String.Format("Data: {0} Erro ao consultar status nfse {1}{2}{3}",
                    DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), exc.Message, Environment.NewLine, exc.StackTrace);
                GravadorLog.GravarLog(mensagemErro);

                return mensagemErro;
            }
        }

        /// <summary>
        /// Delegates to a new EngineEnvioLote on the same processor and uses nothing from this
        /// instance except that processor.
        /// </summary>
        public EstruturaArquivoDto ConsultarSituacaoRps(Modelo.Dto.NotaPesquisaDto nota)
        {
            var engineEnvioLote = new EngineEnvioLote(ProcessadorRps);
            return engineEnvioLote.ConsultarNotaRps(nota);
        }

        /// <summary>
        /// Writes the print copy of the XML first and then passes the file to EngineEnvioLote. If
        /// the write throws, the handling step does not run.
        /// </summary>
        public void SalvarArquivoTratamento(EstruturaArquivoDto arquivoNota)
        {
            var engineEnvioLote = new EngineEnvioLote(ProcessadorRps);
            var nomeArquivoImpressao = SalvarNotaImpressao(arquivoNota);
            engineEnvioLote.SalvarArquivoTratamento(arquivoNota);
        }
    }
}
