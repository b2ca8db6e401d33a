using System.Collections.Generic;
using System.Text;

namespace ManagerNFSe.Modelo.Entidades
{
    /// <summary>
    /// A batch of RPS for the Ginfes v03 EnviarLoteRpsEnvio message.
    /// </summary>
    public class LoteRPS
    {
        public LoteRPS()
        {
            NotasServico = new List<NotaServico>();
        }

        public string InscricaoMunicipal { get; set; }

        public long NumeroCNPJ { get; set; }

        public int NumeroLote { get; set; }

        public List<NotaServico> NotasServico { get; private set; }

        /// <summary>
        /// The batch message once it has been built and signed.
        /// </summary>
        public string XML { get; private set; }

        public NotaServico AddNota()
        {
            var nota = new NotaServico();
            NotasServico.Add(nota);
            return nota;
        }

        /// <summary>
        /// The LoteRps element, with the tipos prefix of the envelope that holds it.
        /// </summary>
        public string GetXmlBase()
        {
            var xml = new StringBuilder();
            xml.AppendLine(string.Format("<LoteRps Id=\"L{0}\">", NumeroLote));
            xml.AppendLine(string.Format("<tipos:NumeroLote>{0}</tipos:NumeroLote>", NumeroLote));
            xml.AppendLine(string.Format("<tipos:Cnpj>{0:D14}</tipos:Cnpj>", NumeroCNPJ));
            xml.AppendLine(string.Format("<tipos:InscricaoMunicipal>{0}</tipos:InscricaoMunicipal>", InscricaoMunicipal));
            xml.AppendLine(string.Format("<tipos:QuantidadeRps>{0}</tipos:QuantidadeRps>", NotasServico.Count));
            xml.AppendLine("<tipos:ListaRps>");
            foreach (var nota in NotasServico)
            {
                xml.Append(nota.Xml);
            }
            xml.AppendLine("</tipos:ListaRps>");
            xml.Append("</LoteRps>");
            return xml.ToString();
        }

        public void SetXMLAssinado(string xml)
        {
            XML = xml;
        }

        public void AlterarXml(string xml)
        {
            XML = xml;
        }

        /// <summary>
        /// The number of the first RPS of the batch (as the RPS mode numbers it), which names its files.
        /// </summary>
        public int ObterNumeroNota()
        {
            return NotasServico[0].NumeroRps;
        }

        public class NotaServico
        {
            public string Xml { get; private set; }

            public int NumeroNota { get; set; }

            public int NumeroRps { get; set; }

            public void SetXml(string xml)
            {
                Xml = xml;
            }
        }
    }
}
