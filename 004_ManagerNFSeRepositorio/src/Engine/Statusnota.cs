/*
 * Lists note states; LerDadosArquivo parses these names and falls back to Erro.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    public enum StatusNota
    {
        Erro,
        ErroSchema,
        EnviadaProcessamento,
        ProcessadaComErro,
        Autorizada,
        Cancelada
    }
}
