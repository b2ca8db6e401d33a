/*
 * Sends a lot of RPS through an implementation chosen by the type argument and turns the XML reply
 * into a result. EnviarLoteRps forwards to T and keeps the raw reply in a field;
 * ObterRetornoServico parses that stored reply, joining every return message into one string and
 * reading the protocol number. Both calls share the field, so EnviarLoteRps must run first, and a
 * later send replaces the reply the next parse reads.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace ManagerNFSe.Sefaz
{
    public class EnvioLote<T> : IEnvioLoteRps where T : IEnvioLoteRps, new()
    {
        /// <summary>
        /// Null until the first EnviarLoteRps, so calling ObterRetornoServico before any send makes
        /// XDocument.Parse throw.
        /// </summary>
        private string xmlRetornoServico;
        private readonly T EnvioLoteRps;

        public string NameSpaceWebService { get; set; }

        public EnvioLote(string urlWebService, X509Certificate2 certificado)
        {
            EnvioLoteRps = new T();
            EnvioLoteRps.SetarConfiguracao(urlWebService, certificado);
        }

        public RetornoEnvioLoteRpsDto EnviarLoteRps(string numeroNota, string XMLLote)
        {
            var EnvioLoteRpsDto = EnvioLoteRps;
            var retorno = EnvioLoteRpsDto.EnviarLoteRps(numeroNota, XMLLote);
            xmlRetornoServico = retorno.XmlRetorno;
            return retorno;
        }

        /// <summary>
        /// Builds a new result from the stored reply rather than reusing the one EnviarLoteRps
        /// returned; numeroNota is only copied in, and XmlRetorno becomes the root element
        /// serialized without indentation.
        /// </summary>
        public RetornoEnvioLoteRpsDto ObterRetornoServico(string numeroNota)
        {
            var documento = XDocument.Parse(xmlRetornoServico).Root;

            if (documento == null)
            {
                throw new ApplicationException(string.Format("Ocorreram problemas ao ler o retorno do envio de lotes: {0}", xmlRetornoServico));
            }

            var retorno = new RetornoEnvioLoteRpsDto
            {
                XmlRetorno = documento.ToString(SaveOptions.DisableFormatting),
                NumeroNota = numeroNota,
            };

            // Codigo, Mensagem and Correcao are read in the tipos namespace. ListaMensagemRetorno
            // itself is in the reply namespace, as the protocol is.
            if (documento.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")) != null)
            {
                var listaMensagemRetorno = documento.Element(XName.Get("ListaMensagemRetorno", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd"))
                .Elements(XName.Get("MensagemRetorno", "http://www.ginfes.com.br/tipos_v03.xsd"));

                if (listaMensagemRetorno != null)
                {
                    foreach (var mensagem in listaMensagemRetorno)
                    {
                        // Messages are joined with no separator: Codigo E1, Mensagem Falha and no
                        // Correcao give "E1 Falha  ", and a second message follows directly. The
                        // first += works on the null property because string concatenation treats
                        // null as empty.
                        retorno.MensagemRetorno += string.Format("{0}",
                                                                 mensagem.Element(XName.Get("Codigo", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                        retorno.MensagemRetorno += string.Format(" {0}",
                                                                 mensagem.Element(XName.Get("Mensagem", "http://www.ginfes.com.br/tipos_v03.xsd")).Value);
                        // Correcao may be absent: the null-conditional yields null, which formats
                        // as an empty string.
                        retorno.MensagemRetorno += string.Format(" {0} ",
                                                                 mensagem.Element(XName.Get("Correcao", "http://www.ginfes.com.br/tipos_v03.xsd"))?.Value);

                    }
                }
            }

            if (documento.Element(XName.Get("Protocolo", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")) != null)
            {
                retorno.Protocolo = documento.Element(XName.Get("Protocolo", "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd")).Value;
            }

            return retorno;
        }

        public void SetarConfiguracao(string urlWebService, X509Certificate2 certificado)
        {
            var EnvioLoteRpsDto = EnvioLoteRps;
            EnvioLoteRpsDto.SetarConfiguracao(urlWebService, certificado);
        }
    }

    public class RetornoEnvioLoteRpsDto
    {
        public string NumeroNota { get; set; }

        public string Protocolo { get; set; }

        public string MensagemRetorno { get; set; }

        public string XmlRetorno { get; set; }

        /// <summary>
        /// Unlike the other result types, failure here means no protocol came back, so a reply
        /// holding both messages and a protocol counts as success.
        /// </summary>
        public bool Erro
        {
            get
            {
                return string.IsNullOrEmpty(Protocolo);
            }
        }
    }

}
