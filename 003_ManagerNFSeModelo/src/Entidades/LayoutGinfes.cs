using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Modelo.Entidades
{
    /// <summary>
    /// The Ginfes v03 layout: reads an NFS-e back and wraps a batch in its envelope.
    /// </summary>
    public class LayoutGinfes : ILayoutNotaServico
    {
        private const string Tipos = "http://www.ginfes.com.br/tipos_v03.xsd";

        private const string EnvelopeLote = "<EnviarLoteRpsEnvio xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\" xmlns=\"http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">{0}</EnviarLoteRpsEnvio>";

        /// <summary>
        /// The RPS XML comes from the ERP's data through GeradorXMLNota.
        /// </summary>
        public string GeraXmlDaNota(NotaPesquisaDto nota, DataSet dt)
        {
            throw new NotSupportedException("O XML do RPS é gerado pelo GeradorXMLNota");
        }

        public string GeraXmlDaNotaRps(NotaPesquisaDto nota, DataSet _dataSetNota)
        {
            throw new NotSupportedException("O XML do RPS é gerado pelo GeradorXMLNota");
        }

        public string GeraXmlEnvioLote(LoteRPS lote)
        {
            return string.Format(EnvelopeLote, lote.GetXmlBase());
        }

        public string GetXmlLoteBase(LoteRPS lote)
        {
            return lote.GetXmlBase();
        }

        /// <summary>
        /// The batch for the site, signed on LoteRps when a certificate is given.
        /// </summary>
        public string GeraXmlRpsSite(LoteRPS lote, X509Certificate2 certificado)
        {
            var xml = GeraXmlEnvioLote(lote);
            if (certificado == null) return xml;

            var assinatura = new AssinaturaXML("LoteRps", certificado);

            if (assinatura.AssinarRps(xml, "LoteRps") != 0)
                throw new ApplicationException(assinatura.mensagemResultado);

            return assinatura.XMLStringAssinado;
        }

        /// <summary>
        /// The number of the first RPS of a batch message.
        /// </summary>
        public string ObterNumeroNota(string xmlLote)
        {
            var identificacao = XDocument.Parse(xmlLote).Descendants(XName.Get("IdentificacaoRps", Tipos)).First();
            return identificacao.Element(XName.Get("Numero", Tipos)).Value;
        }

        XElement ILayoutNotaServico.ObterElementoNFse(XDocument xml)
        {
            return ObterElementoNFse(xml);
        }

        /// <summary>
        /// The Nfse element (holding InfNfse) of the first NFS-e in the document, or null.
        /// </summary>
        public static XElement ObterElementoNFse(XDocument xml)
        {
            return xml.Descendants(XName.Get("Nfse", Tipos)).FirstOrDefault();
        }

        /// <summary>
        /// Reads an NFS-e (CompNfse/Nfse/InfNfse) into the fields that are compared with the database.
        /// </summary>
        public static NotaPesquisaDto ObterDadosNota(string xml, string protocolo)
        {
            var infNfse = Filho(ObterElementoNFse(XDocument.Parse(xml)), "InfNfse");
            var identificacaoRps = Filho(infNfse, "IdentificacaoRps");
            var valores = Filho(Filho(infNfse, "Servico"), "Valores");
            var tomador = Filho(infNfse, "TomadorServico");
            var cpfCnpj = Filho(Filho(tomador, "IdentificacaoTomador"), "CpfCnpj");

            return new NotaPesquisaDto
            {
                NumeroNota = Convert.ToInt32(Valor(identificacaoRps, "Numero")),
                NumeroNotaServico = Convert.ToInt32(Valor(infNfse, "Numero")),
                ChaveAcesso = Valor(infNfse, "CodigoVerificacao"),
                Serie = Valor(identificacaoRps, "Serie"),
                DataMovimento = Convert.ToDateTime(Valor(infNfse, "DataEmissaoRps"), CultureInfo.InvariantCulture),
                ValorTotal = Convert.ToDouble(Valor(valores, "ValorServicos"), CultureInfo.InvariantCulture),
                CNPJTomador = Valor(cpfCnpj, "Cnpj") ?? Valor(cpfCnpj, "Cpf"),
                Tomador = Valor(tomador, "RazaoSocial"),
                EmailTomador = Valor(Filho(tomador, "Contato"), "Email"),
                Protocolo = protocolo,
                Xml = xml
            };
        }

        private static XElement Filho(XElement elemento, string nome)
        {
            return elemento == null ? null : elemento.Element(XName.Get(nome, Tipos));
        }

        private static string Valor(XElement elemento, string nome)
        {
            var filho = Filho(elemento, nome);
            return filho == null ? null : filho.Value;
        }
    }
}
