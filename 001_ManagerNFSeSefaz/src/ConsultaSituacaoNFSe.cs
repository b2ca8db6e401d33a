/*
 * Queries one NFSe's status through an implementation chosen by the type argument: the constructor
 * creates a T and hands it the provider, certificate, endpoint, note number and timeout, and
 * ConsultarNFse forwards to it, returning a result whose Erro flag depends only on the message
 * text.
 */
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz
{
    public class ConsultaSituacaoNFse<T> : IConsultaSituacaoNFse where T : IConsultaSituacaoNFse, new()
    {
        private IConsultaSituacaoNFse ConsultaSituacao;

        public ConsultaSituacaoNFse(string cnpjPrestador, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, string numeroNfse, int timeOut)
        {
            ConsultaSituacao = new T();
            ConsultaSituacao.SetarConfiguracao(cnpjPrestador, inscricaoMunicipal, certificado, urlWebService, numeroNfse, timeOut);
        }

        /// <summary>
        /// Executa o envio da nota fiscal para a consulta
        /// </summary>
        /// <returns></returns>
        public RetornoConsultaNFse ConsultarNFse()
        {
            return ConsultaSituacao.ConsultarNFse();
        }

        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, string numeroNfse, int timeOut)
        {
            ConsultaSituacao.SetarConfiguracao(cnpjPrestador, inscricaoMunicipal, certificado, urlWebService, numeroNfse, timeOut);
        }
    }

    /// <summary>
    /// Also returned by ConsultarNFseRps, so both NFSe queries share one result shape.
    /// </summary>
    public class RetornoConsultaNFse
    {
        public string XmlNotas { get; set; }

        public string MensagemRetorno { get; set; }

        /// <summary>
        /// Set independently of Erro, so a cancelled note can come back with no error message.
        /// </summary>
        public bool NotaCancelada { get; set; }

        public bool Erro
        {
            get
            {
                return !string.IsNullOrEmpty(MensagemRetorno);
            }
        }
    }
}
