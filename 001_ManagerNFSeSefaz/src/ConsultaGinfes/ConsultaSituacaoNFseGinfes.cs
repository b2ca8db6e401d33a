/*
 * Queries a GINFES NFS-e web service for one note by its number and turns the reply into a
 * RetornoConsultaNFse. ConsultarNFse builds the header. ConsultaWebService sends it with the
 * signed body from MensagemXml and stores the raw reply in XmlRetorno.
 * ObterRetornoConsultaSituacao then reads that field into a message. The configuration fields must
 * be filled first, through the full constructor or SetarConfiguracao, because the request body,
 * the certificate and the timeout are all read from them; each call overwrites XmlRetorno.
 */
using System;
using System.Xml.Linq;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.WebService;
using ProdWS = ManagerNFSe.Sefaz.Ginfes.Prod.WebService;
using WS = ManagerNFSe.Sefaz.Ginfes.WebService;

namespace ManagerNFSe.Sefaz.ConsultaGinfes
{
    public class ConsultaSituacaoNFseGinfes : IConsultaSituacaoNFse
    {
        /// <summary>
        /// Raw XML reply of the last call, written by ConsultaWebService and read by
        /// ObterRetornoConsultaSituacao; it stays null until a call returns.
        /// </summary>
        private string XmlRetorno;
        private TipoOperacao TipoOperacao { get; set; }

        private string CnpjPrestador { get; set; }
        private string InscricaoMunicipal { get; set; }
        private string UrlWebService { get; set; }
        public string NameSpaceWebService { get; set; }
        private string NumeroNfse { get; set; }
        /// <summary>
        /// Seconds; multiplied by 1000 for the client timeout, so 30 becomes 30000 ms.
        /// </summary>
        private int TimeOut { get; set; }
        private System.Security.Cryptography.X509Certificates.X509Certificate2 Certificado;
        private ManagerNFSe.Modelo.Dto.Proxy ConfigProxy;

        /// <summary>
        /// Leaves every field unset. SetarConfiguracao later sets neither TipoOperacao nor
        /// ConfigProxy, so without the full constructor no proxy is used.
        /// </summary>
        public ConsultaSituacaoNFseGinfes()
        {
        }

        public ConsultaSituacaoNFseGinfes(TipoOperacao tipoOperacao, string cnpjPrestador, string inscricaoMunicipal,
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, string urlWebService, string numeroNfse,
            int timeOut, ManagerNFSe.Modelo.Dto.Proxy configProxy)
        {
            TipoOperacao = tipoOperacao;
            Certificado = certificado;
            CnpjPrestador = cnpjPrestador;
            InscricaoMunicipal = inscricaoMunicipal;
            UrlWebService = urlWebService;
            NumeroNfse = numeroNfse;
            TimeOut = timeOut;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Sends the header and signed body to the homologation client when TipoOperacao is
        /// Homologacao and to the production client otherwise, with the same setup on both. Any
        /// failure, including a signing error raised while MensagemXml runs, is rethrown as an
        /// ApplicationException carrying the text from TratarMensagensErro.TratarExcecoes.
        /// </summary>
        private void ConsultaWebService(Cabecalho cabecalho)
        {
            try
            {
                if (TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (var webService = new WS.ServiceGinfesImplService())
                    {
                        webService.Timeout = TimeOut * 1000;
                        webService.ClientCertificates.Add(Certificado);
                        // A null or empty UrlWebService keeps the client's built-in address.
                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }
                        // The proxy address is formed as Dominio, a dot, then Endereco; the true
                        // argument makes local addresses bypass the proxy.
                        if (ConfigProxy != null && ConfigProxy.HabilitarProxy)
                        {
                            var credentialProxy = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            // Credentials are attached only when Usuario has a non-whitespace
                            // character; a blank user leaves the proxy without credentials.
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credentialProxy;
                            }
                            webService.Proxy = proxy;
                        }
                        // The body is built and signed inside the try, so a signing failure is
                        // wrapped the same way as a transport error.
                        XmlRetorno = webService.ConsultarNfseV3(cabecalho.MensagemXml(), this.MensagemXml());
                    }
                }
                else
                {
                    using (var webService = new ProdWS.ServiceGinfesImplService())
                    {
                        webService.Timeout = TimeOut * 1000;
                        webService.ClientCertificates.Add(Certificado);

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }

                        if (ConfigProxy != null && ConfigProxy.HabilitarProxy)
                        {
                            var credentialProxy = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credentialProxy;
                            }
                            webService.Proxy = proxy;
                        }

                        XmlRetorno = webService.ConsultarNfseV3(cabecalho.MensagemXml(), this.MensagemXml());
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(TratarMensagensErro.TratarExcecoes(e));
            }
        }

        /// <summary>
        /// Uses the header for TipoWebService.ConsultaRps, sends the query, then parses the stored
        /// reply. Transport errors arrive as the ApplicationException from ConsultaWebService,
        /// while parsing errors from a malformed reply reach the caller unwrapped.
        /// </summary>
        public RetornoConsultaNFse ConsultarNFse()
        {
            var cabecalho = new Cabecalho(TipoWebService.ConsultaRps);
            ConsultaWebService(cabecalho);
            var retornoConsultaNota = this.ObterRetornoConsultaSituacao();
            return retornoConsultaNota;
        }

        /// <summary>
        /// Builds the ConsultarNfseEnvio body with the provider's CNPJ and municipal registration
        /// in the tipos namespace and the note number in the request namespace. Values are inserted
        /// as given, without XML escaping, and the result is returned already signed.
        /// </summary>
        private string MensagemXml()
        {
            var mensagem = new System.Text.StringBuilder();

            mensagem.AppendLine("<ConsultarNfseEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_nfse_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\">");
            mensagem.AppendLine("<Prestador>");
            mensagem.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", CnpjPrestador));
            mensagem.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipal));
            mensagem.AppendLine("</Prestador>");
            mensagem.AppendLine(string.Format("<NumeroNfse>{0}</NumeroNfse>", NumeroNfse));
            mensagem.AppendLine("</ConsultarNfseEnvio>");

            return AssinarMensagem(mensagem.ToString());
        }

        /// <summary>
        /// AssinarRps returns 0 on success; any other code throws. Codes 1 and 2 add a prefix about
        /// the digital certificate before the signer's own message, and the signed string is taken
        /// from XMLStringAssinado.
        /// </summary>
        private string AssinarMensagem(string mensagemXml)
        {
            var assinatura = new AssinaturaXML("ConsultarNfseEnvio", Certificado);
            var mensagemErro = assinatura.AssinarRps(mensagemXml, string.Empty);
            if (mensagemErro != 0)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao assinar o xml, {0} {1}",
                    (mensagemErro == 1 || mensagemErro == 2) ? "problemas no certificado digital ou de acesso ao mesmo:" : "",
                    assinatura.mensagemResultado));
            }
            return assinatura.XMLStringAssinado;
        }

        /// <summary>
        /// Fills only MensagemRetorno, either from the error list or from the notes in ListaNfse;
        /// other fields of the result keep their defaults.
        /// </summary>
        private RetornoConsultaNFse ObterRetornoConsultaSituacao()
        {
            var retornoConsultaNota = new RetornoConsultaNFse();

            var xmldoc = XDocument.Parse(XmlRetorno).Root;
            if (xmldoc != null)
            {
                // The same "Codigo Mensagem Correcao " concatenation as the RPS query. A missing
                // Codigo or Mensagem throws.
                if (xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd")) != null)
                {
                    var msgRetorno = xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    if (msgRetorno != null)
                    {
                        foreach (var xElement in msgRetorno)
                        {
                            retornoConsultaNota.MensagemRetorno += string.Format("{0}", xElement.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            retornoConsultaNota.MensagemRetorno += string.Format(" {0}", xElement.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            retornoConsultaNota.MensagemRetorno += string.Format(" {0} ", xElement.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd"))?.Value);
                        }
                    }
                }
                else
                {
                    // A reply with neither ListaMensagemRetorno nor ListaNfse throws here. Each
                    // CompNfse overwrites MensagemRetorno, so with several notes only the last
                    // one's message remains.
                    var listaNfse = xmldoc.Element(XName.Get("ListaNfse", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd"));
                    var compNfse = listaNfse.Elements(XName.Get("CompNfse", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd"));
                    foreach (var xmlElement in compNfse)
                    {
                        var xmlCancelamento = xmlElement.Element(XName.Get("NfseCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        var xmlSubstituicao = xmlElement.Element(XName.Get("NfseSubstituicao", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        // Cancellation is checked before substitution, and a plain authorised note
                        // is assumed only when neither element is present.
                        if (xmlCancelamento != null)
                        {
                            var infNfse = xmlCancelamento.Element(XName.Get("Confirmacao", "http://www.ginfes.com.br/tipos_v03.xsd")).Element(XName.Get("InfConfirmacaoCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                            var sucesso = infNfse.Element(XName.Get("Sucesso", "http://www.ginfes.com.br/tipos_v03.xsd"));
                            // Without a Sucesso element nothing is written for this note.
                            // Convert.ToBoolean accepts "true" or "false" in any letter case and
                            // throws on other text such as "1".
                            if (sucesso != null)
                            {
                                if (Convert.ToBoolean(sucesso.Value))
                                {
                                    // DataHora must be present, since its Value is read directly;
                                    // the text is parsed with the current culture and shown as
                                    // day/month/year.
                                    var dataHoraCancelamento = infNfse.Element(XName.Get("DataHora", "http://www.ginfes.com.br/tipos_v03.xsd"));
                                    retornoConsultaNota.MensagemRetorno = string.Format("Nota Cancelada.{0}Data: {1}", Environment.NewLine,
                                        (dataHoraCancelamento.Value != null ? Convert.ToDateTime(dataHoraCancelamento.Value).ToString("dd/MM/yyyy") : string.Empty));
                                }
                                else
                                {
                                    retornoConsultaNota.MensagemRetorno = string.Format("Nota não está cancelada.");
                                }
                            }
                        }
                        else if (xmlSubstituicao != null)
                        {
                            // Value joins all text inside NfseSubstituidora, including nested
                            // elements.
                            var subNfse = xmlSubstituicao.Element(XName.Get("SubstituicaoNfse", "http://www.ginfes.com.br/tipos_v03.xsd")).Element(XName.Get("NfseSubstituidora", "http://www.ginfes.com.br/tipos_v03.xsd"));
                            retornoConsultaNota.MensagemRetorno = string.Format("Substituída por nota n°: {0}", subNfse.Value);
                        }
                        else
                        {
                            // The path Nfse, InfNfse, CodigoVerificacao must exist in full,
                            // otherwise a NullReferenceException is thrown.
                            var codVerificacao = xmlElement.Element(XName.Get("Nfse", "http://www.ginfes.com.br/tipos_v03.xsd")).
                                Element(XName.Get("InfNfse", "http://www.ginfes.com.br/tipos_v03.xsd")).
                                Element(XName.Get("CodigoVerificacao", "http://www.ginfes.com.br/tipos_v03.xsd")).Value;

                            retornoConsultaNota.MensagemRetorno = string.Format("Nota autorizada - Código verificação: {0}", codVerificacao);
                        }
                    }
                }
            }

            return retornoConsultaNota;
        }

        /// <summary>
        /// Sets the same values as the full constructor except TipoOperacao and ConfigProxy, which
        /// keep whatever they held before.
        /// </summary>
        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipal, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, string urlWebService, string numeroNfse, int timeOut)
        {
            Certificado = certificado;
            CnpjPrestador = cnpjPrestador;
            InscricaoMunicipal = inscricaoMunicipal;
            UrlWebService = urlWebService;
            NumeroNfse = numeroNfse;
            TimeOut = timeOut;
        }
    }
}
