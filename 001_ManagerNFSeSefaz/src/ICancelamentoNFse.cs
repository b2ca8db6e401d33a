/*
 * Contract for NFSe cancellation: SetarConfiguracao takes provider identity, certificate, endpoint
 * and timeout, and CancelarNFse cancels one note by its number.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;

namespace ManagerNFSe.Sefaz
{
    public interface ICancelamentoNFse
    {
        void SetarConfiguracao(string cnpj, string inscricaoMunicipal, X509Certificate2 certificado, string urlWebService, int timeout);
        RetornoCancelamentoNfseDto CancelarNFse(string numeroNfse);
    }
}
