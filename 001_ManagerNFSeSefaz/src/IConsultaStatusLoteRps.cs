/*
 * Contract for lot status queries: SetarConfiguracao takes provider, protocol, endpoint,
 * certificate, timeout and proxy, and ConsultarStatus returns a RetornoConsultarStatusLoteDto.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Sefaz
{
    public interface IConsultaStatusLoteRps
    {
        void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout, Proxy configProxy);
        RetornoConsultarStatusLoteDto ConsultarStatus();
    }
}
