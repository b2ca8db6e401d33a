/*
 * Maps a web service provider type to its note layout; every value, Ginfes or otherwise, gets a
 * LayoutGinfes.
 */
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Modelo.Entidades
{
    public class FabricaLayoutNota
    {
        public static ILayoutNotaServico NovoLayoutNotaServico(WebService.TipoWebService tipoWebService)
        {
            switch (tipoWebService)
            {
                case WebService.TipoWebService.Ginfes:
                default:
                    return new LayoutGinfes();
            }
        }
    }
}
