/*
 * Builds the object that submits an RPS batch, returning it as IEnvioLoteRps; each call creates a
 * new EnvioLoteRpsGinfes.
 */
using ManagerNFSe.Modelo;
using static ManagerNFSe.Modelo.Dto.WebService;
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz.Fabrica
{
    public class FabricaEnvio
    {
        /// <summary>
        /// Only tipoOperacao, urlWebService, certificado and ConfigProxy are passed to the
        /// constructor; no provider identifiers or timeout are passed here, unlike the consultation
        /// factories.
        /// </summary>
        public static IEnvioLoteRps NovoEnvioLoteRps(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string urlWebService,
                X509Certificate2 certificado,
                Modelo.Dto.Proxy ConfigProxy)
        {
            IEnvioLoteRps retorno = null;
            retorno = new EnvioGinfes.EnvioLoteRpsGinfes(tipoOperacao,
                                                          urlWebService,
                                                          certificado,
                                                          ConfigProxy);
            return retorno;
        }
    }
}
