using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class BancoDados
    {
        public BancoDados()
        {
            MensagemValidacao = new List<string>();
        }

        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        [XmlElement()]
        public ProviderBanco TipoBanco { get; set; }

        /// <summary>
        /// True when ConnectionStringArquivo holds the encrypted text.
        /// </summary>
        [XmlElement(), Browsable(false)]
        public bool Criptografado { get; set; }

        /// <summary>
        /// The connection string as stored in the file.
        /// </summary>
        [XmlElement("ConnectionString"), Browsable(false)]
        public string ConnectionStringArquivo { get; set; }

        /// <summary>
        /// Always the plain connection string; setting it leaves the section to be encrypted again.
        /// </summary>
        [XmlIgnore()]
        public string ConnectionString
        {
            get { return Criptografado ? Criptografia.Descriptografar(ConnectionStringArquivo) : ConnectionStringArquivo; }
            set
            {
                ConnectionStringArquivo = value;
                Criptografado = false;
            }
        }

        /// <summary>
        /// The caller sets Criptografado afterwards.
        /// </summary>
        public void Criptografar()
        {
            ConnectionStringArquivo = Criptografia.Criptografar(ConnectionStringArquivo);
        }

        public bool Validar()
        {
            MensagemValidacao.Clear();

            if (string.IsNullOrEmpty(ConnectionStringArquivo))
                MensagemValidacao.Add("É preciso informar a string de conexão com o banco de dados");

            return MensagemValidacao.Count == 0 ? true : false;
        }

        public enum ProviderBanco
        {
            [XmlEnum(Name = "SqlServer")]
            SqlServer = 0,
            [XmlEnum(Name = "Firebird")]
            Firebird = 1
        }
    }
}
