/*
 * Declares two enums: the kinds of a field and of a page.
 */
namespace ManagerNFSe.Apresentacao
{
    internal enum TipoCampo
    {
        Texto,
        NumeroValor,
        NumeroInteiro,
        Data
    }

    internal enum TipoPagina
    {
        Normal,
        Ultima,
    }
}
