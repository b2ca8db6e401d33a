/*
 * Describes an installation's parameters as XML attributes and writes them as a single
 * self-closing ParametrosXml element. The element is built by string formatting instead of
 * XmlSerializer. GerarXml returns it wrapped in literal double quotes, and SalvarXml writes it
 * without quotes to a fixed file under C:\Temp.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace ManagerNFSe.Modelo
{
    [XmlRoot()]
    public class ParametrosXml
    {
        [XmlIgnore()]
        private const string NomeArquivo = "ParametrosManagerNFSe.XML";

        [XmlAttribute()]
        public string Aplicacao { get; set; }

        [XmlAttribute()]
        public string Instalacao { get; set; }

        [XmlAttribute()]
        public string Versao { get; set; }

        [XmlAttribute()]
        public string Data { get; set; }

        [XmlAttribute()]
        public string Download { get; set; }

        [XmlAttribute()]
        public string Origem { get; set; }
        
        [XmlAttribute()]
        public bool Update { get; set; }

        [XmlAttribute()]
        public string VersaoBase { get; set; }

        public string GerarXml()
        {
            StringBuilder sb = new StringBuilder();
            // The leading and trailing quote characters are part of the returned text.
            sb.Append("\"<ParametrosXml");
            // Values are inserted exactly as given; a null value prints as an empty attribute.
            sb.Append(String.Format(" Aplicacao='{0}'", Aplicacao));
            sb.Append(String.Format(" Instalacao='{0}'", Instalacao));
            sb.Append(String.Format(" Versao='{0}'", Versao));
            sb.Append(String.Format(" Data='{0}'", Data));
            sb.Append(String.Format(" Download='{0}'", Download));
            sb.Append(String.Format(" Origem='{0}'", Origem));
            // A bool formats as True or False.
            sb.Append(String.Format(" Update='{0}'", Update));
            sb.Append(String.Format(" VersaoBase='{0}'", VersaoBase));
            sb.Append(" />\"");

            return sb.ToString();
        }

        public void SalvarXml()
        {
            try
            {
                // Does nothing if the folder already exists.
                Directory.CreateDirectory(@"C:\Temp");
                var caminho = string.Format(@"C:\Temp\{0}", NomeArquivo);
                StringBuilder sb = new StringBuilder();

                sb.Append("<ParametrosXml");
                sb.Append(String.Format(" Aplicacao='{0}'", Aplicacao));
                sb.Append(String.Format(" Instalacao='{0}'", Instalacao));
                sb.Append(String.Format(" Versao='{0}'", Versao));
                sb.Append(String.Format(" Data='{0}'", Data));
                sb.Append(String.Format(" Download='{0}'", Download));
                sb.Append(String.Format(" Origem='{0}'", Origem));
                sb.Append(String.Format(" Update='{0}'", Update));
                sb.Append(String.Format(" VersaoBase='{0}'", VersaoBase));
                sb.Append(" />");

                // Replaces any earlier file at this path.
                File.WriteAllText(caminho, sb.ToString());
            }
            catch (Exception ex)
            {
                // Only the original error's message is kept; its type and stack trace are not
                // carried over.
                throw new ApplicationException(String.Format("Erro ao criar XML: {0}", ex.Message));
            }
        }

    }
}
