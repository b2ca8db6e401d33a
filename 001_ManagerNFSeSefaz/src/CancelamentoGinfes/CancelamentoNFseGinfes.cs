/*
 * Cancels one NFSe on the Ginfes SOAP service and turns the reply into a
 * RetornoCancelamentoNfseDto. CancelarNFse stores the note number and calls ConsultaWebService.
 * That method builds and signs the CancelarNfseEnvio message through Mensagem and AssinarMensagem,
 * sends it with the homologation or production client chosen by TipoOperacao, and keeps the raw
 * reply in XmlRetorno. ObterRetornoCancelamento then parses that reply. Provider data,
 * certificate, URL and timeout come from the full constructor or from SetarConfiguracao.
 * SetarConfiguracao leaves TipoOperacao untouched, so after the parameterless constructor it keeps
 * the enum's default value.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using ManagerNFSe.Modelo;
using static ManagerNFSe.Modelo.Dto.WebService;
using ManagerNFSe.Sefaz.Ginfes.WebService;

namespace ManagerNFSe.Sefaz.CancelamentoGinfes
{
    public class CancelamentoNFseGinfes : ICancelamentoNFse
    {
        private X509Certificate2 Certificado { get; set; }
        private string InscricaoMunicipalPrestador { get; set; }
        private string CnpjPrestador { get; set; }
        private string UrlWebService { get; set; }
        /// <summary>
        /// Set only by CancelarNFse and read by Mensagem; if Mensagem is called before any
        /// cancellation, the field is null and the NumeroNfse element is written empty.
        /// </summary>
        private string NumeroNfse { get; set; }
        private string XmlRetorno { get; set; }
        /// <summary>
        /// Seconds; ConsultaWebService multiplies it by 1000 because the SOAP client timeout is in
        /// milliseconds, so 30 becomes 30000.
        /// </summary>
        private int TimeOut { get; set; }
        private TipoOperacao TipoOperacao { get; set; }

        public CancelamentoNFseGinfes()
        {
        }

        public CancelamentoNFseGinfes(TipoOperacao tipoOperacao, string cnpj, string inscricaoMunicipal,
            X509Certificate2 certificado, string urlWebService, int timeout)
        {
            TipoOperacao = tipoOperacao;
            CnpjPrestador = cnpj;
            InscricaoMunicipalPrestador = inscricaoMunicipal;
            UrlWebService = urlWebService;
            Certificado = certificado;
            TimeOut = timeout;
        }

        private void ConsultaWebService()
        {
            try
            {
                // Homologacao uses the client whose built-in URL points at homologation, and any
                // other value uses the production client. In both branches a non-empty
                // UrlWebService replaces the built-in URL.
                if (TipoOperacao == TipoOperacao.Homologacao)
                {
                    using (var objNfse = new ServiceGinfesImplService())
                    {
                        objNfse.Timeout = this.TimeOut * 1000;

                        if (!string.IsNullOrEmpty(UrlWebService))
                        {
                            objNfse.Url = UrlWebService;
                        }

                        // The same certificate authenticates the HTTPS connection here and signs
                        // the message inside Mensagem.
                        objNfse.ClientCertificates.Add(Certificado);
                        // Mensagem is evaluated inside the try, so a signing failure is caught and
                        // rewrapped below as well.
                        XmlRetorno = objNfse.CancelarNfse(Mensagem());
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

                        objNfse.ClientCertificates.Add(Certificado);
                        XmlRetorno = objNfse.CancelarNfse(Mensagem());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Network, timeout and signing failures all leave as an ApplicationException whose
                // text comes from TratarExcecoes; the original exception is not attached as the
                // inner exception.
                throw new System.ApplicationException(TratarMensagensErro.TratarExcecoes(ex));
            }
        }

        /// <summary>
        /// Builds the request by string formatting. Cnpj and InscricaoMunicipal use the prefixed
        /// tipos namespace and the other elements use the default namespace; the result is returned
        /// signed. The method is public but reads NumeroNfse, which only CancelarNFse sets.
        /// </summary>
        public string Mensagem()
        {
            var mensagemXml = new System.Text.StringBuilder();
            mensagemXml.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            mensagemXml.AppendLine("<CancelarNfseEnvio xmlns=\"http://www.ginfes.com.br/servico_cancelar_nfse_envio\" xmlns:tipos=\"http://www.ginfes.com.br/tipos\">");
            mensagemXml.AppendLine("<Prestador>");
            mensagemXml.AppendLine(string.Format("<tipos:Cnpj>{0}</tipos:Cnpj>", CnpjPrestador));
            mensagemXml.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipalPrestador));
            mensagemXml.AppendLine("</Prestador>");
            mensagemXml.AppendLine(string.Format("<NumeroNfse>{0}</NumeroNfse>", NumeroNfse));
            mensagemXml.AppendLine("</CancelarNfseEnvio>");

            string mensagemAssinada = AssinarMensagem(mensagemXml.ToString());
            return mensagemAssinada;
        }

        /// <summary>
        /// Método que vai efetuar o cancelamento da NFSe e retornar o resultado do serviço
        /// </summary>
        public RetornoCancelamentoNfseDto CancelarNFse(string numeroNfse)
        {
            // Must be stored before ConsultaWebService runs, because Mensagem reads the number
            // from this field rather than from a parameter.
            NumeroNfse = numeroNfse;
            ConsultaWebService();

            return ObterRetornoCancelamento();

        }

        private string AssinarMensagem(string mensagemXml)
        {
            var objAssinar = new AssinaturaXML("CancelarNfseEnvio", Certificado);

            // Code 0 means success. Codes 1 and 2 add a certificate-problem prefix to the error
            // text, and any other non-zero code gives only mensagemResultado after the generic
            // prefix.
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
        private RetornoCancelamentoNfseDto ObterRetornoCancelamento()
        {
            var retornoEnvio = new RetornoCancelamentoNfseDto();
            // XDocument.Parse throws on an empty or malformed reply, and that exception is not
            // wrapped on its way to the caller.
            var xml = XDocument.Parse(XmlRetorno).Root;

            if (xml != null)
            {
                // Sucesso is looked up first in the xmldsig namespace, then with no namespace,
                // then in the cancel-reply namespace; the first match wins.
                XElement elementoSucesso = xml.Element(XName.Get("Sucesso", "http://www.w3.org/2000/09/xmldsig#")) ?? xml.Element(XName.Get("Sucesso"));
                if (elementoSucesso == null)
                    elementoSucesso = xml.Element(XName.Get("Sucesso", "http://www.ginfes.com.br/servico_cancelar_nfse_resposta"));
                
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                // FormatException for other text; a missing element counts as false.
                var sucesso = elementoSucesso != null ? System.Convert.ToBoolean(elementoSucesso.Value) : false;
                retornoEnvio.Sucesso = sucesso;

                string resultado = string.Empty;
                XElement erros = xml.Element(XName.Get("MensagemRetorno", "http://www.w3.org/2000/09/xmldsig#")) ?? xml.Element(XName.Get("MensagemRetorno"));
                if (erros == null)
                    erros = xml.Element(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/servico_cancelar_nfse_resposta"));

                // On failure the text is Codigo, Mensagem and Correcao, each followed by a
                // newline, with missing parts left empty. For example, Codigo "A" and Mensagem "B"
                // without Correcao give the lines "A", "B" and an empty third line. With no
                // MensagemRetorno the text stays empty.
                if (!sucesso)
                {
                    if (erros != null)
                    {
                        XElement Codigo = erros.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos")) ?? erros.Element(XName.Get("Codigo"));
                        XElement Mensagem = erros.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos")) ?? erros.Element(XName.Get("Mensagem"));
                        XElement Correcao = erros.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos")) ?? erros.Element(XName.Get("Correcao"));

                        resultado = string.Format("{0}{1}", Codigo != null ? Codigo.Value : string.Empty, System.Environment.NewLine);
                        resultado += string.Format("{0}{1}", Mensagem != null ? Mensagem.Value : string.Empty, System.Environment.NewLine);
                        resultado += string.Format("{0}{1}", Correcao != null ? Correcao.Value : string.Empty, System.Environment.NewLine);
                    }
                }
                else
                {
                    // On success a Mensagem from the reply is preferred; otherwise the fixed
                    // confirmation text is used.
                    if (erros != null)
                    {
                        XElement Mensagem = erros.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos")) ?? erros.Element(XName.Get("Mensagem"));
                        resultado = Mensagem != null ? Mensagem.Value : "A NFSe foi cancelada com sucesso.";
                    }
                    else
                        resultado = "A NFSe foi cancelada com sucesso.";
                }

                retornoEnvio.MensagemRetorno = resultado;

            }

            return retornoEnvio;
        }

        /// <summary>
        /// Replaces only provider data, certificate, URL and timeout; TipoOperacao and NumeroNfse
        /// keep their current values.
        /// </summary>
        public void SetarConfiguracao(string cnpj, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, int timeout)
        {
            CnpjPrestador = cnpj;
            InscricaoMunicipalPrestador = inscricaoMunicipal;
            UrlWebService = urlWebService;
            Certificado = certificado;
            TimeOut = timeout;
        }
    }
}
