/*
 * Looks up an NFSe by its RPS number, series and type through an implementation chosen by the type
 * argument, creating one T, configuring it in the constructor and forwarding each call to it; the
 * result is the same RetornoConsultaNFse the status query uses.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Sefaz
{
    public class ConsultarNFseRps<T> : IConsultarNFseRps where T : IConsultarNFseRps, new ()
    {
        private readonly IConsultarNFseRps ConsultaNFseRps;


        /// <summary>
        /// Unlike the other query wrappers it also takes a proxy setting, passed through unchanged
        /// with the other values.
        /// </summary>
        public ConsultarNFseRps(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo, string urlWebService, int timeout, X509Certificate2 certificado, Proxy configProxy)
        {
            ConsultaNFseRps = new T();
            ConsultaNFseRps.SetarConfiguracao(cnpj,inscricaoMunicipal,numeroRps,serie,tipo,urlWebService,timeout,certificado,configProxy);
        }

        public void SetarConfiguracao(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo, string urlWebService, int timeout, X509Certificate2 certificado, Proxy configProxy)
        {
            ConsultaNFseRps.SetarConfiguracao(cnpj, inscricaoMunicipal, numeroRps, serie, tipo, urlWebService, timeout, certificado, configProxy);
        }

        /// <summary>
        /// Executa o envio da nota fiscal para a consulta
        /// </summary>
        /// <returns></returns>
        public RetornoConsultaNFse ConsultarNFse()
        {
            return ConsultaNFseRps.ConsultarNFse();
        }
    }
}
