/*
 * Contract for NFSe status queries: the note number arrives through SetarConfiguracao with
 * provider, certificate, URL and timeout, so ConsultarNFse takes no arguments.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;

namespace ManagerNFSe.Sefaz
{
    public interface IConsultaSituacaoNFse
    {
        RetornoConsultaNFse ConsultarNFse();
        void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, string numeroNfse, int timeOut);
    }
}
