/*
 * Builds small XML documents with a Retorno root for note results as text, saves them to files in
 * a directory, and reads them back into EstruturaArquivoDto. The GerarArquivo overloads and
 * GerarRetornoIXVINIA50 assemble the XML with StringBuilder. The Salvar methods parse that text
 * with XDocument and save it under names made from the note number and a suffix such as _TRAT,
 * _RET or _ERRO. LerDadosArquivo reverses the DTO form of GerarArquivo, and
 * ObterNumeroNotaNomeArquivo gets the number back from such a file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace ManagerNFSe.Repositorio.Engine
{
    public class UtilGeradorArquivo
    {
        /// <summary>
        /// The message is escaped, so a message holding "&lt;" or "&amp;" is kept as text.
        /// </summary>
        public static string GerarArquivo(string lote, string mensagem)
        {
            StringBuilder builderRetorno = new StringBuilder();
            builderRetorno.AppendLine("<Retorno>");
            // The number is inserted unescaped, so it must not contain markup characters.
            // Otherwise XDocument.Parse in the Salvar methods throws. For example, "12" and
            // "Falha" give <NumeroNota>12</NumeroNota> and <Mensagem>Falha</Mensagem> inside
            // Retorno.
            builderRetorno.AppendLine(String.Format("<NumeroNota>{0}</NumeroNota>", lote));
            builderRetorno.AppendLine(String.Format("<Mensagem>{0}</Mensagem>", SecurityElement.Escape(mensagem)));
            builderRetorno.AppendLine("</Retorno>");

            return builderRetorno.ToString();
        }

        public static string GerarArquivo(EstruturaArquivoDto arquivoRetorno)
        {
            StringBuilder builderRetorno = new StringBuilder();
            builderRetorno.AppendLine("<Retorno>");
            builderRetorno.AppendLine(String.Format("<NumeroNota>{0}</NumeroNota>", arquivoRetorno.Numero));
            builderRetorno.AppendLine(String.Format("<Mensagem>{0}</Mensagem>", SecurityElement.Escape(arquivoRetorno.Mensagem)));
            // The enum is written by its name, such as Autorizada, which is the text that
            // Enum.Parse in LerDadosArquivo expects.
            builderRetorno.AppendLine(String.Format("<Status>{0}</Status>", arquivoRetorno.Status));
            if (!(arquivoRetorno.Erro))
            {
                builderRetorno.AppendLine(String.Format("<NumeroProtocolo>{0}</NumeroProtocolo>", arquivoRetorno.NumeroProtocolo));
            }            
            builderRetorno.AppendLine(String.Format("<EmailTomador>{0}</EmailTomador>", SecurityElement.Escape(arquivoRetorno.EmailTomador)));
            // XmlRetorno is inserted raw, as markup rather than text, so it must be well-formed
            // XML or empty for the result to parse.
            builderRetorno.AppendLine(String.Format("<XmlRetorno>{0}</XmlRetorno>", arquivoRetorno.XmlRetorno));
            builderRetorno.AppendLine("</Retorno>");          

            return builderRetorno.ToString();
        }

        /// <summary>
        /// Each key becomes an element name, so keys must be valid XML names; values are escaped.
        /// </summary>
        public static string GerarRetornoIXVINIA50(Dictionary<string, string> parametros)
        {
            StringBuilder builderRetorno = new StringBuilder();
            builderRetorno.AppendLine("<Retorno>");
            // Elements follow the dictionary's enumeration order; {"Codigo":"1"} becomes
            // <Codigo>1</Codigo>.
            foreach (KeyValuePair<string, string> item in parametros)
            {
                builderRetorno.AppendLine(String.Format("<{0}>{1}</{0}>", item.Key, SecurityElement.Escape(item.Value)));
            }
            builderRetorno.AppendLine("</Retorno>");

            return builderRetorno.ToString();
        }

        public static void SalvarArquivoTratamento(string diretorio, EstruturaArquivoDto arquivoDTO)
        {
            // Parsing happens before the delete, so malformed content throws and leaves any
            // existing file in place.
            XDocument arquivoParaSalvar = XDocument.Parse(GerarArquivo(arquivoDTO), LoadOptions.PreserveWhitespace);
            // Numero "15" and diretorio "C:\ret" give C:\ret\15_TRAT.xml.
            String NomeArquivo = diretorio + "\\" + arquivoDTO.Numero + "_TRAT.xml";

            try
            {
                // Any failure here is ignored; Save below overwrites or creates the file either
                // way.
                File.Delete(NomeArquivo);
            }
            catch
            { }
            arquivoParaSalvar.Save(NomeArquivo);
        }

        public static void SalvarArquivo(string diretorio, EstruturaArquivoDto arquivoRetorno)
        {
            // The suffix depends on Erro: NumeroProtocolo "" with Numero "15" gives 15_ERRO.xml,
            // and a protocol present gives 15_RET.xml.
            string nomeArquivoPath = diretorio + "\\" + arquivoRetorno.Numero + (arquivoRetorno.Erro ? "_ERRO.xml" : "_RET.xml");
            string xmlConvertido = GerarArquivo(arquivoRetorno);
            if (!string.IsNullOrEmpty(xmlConvertido))
            {
                xmlConvertido = ConvertStringToUtf8(xmlConvertido);
                xmlConvertido.Replace("&", " ");
            }
            XDocument arquivoParaSalvar = XDocument.Parse(xmlConvertido, LoadOptions.PreserveWhitespace);
            try
            {
                File.Delete(nomeArquivoPath);
            }
            catch
            { }

            arquivoParaSalvar.Save(nomeArquivoPath);
        }

        public static void SalvarArquivo(string diretorio, string numero, string mensagem)
        {
            // This overload always writes an _ERRO file and has no status or protocol.
            string nomeArquivoPath = String.Format("{0}\\{1}_ERRO.xml", diretorio, numero);
            XDocument arquivoParaSalvar = XDocument.Parse(GerarArquivo(numero, mensagem), LoadOptions.PreserveWhitespace);
            try
            {
                File.Delete(nomeArquivoPath);
            }
            catch 
            { }
            
            arquivoParaSalvar.Save(nomeArquivoPath);
        }

        public static void SalvarRetornoIXVINIA50(string diretorio, string xmlArquivo, string nomeArquivo)
        {
            // nomeArquivo is used as given, so it must include the extension. Unlike the other
            // Salvar methods, there is no delete first; Save replaces an existing file.
            string nomeArquivoPath = String.Format("{0}\\{1}", diretorio, nomeArquivo);
            XDocument arquivoParaSalvar = XDocument.Parse(xmlArquivo, LoadOptions.PreserveWhitespace);
            arquivoParaSalvar.Save(nomeArquivoPath);
        }

        public static string ObterNumeroNotaNomeArquivo(string nomeArquivo)
        {
            // Returns the text before the first underscore, so "15_RET.xml" gives "15". A name
            // with no underscore makes IndexOf return -1, and Substring throws.
            return nomeArquivo.Substring(0, nomeArquivo.IndexOf('_'));
        }

        public static EstruturaArquivoDto LerDadosArquivo(string xmlArquivo)
        {
            XDocument arquivo = XDocument.Parse(xmlArquivo, LoadOptions.PreserveWhitespace);
            XElement raiz = arquivo.Root;

            // A root other than Retorno yields null rather than an exception, so callers must
            // check the result.
            if (raiz != null && raiz.Name.LocalName == "Retorno")
            {
                EstruturaArquivoDto arquivoRetornoDTO = new EstruturaArquivoDto();
                XElement retorno = raiz.Element("Mensagem");
                XElement nota = raiz.Element("NumeroNota");
                XElement protocolo = raiz.Element("NumeroProtocolo");
                XElement email = raiz.Element("EmailTomador");
                XElement status = raiz.Element("Status");
                XElement xml = raiz.Element("XmlRetorno");
                arquivoRetornoDTO.Mensagem = retorno != null ? retorno.Value : String.Empty;
                arquivoRetornoDTO.Numero = nota != null ? nota.Value : String.Empty;
                // A missing Status gives Erro. Text that is not a StatusNota name makes Enum.Parse
                // throw.
                arquivoRetornoDTO.Status = status != null ? (StatusNota)Enum.Parse(typeof(StatusNota), status.Value) : StatusNota.Erro;
                arquivoRetornoDTO.NumeroProtocolo = protocolo != null ? protocolo.Value : String.Empty;
                arquivoRetornoDTO.EmailTomador = email != null ? email.Value : String.Empty;
                // When present, the XmlRetorno element is kept with its own tags. Otherwise the
                // whole Retorno document is stored.
                arquivoRetornoDTO.XmlRetorno = xml != null ? xml.ToString(SaveOptions.DisableFormatting) : raiz.ToString(SaveOptions.DisableFormatting);

                if (!string.IsNullOrEmpty(arquivoRetornoDTO.Mensagem))
                {
                    arquivoRetornoDTO.Mensagem = ConvertStringToUtf8(arquivoRetornoDTO.Mensagem);
                }

                return arquivoRetornoDTO;
            }

            return null;
        }

        public static string ConvertASCII(string mensagem)
        {
            var fromEncoding = Encoding.GetEncoding("ISO-8859-1");
            var toEncoding = Encoding.UTF8;            
            // The text is encoded as UTF-8, and those bytes are converted to Latin-1. Characters
            // Latin-1 cannot hold come out as substitutes, while accented Latin characters such as
            // "ç" survive the round trip.
            var fromBytes = toEncoding.GetBytes(mensagem);
            var toBytes = Encoding.Convert(toEncoding, fromEncoding, fromBytes);
            return fromEncoding.GetString(toBytes);
        }

        /// <summary>
        /// The result is a new string; characters outside Latin-1 come out as substitutes.
        /// </summary>
        public static string ConvertStringToUtf8(string mensagem)
        {
            Encoding fromEncoding = Encoding.GetEncoding("ISO-8859-1");
            Encoding toEncoding = Encoding.UTF8;
            // The text is encoded as Latin-1 and then re-encoded as UTF-8. Decoding the UTF-8
            // bytes gives "ação" back unchanged, while "€" becomes a substitute.
            byte[] fromBytes = fromEncoding.GetBytes(mensagem);
            byte[] toBytes = Encoding.Convert(fromEncoding, toEncoding, fromBytes);
            return toEncoding.GetString(toBytes);
        }
    }

}
