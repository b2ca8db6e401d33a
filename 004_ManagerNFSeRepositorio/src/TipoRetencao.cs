namespace ManagerNFSe.Repositorio
{
    /// <summary>
    /// The numbers are the TipoRetencao values of NotasFiscaisRetencao.
    /// </summary>
    public enum TipoRetencao
    {
        IR = 0,
        PIS = 1,
        COFINS = 2,
        CSSL = 3,
        INSS = 4,
        ISS = 5,
        ICM = 6,
        Outras = 7
    }
}
