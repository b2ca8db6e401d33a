/*
 * Contract for NFSe queries: SetarConfiguracao takes provider identity, RPS number, series and
 * type, endpoint, timeout, certificate and proxy, and ConsultarNFse takes a note number.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Sefaz
{
    public interface IConsultaNFse
    {
        void SetarConfiguracao(string cnpj, string inscricaoMunicipal, int numeroRps, string serie, string tipo,
           string urlWebService, int timeout, X509Certificate2 certificado, Proxy configProxy);
        RetornoConsultaNFse ConsultarNFse(string numeroNota);
    }
}
