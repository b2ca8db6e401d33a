/*
 * Sends an RPS batch, already prepared by the caller, to the NFS-e web service and maps the reply
 * into RetornoEnvioLoteRpsDto. EnviarLoteRps builds a header and passes it with the batch to
 * ConsultaWebService. ConsultaWebService picks the homologation or production service class by
 * TipoOperacao, applies an optional web proxy and the client certificate, and stores the raw reply
 * in xmlRetornoServico. ObterRetornoServico then parses that field, so although public it only
 * works after a send has filled it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;
using static ManagerNFSe.Modelo.Dto.WebService;
using System.Xml.Linq;

namespace ManagerNFSe.Sefaz.EnvioGinfes
{
    public class EnvioLoteRpsGinfes : IEnvioLoteRps
    {
        /// <summary>
        /// Raw reply of the last send, shared between ConsultaWebService and ObterRetornoServico.
        /// </summary>
        private string xmlRetornoServico;
        private X509Certificate2 Certificado;
        private string UrlWebService;
        private TipoOperacao TipoOperacao;
        private ManagerNFSe.Modelo.Dto.Proxy ConfigProxy;

        /// <summary>
        /// The parameterless constructor leaves ConfigProxy null, so no proxy is used unless
        /// another path sets it; SetarConfiguracao sets only URL and certificate.
        /// </summary>
        public EnvioLoteRpsGinfes() { }
        public EnvioLoteRpsGinfes(TipoOperacao tipoOperacao, string urlWebService, X509Certificate2 certificado, ManagerNFSe.Modelo.Dto.Proxy configProxy)
        {
            TipoOperacao = tipoOperacao;
            Certificado = certificado;
            UrlWebService = urlWebService;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Any failure here, including network or SOAP faults, is rethrown as ApplicationException
        /// carrying only the text from TratarMensagensErro.
        /// </summary>
        private void ConsultaWebService(string xmlCabecalho, string XMLLote)
        {
            try
            {
                // Every value other than Homologacao goes to the production service class.
                if (TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (ManagerNFSe.Sefaz.Ginfes.WebService.ServiceGinfesImplService _WebService = new ManagerNFSe.Sefaz.Ginfes.WebService.ServiceGinfesImplService())
                    {
                        if (!String.IsNullOrEmpty(this.UrlWebService))
                        {
                            _WebService.Url = this.UrlWebService;
                        }

                        if (this.ConfigProxy != null && this.ConfigProxy.HabilitarProxy)
                        {
                            var credential = new System.Net.NetworkCredential(this.ConfigProxy.Usuario, this.ConfigProxy.Senha);
                            // The proxy address joins Dominio and Endereco with a dot, e.g.
                            // "proxy" and "corp.local:8080" give "proxy.corp.local:8080"; the true
                            // argument skips the proxy for local addresses.
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", this.ConfigProxy.Dominio, this.ConfigProxy.Endereco), true);
                            // Credentials are attached only for a user name with non-blank text,
                            // so a blank name leaves the proxy without credentials.
                            if (!string.IsNullOrEmpty(this.ConfigProxy.Usuario) && this.ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credential;
                            }
                            _WebService.Proxy = proxy;
                        }

                        _WebService.ClientCertificates.Add(this.Certificado);
                        // XMLLote is passed exactly as given; this class neither builds nor signs
                        // the batch.
                        this.xmlRetornoServico = _WebService.RecepcionarLoteRpsV3(xmlCabecalho, XMLLote);
                    }
                }
                else
                {
                    // Mirrors the homologation branch with the production service class; changes
                    // to one branch have to be repeated in the other.
                    using (ManagerNFSe.Sefaz.Ginfes.Prod.WebService.ServiceGinfesImplService _WebService = new ManagerNFSe.Sefaz.Ginfes.Prod.WebService.ServiceGinfesImplService())
                    {
                        if (!String.IsNullOrEmpty(this.UrlWebService))
                        {
                            _WebService.Url = this.UrlWebService;
                        }

                        if (this.ConfigProxy != null && this.ConfigProxy.HabilitarProxy)
                        {
                            var credential = new System.Net.NetworkCredential(this.ConfigProxy.Usuario, this.ConfigProxy.Senha);
                            var proxy = new System.Net.WebProxy(string.Format("{0}.{1}", this.ConfigProxy.Dominio, this.ConfigProxy.Endereco), true);
                            if (!string.IsNullOrEmpty(this.ConfigProxy.Usuario) && this.ConfigProxy.Usuario.Trim().Length > 0)
                            {
                                proxy.Credentials = credential;
                            }
                            _WebService.Proxy = proxy;
                        }

                        _WebService.ClientCertificates.Add(this.Certificado);
                        this.xmlRetornoServico = _WebService.RecepcionarLoteRpsV3(xmlCabecalho, XMLLote);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(TratarMensagensErro.TratarExcecoes(ex));
            }
        }

        /// <summary>
        /// numeroNota is not sent to the service; it is only copied into the result so the caller
        /// can match the reply to its note.
        /// </summary>
        public RetornoEnvioLoteRpsDto EnviarLoteRps(string numeroNota, string XMLLote)
        {
            try
            {
                Cabecalho cab = new Cabecalho(TipoWebService.RecepcaoRps);
                ConsultaWebService(cab.MensagemXml(), XMLLote);
                return ObterRetornoServico(numeroNota);
            }
            catch (Exception ex)
            {
                // Wraps a second time, so the text from ConsultaWebService appears after this
                // prefix.
                throw new ApplicationException(string.Format("Ocorreram problemas ao enviar o lote rps. {0}", ex.Message));
            }
        }

        /// <summary>
        /// Error messages and Protocolo are read independently, so a reply can fill either, both or
        /// neither, and missing parts stay at their defaults.
        /// </summary>
        public RetornoEnvioLoteRpsDto ObterRetornoServico(string numeroNota)
        {
            XElement doc = XDocument.Parse(this.xmlRetornoServico).Root;

            if (doc == null)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao ler o retorno do envio de lotes: {0}", this.xmlRetornoServico));
            }

            RetornoEnvioLoteRpsDto retorno = new RetornoEnvioLoteRpsDto();
            // The whole reply is kept unformatted for the caller, whether it reports errors or
            // success.
            retorno.XmlRetorno = doc.ToString(SaveOptions.DisableFormatting);
            retorno.NumeroNota = numeroNota;

            // ListaMensagemRetorno is in the reply namespace, while its children use the tipos
            // namespace.
            if (doc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")) != null)
            {
                var elLista = doc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));
                if (elLista != null)
                {
                    foreach (var el in elLista)
                    {
                        // Each message adds "Codigo Mensagem Correcao " to the text, e.g. "E10
                        // Invalid RPS Fix it ". Correcao is optional; a message missing Codigo or
                        // Mensagem throws NullReferenceException.
                        retorno.MensagemRetorno += string.Format("{0}", el.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                        retorno.MensagemRetorno += string.Format(" {0}", el.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                        retorno.MensagemRetorno += string.Format(" {0} ", el.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd"))?.Value);
                    }
                }
            }

            // A protocol number is present when the service accepted the batch.
            if (doc.Element(XName.Get("Protocolo", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")) != null)
            {
                retorno.Protocolo = doc.Element(XName.Get("Protocolo", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")).Value;
            }

            return retorno;
        }

        /// <summary>
        /// ConsultaWebService reads these fields at call time, so new values take effect on the
        /// next EnviarLoteRps.
        /// </summary>
        public void SetarConfiguracao(string urlWebService, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado)
        {
            UrlWebService = urlWebService;
            Certificado = certificado;
        }
    }
}
