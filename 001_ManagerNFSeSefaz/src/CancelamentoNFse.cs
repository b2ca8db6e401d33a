/*
 * Wraps a cancellation implementation chosen by the type argument: the wrapper creates one T with
 * its parameterless constructor and forwards configuration and cancellation to it, so all real
 * behaviour lives in T. After the parameterless constructor, SetarConfiguracao must run before
 * CancelarNFse, or T is used unconfigured.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz
{
    public class CancelamentoNFse<T> : ICancelamentoNFse where T : ICancelamentoNFse, new()
    {
        /// <summary>
        /// Held as the interface, so only ICancelamentoNFse members of T are reachable.
        /// </summary>
        private readonly ICancelamentoNFse CancelamentoNota;

        public CancelamentoNFse()
        {
            CancelamentoNota = new T();
        }

        public CancelamentoNFse(string cnpj, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, int timeout)
        {
            CancelamentoNota = new T();
            CancelamentoNota.SetarConfiguracao(cnpj, inscricaoMunicipal, certificado, urlWebService, timeout);
        }

        public void SetarConfiguracao(string cnpj, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, int timeout)
        {
            CancelamentoNota.SetarConfiguracao(cnpj, inscricaoMunicipal, certificado, urlWebService, timeout);
        }

        /// <summary>
        /// Executa o cancelamento da nota fiscal
        /// </summary>
        /// <returns></returns>
        public RetornoCancelamentoNfseDto CancelarNFse(string numeroNfse)
        {
            return CancelamentoNota.CancelarNFse(numeroNfse);
        }
    }

    /// <summary>
    /// Sucesso is a plain flag, unlike the Erro properties of the other result types, which derive
    /// from their message text.
    /// </summary>
    public class RetornoCancelamentoNfseDto
    {
        public bool Sucesso { get; set; }

        public DateTime Data { get; set; }

        public string MensagemRetorno { get; set; }
    }
}
