/*
 * Empty marker type that Sistema.TipoProcessador returns for the RsNet system.
 */
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class RsNet
    {
        public RsNet() { }
    }
}
