/*
 * Contract for sending an RPS lot: SetarConfiguracao takes only URL and certificate, EnviarLoteRps
 * sends the lot XML, and ObterRetornoServico fetches a result by note number.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo;

namespace ManagerNFSe.Sefaz
{
    public interface IEnvioLoteRps
    {
        RetornoEnvioLoteRpsDto EnviarLoteRps(string numeroNota, string XMLLote);

        RetornoEnvioLoteRpsDto ObterRetornoServico(string numeroNota);

        void SetarConfiguracao(string urlWebService, X509Certificate2 certificado);
    }
}
