using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// An empty marker type returned by Sistema.TipoProcessador for Ixvinia2003.
    /// </summary>
    [XmlRoot()]
    public class Ixvinia2003
    {
        public Ixvinia2003() { }
    }
}
