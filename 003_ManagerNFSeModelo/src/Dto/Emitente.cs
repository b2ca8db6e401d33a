/*
 * Holds the provider's registration and tax settings, which XmlSerializer writes and reads.
 * Validar rebuilds MensagemValidacao and returns true only when both the CNPJ and the municipal
 * registration are filled.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class Emitente
    {
        public Emitente()
        {
            MensagemValidacao = new List<string>();
            // Both lists start empty, so a new instance can be filled or validated without null
            // checks.
            CodigosTributacao = new List<CodigoTributacao>();
        }

        /// <summary>
        /// Left out of the XML; it only holds the messages of the last Validar call.
        /// </summary>
        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        [XmlElement()]
        public string CnpjPrestador { get; set; }

        [XmlElement()]
        public string InscricaoMunicipal { get; set; }

        [XmlElement()]
        public string CodigoCnae { get; set; }

        /// <summary>
        /// XmlElement on a list writes each entry as its own repeated CodigosTributacao element,
        /// with no wrapping element.
        /// </summary>
        [XmlElement()]
        public List<CodigoTributacao> CodigosTributacao { get; set; }

        [XmlElement()]
        public bool OptanteSimplesNacional { get; set; }

        [XmlElement()]
        public bool IncentivadorCultural { get; set; }

        [XmlElement()]
        public RegimeTributacao TipoRegimeTributacao { get; set; }

        [XmlElement()]
        public string CodObra { get; set; }

        [XmlElement()]
        public string CodArt { get; set; }

        public bool Validar()
        {
            // Cleared first so that messages from an earlier call do not pile up.
            MensagemValidacao.Clear();

            if (string.IsNullOrEmpty(CnpjPrestador))
                MensagemValidacao.Add("É preciso informar o CNPJ do prestador");

            if (string.IsNullOrEmpty(InscricaoMunicipal))
                MensagemValidacao.Add("É preciso informar a inscrição municipal do prestador");

            // An empty CnpjPrestador or InscricaoMunicipal each adds one message, so both missing
            // gives two messages and false.
            return MensagemValidacao.Count == 0 ? true : false;
        }

        [XmlRoot()]
        public class CodigoTributacao
        {
            [XmlElement()]
            public string CodServicoAtividade { get; set; }

            [XmlElement()]
            public string CodTribServicoAtividade { get; set; }
        }

        /// <summary>
        /// Nenhum comes first so that the default value writes no RegimeEspecialTributacao.
        /// </summary>
        public enum RegimeTributacao
        {
            Nenhum,
            /// <summary>
            /// Members are written by name, so renaming one keeps existing files from reading back.
            /// </summary>
            GinfesAliquotaFixa,
            MicroEmpresaMunicipal,
            MicroEmpresaRequisitos,
            Isento,
            Imunidade,
            ExigibilidadeSuspensa
        }
    }
}
