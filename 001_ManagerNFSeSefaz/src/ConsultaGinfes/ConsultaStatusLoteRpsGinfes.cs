/*
 * Asks a GINFES web service for the processing status of a submitted RPS batch, identified by its
 * protocol number, and returns a RetornoConsultarStatusLoteDto. ConsultarStatus builds the header
 * and calls ConsultaWebService. That method sends the signed body from MensagemXml, keeps the raw
 * reply in XmlRetornoConsulta and parses it through ObterRetornoConsultaStatusLoteRps. It then
 * rewrites the DTO's MensagemRetorno into a display summary. Configuration must be supplied first;
 * ConfigProxy is read without a null check, so it must be set before querying.
 */
using System;
using System.Xml.Linq;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.WebService;
using ManagerNFSe.Sefaz.Ginfes.Prod.WebService;
using WS = ManagerNFSe.Sefaz.Ginfes.WebService;

namespace ManagerNFSe.Sefaz.ConsultaGinfes
{
    public class ConsultaStatusLoteRpsGinfes : IConsultaStatusLoteRps
    {
        /// <summary>
        /// Raw reply of the last call, set by ConsultaWebService just before
        /// ObterRetornoConsultaStatusLoteRps parses it.
        /// </summary>
        private string XmlRetornoConsulta { get; set; }

        private System.Security.Cryptography.X509Certificates.X509Certificate2 Certificado { get; set; }

        private string UrlWebService { get; set; }

        private int TimeOut { get; set; }

        private string NumeroProtocolo { get; set; }

        private string CnpjPrestador { get; set; }

        private string InscricaoMunicipalPrestador { get; set; }

        private TipoOperacao TipoOperacao { get; set; }

        private Modelo.Dto.Proxy ConfigProxy;

        public ConsultaStatusLoteRpsGinfes()
        {
        }

        public ConsultaStatusLoteRpsGinfes(TipoOperacao tipoOperacao, string cnpjPrestador, string inscricaoMunicipalPrestador,
            string numeroProtocolo, string urlWebService, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
            int timeout, Modelo.Dto.Proxy configProxy)
        {
            TipoOperacao = tipoOperacao;
            Certificado = certificado;
            NumeroProtocolo = numeroProtocolo;
            CnpjPrestador = cnpjPrestador;
            InscricaoMunicipalPrestador = inscricaoMunicipalPrestador;
            UrlWebService = urlWebService;
            TimeOut = timeout;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Leaves TipoOperacao unchanged; only the full constructor sets it.
        /// </summary>
        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo,
            string urlWebService, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, int timeout, Modelo.Dto.Proxy configProxy)
        {
            Certificado = certificado;
            NumeroProtocolo = numeroProtocolo;
            CnpjPrestador = cnpjPrestador;
            InscricaoMunicipalPrestador = inscricaoMunicipalPrestador;
            UrlWebService = urlWebService;
            TimeOut = timeout;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Chooses the homologation client when TipoOperacao is Homologacao and the production
        /// client otherwise. Both branches set the timeout in milliseconds (TimeOut 30 gives
        /// 30000), optionally replace the URL and proxy, attach the certificate and parse the
        /// reply. Any exception, including signing and parsing errors, becomes an
        /// ApplicationException built from TratarMensagensErro.TratarExcecoes.
        /// </summary>
        private RetornoConsultarStatusLoteDto ConsultaWebService(string xmlCabecalho)
        {
            try
            {
                var mensagemRetorno = string.Empty;
                RetornoConsultarStatusLoteDto retornoConsulta = null;
                if (TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (var webService = new WS.ServiceGinfesImplService())
                    {
                        webService.Timeout = TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }
                        // The proxy address joins Dominio and Endereco with a dot, and local
                        // addresses bypass it. Credentials are added only when Usuario contains a
                        // non-whitespace character.
                        if (ConfigProxy.HabilitarProxy)
                        {
                            var credentialProxy = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credentialProxy;
                            }
                            webService.Proxy = proxy;
                        }
                        webService.ClientCertificates.Add(Certificado);
                        XmlRetornoConsulta = webService.ConsultarSituacaoLoteRpsV3(xmlCabecalho, this.MensagemXml());

                    }

                    retornoConsulta = this.ObterRetornoConsultaStatusLoteRps();
                }
                else
                {
                    // The unaliased ServiceGinfesImplService is the production client from the
                    // imported namespace, while WS names the homologation client.
                    using (var webService = new ServiceGinfesImplService())
                    {
                        webService.Timeout = TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }
                        if (ConfigProxy.HabilitarProxy)
                        {
                            var credentialProxy = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credentialProxy;
                            }
                            webService.Proxy = proxy;
                        }
                        webService.ClientCertificates.Add(Certificado);
                        XmlRetornoConsulta = webService.ConsultarSituacaoLoteRpsV3(xmlCabecalho, MensagemXml());
                    }
                    retornoConsulta = this.ObterRetornoConsultaStatusLoteRps();
                }
                // Replaces the parsed message. When Erro is set, the joined server messages follow
                // the "Situação do Lote:" heading. Otherwise a batch numbered 15 reads "Numero: 15
                // - Status: " plus the SituacaoLote enum name, and any parsed messages are
                // dropped.
                mensagemRetorno = string.Format("Situação do Lote:{0}{1}", Environment.NewLine, (retornoConsulta.Erro) ? retornoConsulta.MensagemRetorno : string.Format("Numero: {0} - Status: {1}", retornoConsulta.NumeroLote, retornoConsulta.Situacao));
                retornoConsulta.MensagemRetorno = mensagemRetorno;
                return retornoConsulta;
            }
            catch (Exception e)
            {
                throw new ApplicationException(TratarMensagensErro.TratarExcecoes(e));
            }
        }

        /// <summary>
        /// Uses the RecepcaoRps header. Errors from ConsultaWebService are wrapped a second time,
        /// so the final message holds the inner text, a newline and the stack trace.
        /// </summary>
        public RetornoConsultarStatusLoteDto ConsultarStatus()
        {
            var cabecalho = new Cabecalho(TipoWebService.RecepcaoRps).MensagemXml();
            try
            {
                return ConsultaWebService(cabecalho);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar o lote rps na Ginfes. {0}{1}{2}",
                    e.Message, Environment.NewLine, e.StackTrace));
            }
        }

        /// <summary>
        /// Reads NumeroLote and Situacao when present; each keeps its default when absent.
        /// </summary>
        private RetornoConsultarStatusLoteDto ObterRetornoConsultaStatusLoteRps()
        {
            var statusLoteDto = new RetornoConsultarStatusLoteDto();

            var xmldoc = XDocument.Parse(XmlRetornoConsulta).Root;
            if (xmldoc != null)
            {
                var numLote = xmldoc.Element(XName.Get("NumeroLote", "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_resposta_v03.xsd"));
                var situacaoLote = xmldoc.Element(XName.Get("Situacao", "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_resposta_v03.xsd"));

                if (numLote != null)
                    statusLoteDto.NumeroLote = numLote.Value;

                // Enum.Parse accepts a member name or a numeric string. "4" maps to value 4 even
                // when no member is defined for it, and other text throws ArgumentException.
                if (situacaoLote != null)
                    statusLoteDto.Situacao = (RetornoConsultarStatusLoteDto.SituacaoLote)Enum.Parse(typeof(RetornoConsultarStatusLoteDto.SituacaoLote), situacaoLote.Value);


                // Read independently of the fields above, so one reply can fill the number, the
                // status and the messages. The list is in the reply namespace, and a message
                // missing Codigo or Mensagem throws.
                if (xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_resposta_v03.xsd")) != null)
                {
                    var msgRetorno = xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    if (msgRetorno != null)
                    {
                        foreach (var xElement in msgRetorno)
                        {
                            statusLoteDto.MensagemRetorno += string.Format("{0}", xElement.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            statusLoteDto.MensagemRetorno += string.Format(" {0}", xElement.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            statusLoteDto.MensagemRetorno += string.Format(" {0} ", xElement.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd"))?.Value);
                        }
                    }
                }
            }
            return statusLoteDto;
        }

        /// <summary>
        /// Builds the ConsultarSituacaoLoteRpsEnvio body with the provider's CNPJ and municipal
        /// registration in the tipos namespace and the protocol number in the request namespace.
        /// Values are inserted without escaping, and the result is returned signed.
        /// </summary>
        private string MensagemXml()
        {
            var mensagem = new System.Text.StringBuilder();

            mensagem.AppendLine("<ConsultarSituacaoLoteRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\">");
            mensagem.AppendLine("<Prestador>");
            mensagem.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", CnpjPrestador));
            mensagem.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipalPrestador));
            mensagem.AppendLine("</Prestador>");
            mensagem.AppendLine(string.Format("<Protocolo>{0}</Protocolo>", NumeroProtocolo));
            mensagem.AppendLine("</ConsultarSituacaoLoteRpsEnvio>");

            return AssinarMensagem(mensagem.ToString());
        }

        /// <summary>
        /// A nonzero code from AssinarRps throws; codes 1 and 2 add a prefix about the certificate
        /// ahead of the signer's message.
        /// </summary>
        private string AssinarMensagem(string mensagemXml)
        {
            var assinatura = new AssinaturaXML("ConsultarSituacaoLoteRpsEnvio", Certificado);
            var mensagemErro = assinatura.AssinarRps(mensagemXml, string.Empty);
            if (mensagemErro != 0)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao assinar o xml, {0} {1}",
                    (mensagemErro == 1 || mensagemErro == 2) ? "problemas no certificado digital ou de acesso ao mesmo:" : "",
                    assinatura.mensagemResultado));
            }
            return assinatura.XMLStringAssinado;
        }
    }
}
