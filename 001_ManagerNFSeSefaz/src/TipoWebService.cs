/*
 * Web service kinds; the lot query passes RecepcaoRps to Cabecalho when it builds its header.
 */
namespace ManagerNFSe.Sefaz
{
    public enum TipoWebService
    {
        RecepcaoRps = 1,
        ConsultaRps = 2,
        CancelamentoRps = 3
    }
}
