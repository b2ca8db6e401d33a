namespace ManagerNFSe.Modelo
{
    /// <summary>
    /// Enum de tipo de arquivos.
    /// </summary>
    public enum TipoDeArquivo
    {
        /// <summary>
        /// Values follow declaration order, so Completo (0) is the default.
        /// </summary>
        Completo,
        Versao,
        Data,
        Invalido
    }
}
