/*
 * Proxy settings, each property written as its own element in the configuration XML, with no
 * validation or encryption step.
 */
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class Proxy
    {
        [XmlElement()]
        public bool HabilitarProxy { get; set; }

        [XmlElement()]
        public string Dominio { get; set; }

        [XmlElement()]
        public string Endereco { get; set; }

        [XmlElement()]
        public string Usuario { get; set; }

        [XmlElement()]
        public string Senha { get; set; }
    }
}
