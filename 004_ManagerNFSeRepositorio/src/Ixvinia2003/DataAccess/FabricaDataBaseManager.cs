/*
 * Maps the configured provider to a DatabaseManager that carries the given connection string.
 * Executor.CarregarConfigBanco uses it to set its shared manager.
 */
namespace ManagerNFSe.Repositorio.Ixvinia2003.DataAccess
{
    public class FabricaDataBaseManager
    {
        public static DatabaseManager NovoDataBaseManager(Modelo.Dto.BancoDados.ProviderBanco tipoBanco, string connectionString)
        {
            DatabaseManager databaseManager = null;
            // Any value other than Firebird, including unknown ones, produces the SQL Server
            // manager.
            switch (tipoBanco)
            {
                case Modelo.Dto.BancoDados.ProviderBanco.SqlServer:
                    databaseManager = new DatabaseManagerSqlServer
                    {
                        ConnectionString = connectionString
                    };
                    break;
                case Modelo.Dto.BancoDados.ProviderBanco.Firebird:
                    databaseManager = new DatabaseManagerFirebird
                    {
                        ConnectionString = connectionString
                    };
                    break;
                default:
                    databaseManager = new DatabaseManagerSqlServer
                    {
                        ConnectionString = connectionString
                    };
                    break;
            }
            return databaseManager;
        }
    }
}
