/*
 * Fetches the notes of an already submitted RPS batch from the Ginfes service by protocol number.
 * ConsultaLote builds a header through Cabecalho and passes it to ConsultaWebService. That method
 * sends the header with the signed ConsultarLoteRpsEnvio from MensagemXml to ConsultarLoteRpsV3 on
 * the homologation or production client, optionally through a proxy, and stores the reply in
 * XmlRetornoConsulta. ObterRetornoConsultaLoteRps then returns either the service's error messages
 * or each CompNfse as an XML string. SetarConfiguracao sets neither TipoOperacao nor ConfigProxy,
 * so both come only from the full constructor.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using ManagerNFSe.Modelo;
using static ManagerNFSe.Modelo.Dto.WebService;
using ManagerNFSe.Sefaz.Ginfes.WebService;

namespace ManagerNFSe.Sefaz.ConsultaGinfes
{
    public class ConsultaLoteRpsGinfes : IConsultaLoteRps
    {
        /// <summary>
        /// Null means no proxy is used; only the full constructor assigns it.
        /// </summary>
        private Modelo.Dto.Proxy ConfigProxy;
        private X509Certificate2 Certificado { get; set; }
        private string NumeroProtocolo { get; set; }
        private string CnpjPrestador { get; set; }
        private string InscricaoMunicipalPrestador { get; set; }
        private string XmlRetornoConsulta { get; set; }
        private string UrlWebService { get; set; }
        /// <summary>
        /// Seconds, multiplied by 1000 for the client's millisecond timeout, so 60 becomes 60000.
        /// </summary>
        private int TimeOut { get; set; }
        private TipoOperacao TipoOperacao { get; set; }

        public ConsultaLoteRpsGinfes()
        {
        }

        public ConsultaLoteRpsGinfes(TipoOperacao tipoOperacao, string cnpjPrestador, string inscricaoMunicipalPrestador,
            string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout, Modelo.Dto.Proxy configProxy)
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

        private void ConsultaWebService(string xmlCabecalho)
        {
            try
            {
                // Homologacao selects the homologation client and any other value selects the
                // production client. In both branches a non-empty UrlWebService overrides the
                // client's built-in URL.
                if (TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (var objNfse = new ServiceGinfesImplService())
                    {
                        objNfse.Timeout = this.TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            objNfse.Url = UrlWebService;
                        }

                        // The proxy address is built as "Dominio.Endereco": Dominio "proxy" and
                        // Endereco "local:8080" give "proxy.local:8080". The true argument
                        // bypasses the proxy for local addresses. Credentials are attached only
                        // when Usuario holds non-blank text, so a whitespace-only user name sends
                        // none.
                        if (ConfigProxy != null && ConfigProxy.HabilitarProxy)
                        {
                            var cred = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                                proxy.Credentials = cred;

                            objNfse.Proxy = proxy;
                        }

                        objNfse.ClientCertificates.Add(Certificado);
                        // MensagemXml signs the message inside this try, so signing errors are
                        // rewrapped too.
                        XmlRetornoConsulta = objNfse.ConsultarLoteRpsV3(xmlCabecalho, MensagemXml());
                    }
                }
                else
                {
                    using (var objNfse = new Ginfes.Prod.WebService.ServiceGinfesImplService())
                    {
                        objNfse.Timeout = this.TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            objNfse.Url = UrlWebService;
                        }

                        if (ConfigProxy != null && ConfigProxy.HabilitarProxy)
                        {
                            var cred = new System.Net.NetworkCredential(ConfigProxy.Usuario, ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", ConfigProxy.Dominio, ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(ConfigProxy.Usuario) && ConfigProxy.Usuario.Trim().Length > 0)
                                proxy.Credentials = cred;

                            objNfse.Proxy = proxy;
                        }

                        objNfse.ClientCertificates.Add(Certificado);
                        XmlRetornoConsulta = objNfse.ConsultarLoteRpsV3(xmlCabecalho, MensagemXml());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wraps every failure as an ApplicationException with text from TratarExcecoes and
                // no inner exception.
                throw new System.ApplicationException(TratarMensagensErro.TratarExcecoes(ex));
            }
        }

        public RetornoConsultaLoteRpsDto ConsultaLote()
        {
            // The header is built outside the try, so a failure here escapes without the lot-query
            // prefix added below.
            string xmlCabecalho =
                new Cabecalho(TipoWebService.RecepcaoRps).MensagemXml();

            try
            {
                ConsultaWebService(xmlCabecalho);
                return ObterRetornoConsultaLoteRps();
            }
            catch (System.Exception ex)
            {
                // Errors are wrapped a second time. The final text is the lot-query prefix, the
                // message already produced by TratarExcecoes, a newline and the stack trace.
                // Parsing errors from ObterRetornoConsultaLoteRps arrive here unwrapped and
                // receive the same treatment.
                throw new System.ApplicationException(
                    string.Format("Ocorreram problemas ao consultar o lote rps. {0}{1}{2}",
                        ex.Message,
                        System.Environment.NewLine,
                        ex.StackTrace));
            }
        }

        /// <summary>
        /// Uses the v03 namespaces, unlike the cancellation message, and writes no XML declaration;
        /// the method returns the signed string.
        /// </summary>
        private string MensagemXml()
        {
            var mensagemXml = new System.Text.StringBuilder();
            mensagemXml.AppendLine("<ConsultarLoteRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_lote_rps_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\">");
            mensagemXml.AppendLine("<Prestador>");
            mensagemXml.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", CnpjPrestador));
            mensagemXml.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipalPrestador));
            mensagemXml.AppendLine("</Prestador>");
            mensagemXml.AppendLine(string.Format("<Protocolo>{0}</Protocolo>", NumeroProtocolo));
            mensagemXml.AppendLine("</ConsultarLoteRpsEnvio>");

            var mensagemAssinada = AssinarMensagem(mensagemXml.ToString());
            return mensagemAssinada;
        }

        private string AssinarMensagem(string mensagemXml)
        {
            var objAssinar = new AssinaturaXML("ConsultarLoteRpsEnvio", Certificado);

            int cod = objAssinar.AssinarRps(mensagemXml, string.Empty);

            if (cod != 0)// erro funcao retornar xml assinado
            {
                throw new System.ApplicationException(
                    string.Format("Ocorreram problemas ao assinar o xml, {0} {1}",
                        cod == 1 || cod == 2 ? "problemas no certificado digital ou de acesso ao mesmo:" : "", //erro de certificado
                        objAssinar.mensagemResultado));
            }

            return objAssinar.XMLStringAssinado;
        }

        /// <summary>
        /// Responsável por extrair as informações do xml de retorno
        /// </summary>
        private RetornoConsultaLoteRpsDto ObterRetornoConsultaLoteRps()
        {
            var retornoEnvio = new RetornoConsultaLoteRpsDto();
            // Protocolo is copied before parsing, so the DTO carries it even when the reply holds
            // only errors.
            retornoEnvio.Protocolo = NumeroProtocolo;
            var xml = XDocument.Parse(XmlRetornoConsulta).Root;

            if (xml != null)
            {
                // ListaMensagemRetorno is in the reply namespace, while its MensagemRetorno
                // children must be in the tipos namespace.
                if (xml.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd")) != null)
                {
                    // Only MensagemRetorno children in the tipos_v03 namespace are read; children
                    // in any other namespace are skipped.
                    var listaMensagemRetorno = xml.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));

                    if (listaMensagemRetorno != null)
                    {
                        foreach (var mensagemRetorno in listaMensagemRetorno)
                        {
                            // Each message must have Codigo and Mensagem; Correcao is optional. They are
                            // appended as "Codigo Mensagem Correcao ", so two messages give "A B C
                            // A2 B2 C2 ".
                            retornoEnvio.MensagemRetorno += string.Format("{0}", mensagemRetorno.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            retornoEnvio.MensagemRetorno += string.Format(" {0}", mensagemRetorno.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            // A missing Correcao yields null, which string.Format writes as empty
                            // text, so "A" and "B" alone give "A B  ".
                            retornoEnvio.MensagemRetorno += string.Format(" {0} ", mensagemRetorno.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd"))?.Value);
                        }
                    }
                }
                else
                {
                    // Without an error list the reply must contain ListaNfse in the reply
                    // namespace. If that element is absent, Element returns null and this line
                    // throws NullReferenceException, which ConsultaLote wraps. An empty ListaNfse
                    // adds nothing to XmlNotas.
                    var listaXmlNotas = xml.Element(XName.Get("ListaNfse", "http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd")).Elements(XName.Get("CompNfse", "http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd"));

                    foreach (var compNota in listaXmlNotas)
                        retornoEnvio.XmlNotas.Add(compNota.ToString(SaveOptions.DisableFormatting));
                    
                }
            }

            return retornoEnvio;
        }


        /// <summary>
        /// Does not change TipoOperacao or ConfigProxy, so an instance made with the parameterless
        /// constructor runs with no proxy and the enum's default operation type.
        /// </summary>
        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout)
        {
            Certificado = certificado;
            NumeroProtocolo = numeroProtocolo;
            CnpjPrestador = cnpjPrestador;
            InscricaoMunicipalPrestador = inscricaoMunicipalPrestador;
            UrlWebService = urlWebService;
            TimeOut = timeout;
        }
    }
}
