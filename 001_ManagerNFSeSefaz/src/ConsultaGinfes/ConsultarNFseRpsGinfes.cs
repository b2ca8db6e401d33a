/*
 * Looks up the NFS-e issued for one RPS, identified by number, series and type together with the
 * provider's CNPJ and municipal registration, through a GINFES web service. ConsultarNFse builds
 * the header. ConsultaWebService sends it with the signed body from Mensagem and stores the raw
 * reply in XmlRetornoConsulta. ObterRetornoConsultaSituacao turns that reply into a
 * RetornoConsultaNFse with a message, a cancellation flag and the note's XML. Configuration must
 * be set first through the full constructor or SetarConfiguracao.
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
    public class ConsultarNFseRpsGinfes : IConsultarNFseRps
    {
        private string XmlRetornoConsulta { get; set; }

        private string UrlWebService { get; set; }

        private int TimeOut { get; set; }

        private TipoOperacao TipoOperacao { get; set; }

        private System.Security.Cryptography.X509Certificates.X509Certificate2 Certificado { get; set; }

        private string InscricaoMunicipal { get; set; }

        private string Cnpj { get; set; }

        /// <summary>
        /// Written as a plain integer into tipos:Numero.
        /// </summary>
        private int NumeroRps { get; set; }

        private string Serie { get; set; }

        private string Tipo { get; set; }

        private Modelo.Dto.Proxy ConfigProxy;

        public ConsultarNFseRpsGinfes()
        {
        }

        /// <summary>
        /// Only the full constructor sets TipoOperacao; SetarConfiguracao leaves it as it was.
        /// </summary>
        public ConsultarNFseRpsGinfes(TipoOperacao tipoOperacao, string cnpj, string inscricaoMunicipal, int numeroRps, string serie,
            string tipo, string urlWebService, int timeout, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
            Modelo.Dto.Proxy configProxy)
        {
            TipoOperacao = tipoOperacao;
            UrlWebService = urlWebService;
            TimeOut = timeout;
            Certificado = certificado;
            InscricaoMunicipal = inscricaoMunicipal;
            Cnpj = cnpj;
            NumeroRps = numeroRps;
            Serie = serie;
            Tipo = tipo;
            ConfigProxy = configProxy;
        }

        public void SetarConfiguracao(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo, string urlWebService,
            int timeout, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, Modelo.Dto.Proxy configProxy)
        {
            UrlWebService = urlWebService;
            TimeOut = timeout;
            Certificado = certificado;
            InscricaoMunicipal = inscricaoMunicipal;
            Cnpj = cnpj;
            NumeroRps = numeroRps;
            Serie = serie;
            Tipo = tipo;
            ConfigProxy = configProxy;
        }

        /// <summary>
        /// Uses the RecepcaoRps header. Every failure, whether transport, signing or parsing, is
        /// wrapped in an ApplicationException whose text holds the inner message, a newline and the
        /// stack trace.
        /// </summary>
        public RetornoConsultaNFse ConsultarNFse()
        {
            try
            {
                var cabecalho = new Cabecalho(TipoWebService.RecepcaoRps).MensagemXml();
                ConsultaWebService(cabecalho);
                return ObterRetornoConsultaSituacao();
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao consultar nfse por rps na Ginfes. {0}{1}{2}",
                    e.Message, Environment.NewLine, e.StackTrace));
            }
        }

        /// <summary>
        /// Only TipoOperacao.Producao selects the production client; every other value goes to the
        /// homologation client. Exceptions are rethrown as ApplicationException built by
        /// TratarMensagensErro.TratarExcecoes.
        /// </summary>
        private void ConsultaWebService(string xmlCabecalho)
        {
            try
            {
                if (TipoOperacao == TipoOperacao.Producao)
                {
                    using (var webService = new ServiceGinfesImplService())
                    {
                        // TimeOut is in seconds, so 30 becomes 30000 ms.
                        webService.Timeout = TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }
                        webService.ClientCertificates.Add(Certificado);


                        // ConfigProxy is read without a null check on this path, so it must be set
                        // for production queries. The address joins Dominio and Endereco with a
                        // dot, local addresses bypass the proxy, and credentials apply only when
                        // Usuario has a non-whitespace character.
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

                        XmlRetornoConsulta = webService.ConsultarNfsePorRpsV3(xmlCabecalho, Mensagem());
                    }
                }
                else
                {
                    // This path applies no proxy settings, so ConfigProxy is not read for
                    // homologation queries.
                    using (var webService = new WS.ServiceGinfesImplService())
                    {
                        webService.Timeout = TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            webService.Url = UrlWebService;
                        }
                        webService.ClientCertificates.Add(Certificado);

                        XmlRetornoConsulta = webService.ConsultarNfsePorRpsV3(xmlCabecalho, Mensagem());
                    }
                }

            }
            catch (Exception ex)
            {
                throw new ApplicationException(TratarMensagensErro.TratarExcecoes(ex));
            }
        }

        /// <summary>
        /// Values are written into the XML verbatim, with no escaping. Serie must not be null
        /// because it is trimmed.
        /// </summary>
        private string Mensagem()
        {
            var mensagem = new System.Text.StringBuilder();

            mensagem.AppendLine("<ConsultarNfseRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_nfse_rps_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\">");
            mensagem.AppendLine("  <IdentificacaoRps>");
            mensagem.AppendLine(string.Format("<tipos:Numero>{0}</tipos:Numero>", NumeroRps));
            mensagem.AppendLine(string.Format("<tipos:Serie>{0}</tipos:Serie>", Serie.Trim()));
            mensagem.AppendLine(string.Format("<tipos:Tipo>{0}</tipos:Tipo>", Tipo));
            mensagem.AppendLine("  </IdentificacaoRps>");

            mensagem.AppendLine("<Prestador>");
            mensagem.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", Cnpj));
            mensagem.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipal));
            mensagem.AppendLine("</Prestador>");

            mensagem.AppendLine("</ConsultarNfseRpsEnvio>");


            return AssinarMensagem(mensagem.ToString());
        }


        /// <summary>
        /// A nonzero code from AssinarRps throws. For codes 1 and 2 the message names the digital
        /// certificate before the signer's own text, and other codes give only the signer's text.
        /// </summary>
        private string AssinarMensagem(string mensagemXml)
        {
            var assinatura = new AssinaturaXML("ConsultarNfseRpsEnvio", Certificado);
            var mensagemErro = assinatura.AssinarRps(mensagemXml, string.Empty);
            if (mensagemErro != 0)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao assinar o xml: {0} {1}",
                    (mensagemErro == 1 || mensagemErro == 2) ? "Problemas no certificado digital ou de acesso ao mesmo." : "",
                    assinatura.mensagemResultado));
            }
            return assinatura.XMLStringAssinado;
        }

        /// <summary>
        /// Either collects the error list into MensagemRetorno or reads the single CompNfse
        /// element. In that case it sets NotaCancelada and the message for a confirmed cancellation
        /// and stores the element's XML in XmlNotas.
        /// </summary>
        private RetornoConsultaNFse ObterRetornoConsultaSituacao()
        {
            var retornoConsultaNota = new RetornoConsultaNFse();

            var xmldoc = XDocument.Parse(XmlRetornoConsulta).Root;
            if (xmldoc != null)
            {
                // The error list is in the reply namespace, while its children use the tipos
                // namespace. Each message adds "Codigo Mensagem Correcao ", so two messages give
                // "A1 m1 c1 A2 m2 c2 ". A message missing Codigo or Mensagem throws.
                if (xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_rps_resposta_v03.xsd")) != null)
                {
                    var msgRetorno = xmldoc.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_consultar_nfse_rps_resposta_v03.xsd")).Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));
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
                    // A reply with neither the error list nor CompNfse throws here.
                    var compNfse = xmldoc.Element(XName.Get("CompNfse", "http://www.ginfes.com.br/servico_consultar_nfse_rps_resposta_v03.xsd"));
                    var xmlCancelamento = compNfse.Element(XName.Get("NfseCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    var xmlSubstituicao = compNfse.Element(XName.Get("NfseSubstituicao", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    if (xmlCancelamento != null)
                    {
                        var infNfse = xmlCancelamento.Element(XName.Get("Confirmacao", "http://www.ginfes.com.br/tipos_v03.xsd")).Element(XName.Get("InfConfirmacaoCancelamento", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        var sucesso = infNfse.Element(XName.Get("Sucesso", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        // With no Sucesso element, MensagemRetorno stays null and NotaCancelada
                        // false, while XmlNotas is still filled below.
                        if (sucesso != null)
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any letter case and
                            // throws on other text.
                            if (Convert.ToBoolean(sucesso.Value))
                            {
                                retornoConsultaNota.NotaCancelada = true;
                                // DataHora must exist because its Value is read directly; it is
                                // parsed with the current culture and formatted as day/month/year.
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
                        var subNfse = xmlSubstituicao.Element(XName.Get("SubstituicaoNfse", "http://www.ginfes.com.br/tipos_v03.xsd"));
                        var nfseSubstituidora = subNfse.Element(XName.Get("NfseSubstituidora", "http://www.ginfes.com.br/tipos_v03.xsd"));
                    }

                    // Runs for every note found, cancelled or not, so XmlNotas holds the CompNfse
                    // element as one unindented string. For an authorised or substituted note it
                    // is the only output, as MensagemRetorno stays null.
                    retornoConsultaNota.XmlNotas = compNfse.ToString(SaveOptions.DisableFormatting);
                }
            }

            return retornoConsultaNota;
        }
    }
}
