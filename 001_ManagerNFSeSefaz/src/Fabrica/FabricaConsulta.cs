/*
 * Creates the query objects for the NFS-e web service: the contents of an RPS batch, the status of
 * a batch, an NFS-e by its RPS, the situation of an NFS-e, and NFS-e by provider. Each static
 * method is a one-step factory that receives the operation type, web service type, provider
 * identifiers, certificate, URL, timeout and proxy settings, and returns an interface backed by a
 * class from ConsultaGinfes. The class keeps no state, so the methods can be called in any order,
 * and every call returns a fresh object.
 */
using ManagerNFSe.Modelo;
using static ManagerNFSe.Modelo.Dto.WebService;
using System.Security.Cryptography.X509Certificates;

namespace ManagerNFSe.Sefaz.Fabrica
{
    public class FabricaConsulta
    {
        /// <summary>
        /// Builds the query for a batch already sent, identified by numeroProtocolo; cnpjPrestador
        /// through configProxy are passed to ConsultaLoteRpsGinfes in the order received, so
        /// positions here and in that constructor must stay aligned.
        /// </summary>
        public static IConsultaLoteRps NovaConsultaLoteRps(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpjPrestador,
                string inscricaoMunicipalPrestador,
                string numeroProtocolo,
                string urlWebService,
                X509Certificate2 certificado,
                int timeout,
                Modelo.Dto.Proxy configProxy)
        {
            // The local starts as null but is replaced on the next line, so the method returns the
            // new object or lets the constructor's exception propagate.
            IConsultaLoteRps retorno = null;
            retorno = new ConsultaGinfes.ConsultaLoteRpsGinfes(tipoOperacao,
                                                               cnpjPrestador,
                                                               inscricaoMunicipalPrestador,
                                                               numeroProtocolo,
                                                               urlWebService,
                                                               certificado,
                                                               timeout,
                                                               configProxy);
            return retorno;
        }

        /// <summary>
        /// Takes exactly the same inputs, in the same order, as NovaConsultaLoteRps, so one set of
        /// values (protocol, provider, certificate, URL, timeout, proxy) can build both objects;
        /// this one is a ConsultaStatusLoteRpsGinfes behind IConsultaStatusLoteRps.
        /// </summary>
        public static IConsultaStatusLoteRps NovaConsultaStatusLoteRps(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpjPrestador,
                string inscricaoMunicipalPrestador,
                string numeroProtocolo,
                string urlWebService,
                X509Certificate2 certificado,
                int timeout,
                Modelo.Dto.Proxy configProxy)
        {
            IConsultaStatusLoteRps retorno = null;
            retorno = new ConsultaGinfes.ConsultaStatusLoteRpsGinfes(tipoOperacao,
                                                                     cnpjPrestador,
                                                                     inscricaoMunicipalPrestador,
                                                                     numeroProtocolo,
                                                                     urlWebService,
                                                                     certificado,
                                                                     timeout,
                                                                     configProxy);
            return retorno;
        }

        /// <summary>
        /// Identifies the RPS by numeroRps together with serie and tipo; numeroRps is an int here,
        /// whereas NovaConsultaSituacaoNFse takes it as a string, so callers holding one form must
        /// convert for the other.
        /// </summary>
        public static IConsultarNFseRps NovaConsultaNFseRps(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpj,
                string inscricaoMunicipal,
                int numeroRps,
                string serie,
                string tipo,
                string urlWebService,
                int timeout,
                X509Certificate2 certificado,
                Modelo.Dto.Proxy configProxy)
        {
            IConsultarNFseRps retorno = null;
            // The constructor receives timeout before certificado, matching this method's own
            // parameter order.
            retorno = new ConsultaGinfes.ConsultarNFseRpsGinfes(tipoOperacao,
                                                                cnpj,
                                                                inscricaoMunicipal,
                                                                numeroRps,
                                                                serie,
                                                                tipo,
                                                                urlWebService,
                                                                timeout,
                                                                certificado,
                                                                configProxy);
            return retorno;
        }

        /// <summary>
        /// The argument order changes here: ConsultaSituacaoNFseGinfes receives certificado and
        /// urlWebService before numeroRps, while this method takes numeroRps first. Keep the
        /// mapping by name when editing, because swapping two string arguments such as
        /// urlWebService and numeroRps would still compile.
        /// </summary>
        public static IConsultaSituacaoNFse NovaConsultaSituacaoNFse(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpj,
                string inscricaoMunicipal,
                string numeroRps,
                string urlWebService,
                int timeout,
                X509Certificate2 certificado,
                Modelo.Dto.Proxy configProxy)
        {
            IConsultaSituacaoNFse retorno = null;
            retorno = new ConsultaGinfes.ConsultaSituacaoNFseGinfes(tipoOperacao,
                                                                    cnpj,
                                                                    inscricaoMunicipal,
                                                                    certificado,
                                                                    urlWebService,
                                                                    numeroRps,
                                                                    timeout,
                                                                    configProxy);
            return retorno;
        }

        /// <summary>
        /// Needs neither a protocol nor an RPS number; only the provider identifiers, URL,
        /// certificate, timeout and proxy reach ConsultarNFseGinfes, which is returned as
        /// IConsultaNFse.
        /// </summary>
        public static IConsultaNFse NovaConsultaNFse(
                TipoOperacao tipoOperacao,                
                Modelo.Dto.WebService.TipoWebService tipoWebService,
                string cnpjPrestador,
                string inscricaoMunicipalPrestador,
                string urlWebService,
                X509Certificate2 certificado,
                int timeout,
                Modelo.Dto.Proxy configProxy)
        {
            IConsultaNFse retorno = null;
            retorno = new ConsultaGinfes.ConsultarNFseGinfes(tipoOperacao,
                                                             cnpjPrestador,
                                                             inscricaoMunicipalPrestador,
                                                             urlWebService,
                                                             certificado,
                                                             timeout,
                                                             configProxy);
            return retorno;
        }
    }
}
