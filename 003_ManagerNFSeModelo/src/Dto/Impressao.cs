/*
 * Holds the printing, PDF export and e-mail settings stored in the configuration XML, with nested
 * Email settings and a sort option. Validar clears and refills MensagemValidacao. It checks a
 * field only when its feature is on: the search interval for automatic printing, the export path
 * for PDF export, and the SMTP server and sender for e-mail. Email keeps its password encrypted in
 * the file. Its Criptografar and Descriptografar flip Criptografado, so neither one runs twice on
 * the same value.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class Impressao
    {
        public Impressao()
        {
            MensagemValidacao = new List<string>();
            // ConfigEmail starts non-null so its fields can be set at once. Validar still checks
            // for null because the setter can clear it.
            ConfigEmail = new Email();
        }

        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        [XmlElement()]
        public bool ImpressaoLocal { get; set; }

        [XmlElement()]
        public bool ImpressaoAutomatica { get; set; }

        /// <summary>
        /// Seconds between two searches of the printing folder.
        /// </summary>
        [XmlElement()]
        public int IntervaloPesquisa { get; set; }

        [XmlElement()]
        public string LayoutPersonalizado { get; set; }

        [XmlElement()]
        public string CaminhoLogotipo { get; set; }

        [XmlElement()]
        public string CaminhoArquivoExportacao { get; set; }

        [XmlElement()]
        public string CaminhoArquivoPdfBoleto { get; set; }

        [XmlElement()]
        public bool HabilitarExportacaoPdf { get; set; }

        [XmlElement()]
        public bool SepararDescricaoValor { get; set; }

        [XmlElement()]
        public bool EnviarEmail { get; set; }

        [XmlElement()]
        public TipoOrdenacao Ordenacao { get; set; }

        [XmlElement()]
        public Email ConfigEmail { get; set; }

        public bool Validar()
        {
            MensagemValidacao.Clear();

            // The interval matters only with automatic printing on. For example,
            // ImpressaoAutomatica false with IntervaloPesquisa 0 passes, while true with 0 or -5
            // fails.
            if (ImpressaoAutomatica && IntervaloPesquisa <= 0)
                MensagemValidacao.Add("É preciso informar o intervalo de pesquisa da impressão automática");

            // Only a null or empty path is rejected; the path is not checked on disk.
            if (HabilitarExportacaoPdf && string.IsNullOrEmpty(CaminhoArquivoExportacao))
                MensagemValidacao.Add("É preciso informar o caminho do arquivo de exportação");

            // A null ConfigEmail short-circuits before its fields are read. One message covers all
            // three failing cases.
            if (EnviarEmail && (ConfigEmail == null || string.IsNullOrEmpty(ConfigEmail.ServidorSmtp) || string.IsNullOrEmpty(ConfigEmail.EmailRemetente)))
                MensagemValidacao.Add("É preciso informar o servidor smtp e o e-mail do remetente");

            // True only when none of the three rules added a message.
            return MensagemValidacao.Count == 0 ? true : false;
        }

        public enum TipoOrdenacao
        {
            /// <summary>
            /// The explicit XmlEnum names fix the text stored in the file; here they match the
            /// member names.
            /// </summary>
            [XmlEnum(Name = "Nenhuma")]
            Nenhuma = 0,
            [XmlEnum(Name = "OrdenarPorDescricaoItem")]
            OrdenarPorDescricaoItem = 1
        }

        [XmlRoot()]
        public class Email
        {
            public Email()
            {
                // Starts empty rather than null, so an unset body is still written as an element.
                CorpoEmail = string.Empty;
            }

            [XmlElement()]
            public string ServidorSmtp { get; set; }

            [XmlElement()]
            public int Porta { get; set; }

            [XmlElement()]
            public string Usuario { get; set; }

            /// <summary>
            /// Encrypted while Criptografado is set, as it is stored in the file.
            /// </summary>
            [XmlElement()]
            public string Senha { get; set; }

            /// <summary>
            /// Hidden from property grids. It tells whether Senha currently holds ciphertext.
            /// </summary>
            [XmlElement(), Browsable(false)]
            public bool Criptografado { get; set; }

            [XmlElement()]
            public bool UsarSsl { get; set; }

            [XmlElement()]
            public string EmailRemetente { get; set; }

            [XmlElement()]
            public bool CopiaEmitente { get; set; }

            [XmlElement()]
            public string CorpoEmail { get; set; }

            public void Criptografar()
            {
                // The guard keeps a second call from encrypting the ciphertext again.
                if (Criptografado) return;

                // A null or empty Senha stays as it is, but the flag still becomes true;
                // Descriptografar then returns it unchanged.
                Senha = Criptografia.Criptografar(Senha);
                Criptografado = true;
            }

            /// <summary>
            /// Leaves the plain password in place for sending.
            /// </summary>
            public void Descriptografar()
            {
                // Without this guard, plain text would go to Base64 decoding and fail.
                if (!Criptografado) return;

                Senha = Criptografia.Descriptografar(Senha);
                Criptografado = false;
            }
        }
    }
}
