/*
 * Contract for lot queries: SetarConfiguracao takes provider, protocol number, endpoint,
 * certificate and timeout, and ConsultaLote takes no arguments.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;

namespace ManagerNFSe.Sefaz
{
    public interface IConsultaLoteRps
    {
        RetornoConsultaLoteRpsDto ConsultaLote();
        void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout);
    }
}
