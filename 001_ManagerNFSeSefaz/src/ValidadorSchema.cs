using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ManagerNFSe.Sefaz
{
    /// <summary>
    /// Classe destinada a validação de xml
    /// </summary>
    public class ValidadorSchema
    {
        private readonly string arquivoXSD;
        private readonly string namespaceXSD;
        private XmlReader reader;

        /// <summary>
        /// When set, these schemas take precedence over the single file. The key is the schema
        /// stream and the value is its namespace.
        /// </summary>
        public Dictionary<Stream, String> ListaSchemas;

        /// <summary>
        /// obtem ou define a mensagem de validação
        /// </summary>
        public string Mensagem { get; set; }

        /// <summary>
        /// Serializa ou obtem o conteúdo do arquivo xml de interesse
        /// </summary>
        public string ArquivoXML { get; set; }

        /// <summary>
        /// Recebe os valores necessários para a validação
        /// </summary>
        /// <param name="namespaceXSD"></param>
        /// <param name="arquivoXSD"></param>
        public ValidadorSchema(string namespaceXSD, string arquivoXSD)
        {
            this.namespaceXSD = namespaceXSD;
            this.arquivoXSD = arquivoXSD;
            // Mensagem starts empty because Validar reports success only when it stays empty.
            Mensagem = string.Empty;
        }

        /// <summary>
        /// Recebe os valores necessários para a validação
        /// </summary>
        /// <param name="listaSchemas"></param>
        public ValidadorSchema(Dictionary<Stream, string> listaSchemas)
        {
            this.ListaSchemas = listaSchemas;
            Mensagem = string.Empty;
        }

        /// <summary>
        /// Verifica se o arquivo xml é valido de acordo com o arquivo xsd informado
        /// </summary>
        /// <returns></returns>
        public bool Validar()
        {
            // Cleared first so messages from an earlier call do not make this call fail.
            Mensagem = string.Empty;

            if (!ValidaArquivoXML(this.ArquivoXML))
            {
                return false;
            }

            // An empty dictionary is rejected. A null dictionary means the single XSD file is used
            // and checked instead.
            if (ListaSchemas != null)
            {
                if (ListaSchemas.Count == 0)
                {
                    Mensagem = " Schema não informado!";
                    return false;
                }
            }
            else if (!ValidaArquivoXSD(arquivoXSD, namespaceXSD))
            {
                return false;
            }

            try
            {
                // Parsing here means badly formed XML is caught as XmlException, and its message
                // is returned.
                var leitorXml = XDocument.Parse(ArquivoXML).CreateReader();
                var settings = new XmlReaderSettings();

                if (ListaSchemas != null)
                {
                    foreach (var ListaSchema in ListaSchemas)
                    {
                        ListaSchema.Key.Position = 0;
                        var schemaReader = new XmlTextReader(ListaSchema.Key);

                        // adicionado o namespace e o arquivo que será utilizado na validação
                        settings.Schemas.Add(ListaSchema.Value, schemaReader);
                    }
                }
                else
                {
                    settings.Schemas.Add(namespaceXSD, arquivoXSD);
                }

                // definido o manipulador de eventos           
                settings.ValidationEventHandler += ReaderValidationEventHandler;

                // definido o tipo de validação
                settings.ValidationType = ValidationType.Schema;

                // carregando o arquivo que será validado
                reader = XmlReader.Create(leitorXml, settings);

                // Validation only happens while the document is read, so it is read through to the
                // end.
                while (reader.Read())
                { }
            }
            catch (XmlSchemaValidationException)
            {
                Mensagem = " Erro na validação do Schema.";
            }
            catch (System.Xml.XmlException exception)
            {
                Mensagem = exception.Message;
            }
            catch (Exception)
            {
                Mensagem = " Ocorreu algum erro durante o processo de validação do xml.";
            }

            // Schema errors reported by the handler are collected in Mensagem and not thrown, so
            // this check decides the result.
            return string.IsNullOrEmpty(Mensagem);
        }

        /// <summary>
        /// Only errors are recorded, one per line. Warnings leave Mensagem untouched and do not
        /// fail validation.
        /// </summary>
        private void ReaderValidationEventHandler(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Error)
            {
                Mensagem += string.Format("{0}{1}", args.Message, Environment.NewLine);
            }
        }

        private bool ValidaArquivoXML(string arquivo)
        {
            if (arquivo == null)
            {
                Mensagem = " Arquivo XML não informado!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, leaving its text in Mensagem.
        /// </summary>
        private bool ValidaArquivoXSD(string arquivo, string namespaceXsd)
        {
            if (arquivo == null)
            {
                Mensagem = " Schema não informado!";
                return false;
            }

            if (!File.Exists(arquivo))
            {
                Mensagem = " Schema informado não existe!";
                return false;
            }

            // The extension is compared in lower case, so ".XSD" is also accepted.
            if (Path.GetExtension(arquivo).ToLower() != ".xsd")
            {
                Mensagem = " Formato de arquivo inválido, informe um arquivo do tipo XSD";
                return false;
            }

            if (namespaceXsd == null)
            {
                Mensagem = "Namespace não foi informado!";
                return false;
            }

            return true;
        }
    }
}
