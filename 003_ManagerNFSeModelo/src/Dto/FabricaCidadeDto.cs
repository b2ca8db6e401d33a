namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// Classe responsável por criar uma instância de cidade que se encontra em arquivos como texto.
    /// </summary>
    public class FabricaCidadeDto
    {
        /// <summary>
        /// Método utilizado para criar uma instância de cidade.
        /// </summary>
        public static Cidade NovoCidade(string nome)
        {
            // Only Nome is set, so every other Cidade member keeps its default value.
            var cidade = new Cidade
            {
                Nome = nome,
            };

            return cidade;
        }
    }
}
