/*
 * Holds a company's web service settings: timeout, environment, response wait, city, URL and
 * provider type. Validar requires only a positive response time and a city name. TimeOut falls
 * back to 60 when it is unset.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class WebService
    {
        private int timeout;

        public WebService()
        {
            MensagemValidacao = new List<string>();
        }

        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        [XmlElementAttribute()]
        public int TimeOut
        {
            get
            {
                // Zero counts as unset and is replaced by 60, which is then stored. A negative
                // value is kept as given.
                if (timeout == 0)
                {
                    timeout = 60; //valor default de 1 minuto
                }

                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        /// <summary>
        /// Defaults to Homologacao, the zero member.
        /// </summary>
        [XmlElementAttribute()]
        public TipoOperacao TipoAmbiente { get; set; }

        [XmlElementAttribute()]
        public int TempoResposta { get; set; }

        [XmlElementAttribute()]
        public string Cidade { get; set; }

        [XmlElementAttribute()]
        public string Url { get; set; }

        [XmlElementAttribute()]
        public TipoWebService Tipo { get; set; }

        public bool Validar()
        {
            MensagemValidacao.Clear();

            // Url and TimeOut are not checked.
            if (TempoResposta <= 0)
                MensagemValidacao.Add("É preciso informar o tempo de espera p/ resposta");

            if (string.IsNullOrEmpty(Cidade))
                MensagemValidacao.Add("É preciso informar a cidade");

            return MensagemValidacao.Count == 0 ? true : false;
        }

        public enum TipoOperacao
        {
            [XmlEnum(Name = "Homologacao")]
            Homologacao = 0,
            [XmlEnum(Name = "Producao")]
            Producao = 1
        }

        /// <summary>
        /// Ginfes is the only provider, and FabricaLayoutNota builds its layout for any value.
        /// </summary>
        public enum TipoWebService
        {
            [XmlEnum(Name = "Ginfes")]
            Ginfes = 0
        }

        public enum Cidades
        {
            RibeiraoPreto,
            Araraquara,
            Mococa,
            Alfenas,
            Jau,
            Mineiros,
            SaoJoseDosCampos
        }
    }

    [XmlRoot()]
    public class Cidade
    {
        [XmlElement()]
        public string Nome { get; set; }
    }
}
