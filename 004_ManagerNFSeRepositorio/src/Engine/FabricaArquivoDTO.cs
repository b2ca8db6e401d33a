/*
 * Offers a static shortcut that builds an EstruturaArquivoDto from a note number and a message.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    public class FabricaArquivoDto
    {
        public static EstruturaArquivoDto NovoArquivoDto(string numeroNota, string mensagem)
        {
            return new EstruturaArquivoDto(numeroNota, mensagem);
        }

    }
}
