using System.Security.Cryptography.Xml;
using System.Xml;

namespace ManagerNFSe.Modelo
{
    /// <summary>
    /// Classe responsável para resolver ID do XmlElement e GetIdElement nulo.
    /// </summary>
    public class SignedXmlWithId : SignedXml
    {
        private XmlElement _element;

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        public SignedXmlWithId(XmlDocument xml)
            : base(xml)
        {
        }

        /// <summary>
        /// Construtor da classe.
        /// </summary>
        public SignedXmlWithId(XmlElement xmlElement) : base(xmlElement)
        {
        }

        /// <summary>
        /// Define o elemento para resolver o ID de assinatura.
        /// </summary>
        /// <param name="element"></param>
        public void SetElementToSign(XmlElement element)
        {
            _element = element;
        }

        /// <summary>
        /// Obtém o elemento de referência da assinatura XML.
        /// </summary>
        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            // When an element has been set, it is returned for every reference ID, so each
            // reference in the signature resolves to that one element.
            if (_element != null)
            {
                return _element;
            }

            var retorno = base.GetIdElement(doc, id);
            // Fallback for wsu:Id attributes, which the base lookup does not match. IDs containing
            // a double quote skip it, because the quote would end the XPath string literal.
            if (retorno == null && !(id ?? string.Empty).Contains("\""))
            {
                var nsm = new XmlNamespaceManager(doc.NameTable);
                nsm.AddNamespace("wsu",
                    "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                retorno = doc.SelectSingleNode("//*[@wsu:Id=\"" + id + "\"]", nsm) as XmlElement;
            }

            return retorno;
        }
    }
}
