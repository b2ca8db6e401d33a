using System.Data;
using System.Xml.Linq;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Modelo.Entidades
{
    /// <summary>
    /// Interface com os métodos utilizados para manipular o XML.
    /// </summary>
    public interface ILayoutNotaServico
    {
        /// <summary>
        /// Gera XML da NFSe.
        /// </summary>
        string GeraXmlDaNota(NotaPesquisaDto nota, DataSet dt);

        /// <summary>
        /// Gera XML da NFSe RPS.
        /// </summary>
        string GeraXmlDaNotaRps(NotaPesquisaDto nota, DataSet _dataSetNota);

        /// <summary>
        /// Gera o XML de envio da NFSe do Lote.
        /// </summary>
        string GeraXmlEnvioLote(LoteRPS lote);

        /// <summary>
        /// Obtém o XML Base do Lote.
        /// </summary>
        string GetXmlLoteBase(LoteRPS lote);

        /// <summary>
        /// Obtém o número da NFSe.
        /// </summary>
        string ObterNumeroNota(string xmlLote);

        /// <summary>
        /// Obtém o XML da NFSe Emissão.
        /// </summary>
        XElement ObterElementoNFse(XDocument xml);
    }
}
