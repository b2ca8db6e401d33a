/*
 * Wraps a lot query chosen by the type argument: the constructor builds one T and hands it the
 * provider, protocol number, endpoint, certificate and timeout, and ConsultaLote forwards to it,
 * so the request and the reading of the reply happen inside T.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz
{
    public class ConsultaLoteRps<T> : IConsultaLoteRps where T : IConsultaLoteRps, new()
    {
        private readonly IConsultaLoteRps RecebimentoLoteRps;

        public ConsultaLoteRps(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout)
        {
            RecebimentoLoteRps = new T();
            RecebimentoLoteRps.SetarConfiguracao(cnpjPrestador, inscricaoMunicipalPrestador, numeroProtocolo, urlWebService, certificado, timeout);
        }

        /// <summary>
        /// Executa o envio da nota fiscal para a consulta
        /// </summary>
        /// <returns></returns>
        public RetornoConsultaLoteRpsDto ConsultaLote()
        {
            return RecebimentoLoteRps.ConsultaLote();
        }

        /// <summary>
        /// Reconfigures the same T instance built in the constructor; no new instance is created.
        /// </summary>
        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout)
        {
            RecebimentoLoteRps.SetarConfiguracao(cnpjPrestador, inscricaoMunicipalPrestador, numeroProtocolo, urlWebService, certificado, timeout);
        }
    }

    public class RetornoConsultaLoteRpsDto
    {
        public RetornoConsultaLoteRpsDto()
        {
            // Starts with an empty list so notes can be added without a null check, though the
            // public setter can still replace it.
            XmlNotas = new List<string>();
        }
        public string Protocolo { get; set; }
        public bool Erro
        {
            get
            {
                // True exactly when a message is present: null or "" gives false, "E4 texto" gives
                // true; the list of notes plays no part.
                return !string.IsNullOrEmpty(MensagemRetorno);
            }
        }
        public string MensagemRetorno { get; set; }
        public List<string> XmlNotas { get; set; }
    }
}
