/*
 * Holds one company's settings as an XML-serializable object with these sections: directories,
 * certificate name, proxy, system, web service, printing, database and issuer. The constructor
 * creates each section, so none starts null. Validar calls each section's own Validar and records
 * one generic message per failed section in MensagemValidacao. The certificate is looked up by
 * name on first use and then cached, and two helpers turn its expiry date into display text.
 * Equality compares only the company name, which the master collection uses as its key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class ConfigAplicacaoDto
    {
        [XmlIgnore()]
        public const string NomeArquivoConfiguracao = "Configuracao.xml";

        /// <summary>
        /// Left out of the XML and cleared at the start of every Validar call, so it holds only the
        /// result of the latest validation.
        /// </summary>
        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        [XmlElementAttribute()]
        public DiretorioAplicacao DiretoriosAplicacao { get; set; }

        [XmlElementAttribute()]
        public string NomeCertificado { get; set; }

        [XmlElementAttribute()]
        public Proxy ConfigProxy { get; set; }

        private Emitente emitente = null;

        [XmlIgnore()]
        private X509Certificate2 certificado = null;

        [XmlIgnore()]
        public X509Certificate2 Certificado
        {
            get
            {
                // The lookup runs only while nothing is cached. Once a certificate is found, it is
                // reused until the setter replaces it.
                if (certificado == null)
                {
                    // This local variable shadows the field of the same name, which is why the
                    // field is reached through this.
                    CertificadoDigital certificado = new CertificadoDigital();

                    // A missing name returns null without caching anything, so a name set later
                    // still triggers a lookup.
                    if (NomeCertificado == null)
                    {
                        return null;
                    }

                    this.certificado = certificado.BuscarCertificado(NomeCertificado);
                }

                return this.certificado;
            }
            set
            {
                this.certificado = value;
            }
        }

        [XmlIgnore()]
        public string EmpresaAtual
        {
            get
            {
                // Returns an empty string rather than null when the system section is absent.
                // SetarConfiguracaoAtual in the master class compares names through this property.
                if (ConfigSistema != null)
                    return ConfigSistema.NomeEmpresa;
                else return string.Empty;
            }
        }

        [XmlElement()]
        public Sistema ConfigSistema { get; set; }

        [XmlElement()]
        public WebService ConfigWebService { get; set; }

        [XmlElement()]
        public Impressao ConfigImpressao { get; set; }

        [XmlElement()]
        public BancoDados ConfigBancoDados { get; set; }

        [XmlElement()]
        public Emitente Emitente
        {
            get
            {
                // The getter creates an issuer on first access, so it never returns null, even
                // after the setter was given null.
                if (emitente == null)
                {
                    emitente = new Emitente();
                }
                return emitente;
            }
            set { emitente = value; }
        }

        public bool Validar()
        {
            MensagemValidacao.Clear();

            // Each section validates itself and keeps its own detailed messages; only one generic
            // message per section lands here.
            if (DiretoriosAplicacao == null || !DiretoriosAplicacao.Validar())
                MensagemValidacao.Add("A configuração de diretórios não está válida, preencha os dados corretamente");

            if (Emitente == null || !Emitente.Validar())
                MensagemValidacao.Add("A configuração do emitente não está válida, preencha os dados corretamente");

            if (ConfigImpressao == null || !ConfigImpressao.Validar())
                MensagemValidacao.Add("A configuração de impressão não está válida, preencha os dados corretamente");

            if (ConfigSistema == null || !ConfigSistema.Validar())
                MensagemValidacao.Add("A configuração do tipo do sistema não está válida, preencha os dados corretamente");

            if (ConfigWebService == null || !ConfigWebService.Validar())
                MensagemValidacao.Add("A configuração do webservice não está válida, preencha os dados corretamente");
            
            // The database section is required only for Ixvinia2003.
            if(ConfigSistema != null && ConfigSistema.Tipo == Sistema.TipoSistema.Ixvinia2003)
            {
                if (ConfigBancoDados == null || !ConfigBancoDados.Validar())
                    MensagemValidacao.Add("A configuração do banco de dados não está válida, preencha os campos corretamente");
            }

            return MensagemValidacao.Count == 0 ? true : false;
        }

        public string VerificarValidadeCertificado()
        {
            if (Certificado == null)
            {
                return "Nenhum Certificado Encontrado";
            }

            // GetExpirationDateString gives the expiry as local-time text, which is parsed again
            // so the time part can be dropped.
            var dataRecebimento = Certificado.GetExpirationDateString();
            var dataParametro = DateTime.Now;
            // Any expiry on or before the date 30 days ahead counts as near, including
            // certificates that have already expired. For example, an expiry 10 days out returns
            // the warning, while one 45 days out falls through and returns the date text.
            var dataFinal = dataParametro.AddDays(30);

            DateTime dataAux;
            // When parsing succeeds, the text is normalized to the current culture's short date,
            // and the conversion and the final return below both use that form.
            if (!string.IsNullOrEmpty(dataRecebimento) && DateTime.TryParse(dataRecebimento, out dataAux))
            {
                dataRecebimento = dataAux.Date.ToShortDateString();
            }

            try
            {
                var dataTeste = Convert.ToDateTime(dataRecebimento).Date;

                if (dataFinal.Date >= dataTeste)
                {
                    return string.Format("Certificado digital expirará em: {0}", dataTeste.ToString("dd/MM/yyyy"));
                }
            }
            catch (Exception)
            {

            }
            // Reached when the expiry is more than 30 days away or the text could not be
            // converted. The expiry text is then returned as it stands.
            return dataRecebimento;
        }

        public string ObterDataValidadeCertificado()
        {
            if (Certificado == null) return string.Empty;

            // Convert.ToDateTime throws if the expiry text cannot be read in the current culture,
            // and nothing here catches it.
            var dataRecebimento = Convert.ToDateTime(Certificado.GetExpirationDateString()).Date;
            // In a custom format, '/' is replaced by the current culture's date separator.
            return string.Format("{0}", dataRecebimento.ToString("yyyy/MM/dd"));
        }

        /// <summary>
        /// XmlSerializer calls this constructor before reading, so any section absent from the file
        /// keeps these defaults.
        /// </summary>
        public ConfigAplicacaoDto()
        {
            DiretoriosAplicacao = new DiretorioAplicacao();
            ConfigProxy = new Proxy();
            ConfigSistema = new Sistema();
            ConfigWebService = new WebService();
            Emitente = new Emitente();
            ConfigImpressao = new Impressao();
            ConfigBancoDados = new BancoDados();
            MensagemValidacao = new List<string>();
        }

        public override bool Equals(object obj)
        {
            // Matches on NomeEmpresa only. If this object has no system section the result is
            // false; if the other object has none, its name counts as an empty string.
            if (ConfigSistema != null && obj != null)
                return this.ConfigSistema.NomeEmpresa == (((ConfigAplicacaoDto)obj).ConfigSistema != null ? ((ConfigAplicacaoDto)obj).ConfigSistema.NomeEmpresa : string.Empty);
            else return false;
        }
    }
}
