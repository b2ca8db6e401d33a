using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ManagerNFSe.Modelo
{
    /// <summary>
    /// Signs a Ginfes message: an enveloped XML-DSig (RSA-SHA1, C14N) of the element named by the tag,
    /// with the certificate in KeyInfo.
    /// </summary>
    public class AssinaturaXML
    {
        private readonly string _tag;
        private readonly X509Certificate2 _certificado;

        public string mensagemResultado;

        public AssinaturaXML(string tag, X509Certificate2 certificado)
        {
            _tag = tag;
            _certificado = certificado;
        }

        public string XMLStringAssinado { get; private set; }

        public XmlDocument XMLDocAssinado { get; private set; }

        /// <summary>
        /// 0 when signed; 1 without a certificate, 2 when it has no private key, 3 when the tag is not in
        /// the XML and 4 for any other failure, with the text in mensagemResultado. The reference points
        /// at the Id of the element named by tagId (the tag when empty), or at the whole document.
        /// </summary>
        public int AssinarRps(string xml, string tagId)
        {
            if (_certificado == null)
            {
                mensagemResultado = "Certificado digital não encontrado";
                return 1;
            }

            if (!_certificado.HasPrivateKey)
            {
                mensagemResultado = "O certificado digital não possui chave privada";
                return 2;
            }

            try
            {
                var documento = new XmlDocument { PreserveWhitespace = true };
                documento.LoadXml(xml);

                var elemento = Localizar(documento, _tag);
                if (elemento == null)
                {
                    mensagemResultado = string.Format("A tag {0} não foi encontrada no XML", _tag);
                    return 3;
                }

                var elementoId = string.IsNullOrEmpty(tagId) ? elemento : Localizar(documento, tagId) ?? elemento;
                var id = elementoId.GetAttribute("Id");

                var signedXml = new SignedXmlWithId(documento) { SigningKey = _certificado.PrivateKey };
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

                var referencia = new Reference(string.IsNullOrEmpty(id) ? string.Empty : "#" + id) { DigestMethod = SignedXml.XmlDsigSHA1Url };
                if (!string.IsNullOrEmpty(id))
                {
                    signedXml.SetElementToSign(elementoId);
                }
                referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                referencia.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(referencia);

                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(_certificado));
                signedXml.KeyInfo = keyInfo;

                signedXml.ComputeSignature();

                var destino = elemento == documento.DocumentElement ? elemento : (XmlElement)elemento.ParentNode;
                destino.AppendChild(documento.ImportNode(signedXml.GetXml(), true));

                XMLDocAssinado = documento;
                XMLStringAssinado = documento.OuterXml;
                mensagemResultado = string.Empty;
                return 0;
            }
            catch (Exception ex)
            {
                mensagemResultado = ex.Message;
                return 4;
            }
        }

        private static XmlElement Localizar(XmlDocument documento, string tag)
        {
            return documento.SelectSingleNode(string.Format("//*[local-name()='{0}']", tag)) as XmlElement;
        }
    }
}
