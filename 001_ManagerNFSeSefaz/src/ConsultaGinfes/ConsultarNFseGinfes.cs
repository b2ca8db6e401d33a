/*
 * Queries a municipal NFS-e web service for one invoice number and turns the XML reply into a
 * RetornoConsultaNFse. ConsultarNFse stores the number in shared state and builds a header. It
 * then has MensagemXml build the request body and sign it through AssinarMensagem, and calls the
 * homologation or production service class chosen by TipoOperacao. The raw reply is kept in
 * XmlRetornoConsulta and parsed by ObterRetornoConsultaSituacao, so parsing must follow the call
 * that fills that field. Any exception is rethrown as ApplicationException with text from
 * TratarMensagensErro.
 */
using System;
using System.Text;
using ManagerNFSe.Modelo;
using System.Security.Cryptography.X509Certificates;
using static ManagerNFSe.Modelo.Dto.WebService;
using System.Xml.Linq;
using System.Security;

namespace ManagerNFSe.Sefaz.ConsultaGinfes
{
    public class ConsultarNFseGinfes : IConsultaNFse
    {
        private X509Certificate2 Certificado { get; set; }
        private string CnpjPrestador { get; set; }
        private string InscricaoMunicipalPrestador { get; set; }
        /// <summary>
        /// Holds the raw reply between the web service call in ConsultarNFse and its parsing in
        /// ObterRetornoConsultaSituacao.
        /// </summary>
        private string XmlRetornoConsulta { get; set; }
        private string UrlWebService { get; set; }
        private int TimeOut { get; set; }
        private TipoOperacao TipoOperacao { get; set; }
        /// <summary>
        /// Set at the start of ConsultarNFse and read by MensagemXml, which takes no parameters, so
        /// the request always carries the number of the latest call.
        /// </summary>
        private string NumeroNfse { get; set; }

        private ManagerNFSe.Modelo.Dto.Proxy ConfigProxy;

        public ConsultarNFseGinfes(TipoOperacao tipoOperacao, string cnpjPrestador, string inscricaoMunicipalPrestador, string urlWebService, X509Certificate2 certificado, int timeout, ManagerNFSe.Modelo.Dto.Proxy configProxy)
        {
            this.TipoOperacao = tipoOperacao;
            this.Certificado = certificado;
            this.CnpjPrestador = cnpjPrestador;
            this.InscricaoMunicipalPrestador = inscricaoMunicipalPrestador;
            this.UrlWebService = urlWebService;
            this.TimeOut = timeout;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Replaces certificate, provider data, URL, timeout and proxy for later calls;
        /// TipoOperacao keeps its constructor value, and numeroRps, serie and tipo are not stored.
        /// </summary>
        public void SetarConfiguracao(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo, string urlWebService, int timeout, X509Certificate2 certificado, ManagerNFSe.Modelo.Dto.Proxy configProxy)
        {
            this.Certificado = certificado;
            this.CnpjPrestador = cnpj;
            this.InscricaoMunicipalPrestador = inscricaoMunicipal;
            this.UrlWebService = urlWebService;
            this.TimeOut = timeout;
            ConfigProxy = configProxy;
        }

        public RetornoConsultaNFse ConsultarNFse(string numeroNota)
        {
            try 
	        {	        
		        this.NumeroNfse = numeroNota;
                Cabecalho cab = new Cabecalho(TipoWebService.RecepcaoRps);

                if (this.TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (ManagerNFSe.Sefaz.Ginfes.WebService.ServiceGinfesImplService _WebService = new ManagerNFSe.Sefaz.Ginfes.WebService.ServiceGinfesImplService())
                    {
                        // TimeOut is held in seconds while the service class takes milliseconds,
                        // so a value of 30 becomes 30000.
                        _WebService.Timeout = this.TimeOut * 1000;

                        // A null or empty URL keeps the endpoint built into the service class.
                        if (!String.IsNullOrEmpty(this.UrlWebService))
                        {
                            _WebService.Url = this.UrlWebService;
                        }
                        
                        // The certificate is presented as the client certificate of the HTTPS
                        // call, in addition to signing the body.
                        _WebService.ClientCertificates.Add(this.Certificado);
                        // MensagemXml signs the body while the arguments are evaluated, so a
                        // signing failure throws before any request is sent.
                        this.XmlRetornoConsulta = _WebService.ConsultarNfseV3(cab.MensagemXml(), this.MensagemXml());
                    }
                }
                else
                {
                    // Production uses a separate service class with the same members, so any
                    // change to one branch has to be repeated in the other.
                    using (ManagerNFSe.Sefaz.Ginfes.Prod.WebService.ServiceGinfesImplService _WebService = new ManagerNFSe.Sefaz.Ginfes.Prod.WebService.ServiceGinfesImplService())
                    {
                        _WebService.Timeout = this.TimeOut * 1000;

                        if (!String.IsNullOrEmpty(this.UrlWebService))
                        {
                            _WebService.Url = this.UrlWebService;
                        }

                        _WebService.ClientCertificates.Add(this.Certificado);
                        this.XmlRetornoConsulta = _WebService.ConsultarNfseV3(cab.MensagemXml(), this.MensagemXml());
                    }
                }

                return ObterRetornoConsultaSituacao();
	        }
	        catch (Exception ex)
	        {
                // Only the text from TratarExcecoes survives; the caught exception is not attached
                // as InnerException.
                throw new ApplicationException(TratarMensagensErro.TratarExcecoes(ex));
	        }
        }

        /// <summary>
        /// Signs the request with the configured certificate, passing ConsultarNfseEnvio as the
        /// element name to AssinaturaXML; a return code of 0 means success and the signed text is
        /// returned.
        /// </summary>
        private string AssinarMensagem(string mensagemXml)
        {
            AssinaturaXML assinaturaXml = new AssinaturaXML("ConsultarNfseEnvio", this.Certificado);

            int retorno = assinaturaXml.AssinarRps(mensagemXml, string.Empty);

            if (retorno != 0)
            {
                // Return codes 1 and 2 add a note about the certificate or access to it; any other
                // nonzero code gives only the signer's own message.
                throw new ApplicationException(String.Format("Ocorreram problemas ao assinar o xml, {0} {1}", (retorno == 1 || retorno == 2 ? "problemas no certificado digital ou de acesso ao mesmo:" : ""), assinaturaXml.mensagemResultado));
            }

            return assinaturaXml.XMLStringAssinado;
        }

        /// <summary>
        /// The root element declares the default namespace for ConsultarNfseEnvio, Prestador and
        /// NumeroNfse, while Cnpj and InscricaoMunicipal take the tipos prefix.
        /// </summary>
        private string MensagemXml()
        {
            System.Text.StringBuilder _strXml = new StringBuilder();

            _strXml.AppendLine("<ConsultarNfseEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_nfse_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\">");
            _strXml.AppendLine("<Prestador>");
            _strXml.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", this.CnpjPrestador));
            _strXml.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", this.InscricaoMunicipalPrestador));
            _strXml.AppendLine("</Prestador>");
            _strXml.AppendLine(string.Format("<NumeroNfse>{0}</NumeroNfse>", this.NumeroNfse));
            _strXml.AppendLine("</ConsultarNfseEnvio>");

            return this.AssinarMensagem(_strXml.ToString());
        }

        private RetornoConsultaNFse ObterRetornoConsultaSituacao()
        {
            RetornoConsultaNFse _retorno = new RetornoConsultaNFse();
            // XDocument.Parse throws on an empty or malformed reply, and the catch in
            // ConsultarNFse wraps that exception.
            XElement _doc = XDocument.Parse(this.XmlRetornoConsulta).Root;
            
            if (_doc != null)
            {
                // An error list in the reply namespace takes priority; only when it is absent is
                // the reply read as a list of notes.
                if (_doc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd")) != null)
                {
                    var elLista = _doc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    if (elLista != null)
                    {
                        foreach (var item in elLista)
                        {
                            // Each message appends Codigo, then a space and Mensagem, then "
                            // Correcao " when present; a missing Codigo or Mensagem adds an empty
                            // string. Two messages E1/msg1 and E2/msg2 without Correcao give "E1
                            // msg1E2 msg2".
                            _retorno.MensagemRetorno += string.Format("{0}", item.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")) != null ? item.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value : string.Empty);
                            _retorno.MensagemRetorno += string.Format(" {0}", item.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")) != null ? item.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value : string.Empty);

                            if (item.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd")) != null)
                            {
                                _retorno.MensagemRetorno += string.Format(" {0} ", item.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                            }
                        }
                    }
                }
                else
                {
                    // A reply with neither ListaMensagemRetorno nor ListaNfse makes Element return
                    // null here, and the resulting NullReferenceException is wrapped by
                    // ConsultarNFse.
                    foreach (var item in _doc.Element(XName.Get("ListaNfse", "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd")).Elements())
                    {
                        var elCancelamento = item.Element(XName.Get("NfseCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        var elSubstituicao = item.Element(XName.Get("NfseSubstituicao", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        // When a note has both blocks, only the cancellation block is read.
                        if (elCancelamento != null)
                        {
                            var elInfConfirmacao = elCancelamento.Element(XName.Get("Confirmacao", "http://www.ginfes.com.br/tipos_v03.xsd")).Element(XName.Get("InfConfirmacaoCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                            var elSucesso = elInfConfirmacao.Element(XName.Get("Sucesso", "http://www.ginfes.com.br/tipos_v03.xsd"));
                            if (elSucesso != null)
                            {
                                // Convert.ToBoolean accepts "true" or "false" in any letter case;
                                // other text throws FormatException.
                                if (Convert.ToBoolean(elSucesso.Value))
                                {
                                    var elDataHora = elInfConfirmacao.Element(XName.Get("DataHora", "http://www.ginfes.com.br/tipos_v03.xsd"));
                                    // Assigns rather than appends, and Convert.ToDateTime reads
                                    // DataHora with the current culture before only the day, month
                                    // and year are shown.
                                    _retorno.MensagemRetorno = string.Format("Nota Cancelada.{0}Data: {1}", Environment.NewLine, elDataHora.Value != null ? Convert.ToDateTime(elDataHora.Value).ToString("dd/MM/yyyy") : string.Empty);
                                }
                                else
                                {
                                    _retorno.MensagemRetorno = string.Format("Nota não está cancelada.");
                                }
                            }
                        }
                        else if (elSubstituicao != null)
                        {
                            var elNfseSubstituidora = elSubstituicao.Element(XName.Get("SubstituicaoNfse", "http://www.ginfes.com.br/tipos_v03.xsd")).Element(XName.Get("NfseSubstituidora", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        }

                        // Overwritten on every pass, so with several notes only the last note's
                        // XML is kept, while MensagemRetorno holds the text from the last
                        // cancelled note seen.
                        _retorno.XmlNotas = item.ToString(SaveOptions.DisableFormatting);
                    }
                }
            }

            return _retorno; 
        }
    }
}
