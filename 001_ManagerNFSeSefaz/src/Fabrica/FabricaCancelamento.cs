/*
 * Builds the object that cancels an NFS-e and hands it back as ICancelamentoNFse, so callers
 * depend only on the interface and not on the concrete class.
 */
using static ManagerNFSe.Modelo.Dto.WebService;
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz.Fabrica
{
    public class FabricaCancelamento
    {
        /// <summary>
        /// Each call creates a new CancelamentoNFseGinfes from tipoOperacao, cnpj,
        /// inscricaoMunicipal, certificado, urlWebService and timeout, in the order they were
        /// received; unlike the consultation factories, it takes no proxy settings.
        /// </summary>
        public static ICancelamentoNFse NovoCancelamentoNFse (
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpj,
                string inscricaoMunicipal,
                X509Certificate2 certificado,
                string urlWebService,
                int timeout)
        {
            ICancelamentoNFse retorno = null;
            retorno = new CancelamentoGinfes.CancelamentoNFseGinfes(tipoOperacao,
                                                                     cnpj,
                                                                     inscricaoMunicipal,
                                                                     certificado,
                                                                     urlWebService,
                                                                     timeout);
            return retorno;
        }
    }
}
