/*
 * Contract for querying an NFSe by its RPS: number, series and type come through SetarConfiguracao
 * with endpoint, timeout, certificate and proxy, so ConsultarNFse takes no arguments.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Sefaz
{
    public interface IConsultarNFseRps
    {
        void SetarConfiguracao(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo,
            string urlWebService, int timeout, X509Certificate2 certificado, Proxy ConfigProxy);
        RetornoConsultaNFse ConsultarNFse();
    }
}
