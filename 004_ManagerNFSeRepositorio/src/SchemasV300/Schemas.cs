/*
 * Opens the XSD files embedded in this assembly and pairs each stream with the target namespace it
 * is registered under, for use in XML validation. The set covers the version 3 request schemas,
 * the shared types, the XML signature schema, and two version 2 schemas kept under a separate
 * resource folder. Each call opens new streams, and the caller owns them and must dispose them.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ManagerNFSe.Repositorio.SchemasV300
{
    public static class Schemas
    {
        /// <summary>
        /// The dictionary is keyed by stream rather than by namespace, so a caller reads the value
        /// to learn which namespace a stream belongs to. A resource name that matches no embedded
        /// file gives a null stream, and the initializer then throws ArgumentNullException for the
        /// null key.
        /// </summary>
        public static Dictionary<Stream, string> ObterSchemas()
        {
            // Resource names are built from the default namespace, the folder and the file name,
            // so moving or renaming a .xsd file changes the name needed here.
            var nomeArquivoXsdEnvioRps = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_enviar_lote_rps_envio_v03.xsd");
            var nomeArquivoXsdCancelarNfse = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_cancelar_nfse_envio_v03.xsd");
            var nomeArquivoXsdConsultarNfse = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_consultar_nfse_envio_v03.xsd");
            var nomeArquivoXsdConsultarNfseRps = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_consultar_nfse_rps_envio_v03.xsd");
            var nomeArquivoXsdConsultaLoteRps = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_consultar_situacao_lote_rps_envio_v03.xsd");
            var nomeArquivoXsdTiposV03 = string.Format("ManagerNFSe.Repositorio.SchemasV300.tipos_v03.xsd");
            var nomeArquivoXsdConsultarLoteRps = string.Format("ManagerNFSe.Repositorio.SchemasV300.servico_consultar_lote_rps_envio_v03.xsd");
            var nomeArquivoXsdTiposAssinatura = string.Format("ManagerNFSe.Repositorio.SchemasV300.xmldsig-core-schema20020212_v03.xsd");


            // Ginfes V200 Schemas
            var nomeArquivoXsdTiposV2 = string.Format("ManagerNFSe.Repositorio.SchemasV200.tipos_v02.xsd");
            var nomeArquivoXsdEnvioLoteRpsV2 = string.Format("ManagerNFSe.Repositorio.SchemasV200.servico_enviar_lote_rps_envio_v02.xsd");


            // GetExecutingAssembly returns this assembly, so the .xsd files must be embedded in
            // this project.
            var xsdEnvioRps = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdEnvioRps);
            var xsdCancelamento = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdCancelarNfse);
            var xsdConsultarNfse = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdConsultarNfse);
            var xsdConsultarNfsePoRps = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdConsultarNfseRps);
            var xsdConsultarLoteRps = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdConsultaLoteRps);
            var xsdTipos = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdTiposV03);
            var xsdSituacaoLoteRps = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdConsultarLoteRps);
            var xsdTiposSignature = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdTiposAssinatura);

            var xsdTiposVersao2 = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdTiposV2);
            var xsdEnvioLoteRpsV2 = Assembly.GetExecutingAssembly().GetManifestResourceStream(nomeArquivoXsdEnvioLoteRpsV2);


            // xsdConsultarLoteRps holds the lot-status query schema and xsdSituacaoLoteRps holds
            // the lot query schema. Each is paired with the namespace of the file it was loaded
            // from. The two version 2 entries use namespaces without a file suffix.
            var schemas = new Dictionary<Stream, string>
                {
                    { xsdEnvioRps, "http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd" },
                    { xsdCancelamento, "http://www.ginfes.com.br/servico_cancelar_nfse_envio_v03.xsd" },
                    { xsdConsultarNfse, "http://www.ginfes.com.br/servico_consultar_nfse_envio_v03.xsd" },
                    { xsdConsultarNfsePoRps, "http://www.ginfes.com.br/servico_consultar_nfse_rps_envio_v03.xsd" },
                    { xsdConsultarLoteRps, "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_envio_v03.xsd" },
                    { xsdSituacaoLoteRps, "http://www.ginfes.com.br/servico_consultar_lote_rps_envio_v03.xsd" },
                    { xsdTipos, "http://www.ginfes.com.br/tipos_v03.xsd" },
                    { xsdTiposSignature, "http://www.w3.org/2000/09/xmldsig#" },

                    { xsdTiposVersao2, "http://www.ginfes.com.br/tipos" },
                    { xsdEnvioLoteRpsV2, "http://www.ginfes.com.br/servico_enviar_lote_rps_envio" }
                };
            return schemas;
        }
    }
}
