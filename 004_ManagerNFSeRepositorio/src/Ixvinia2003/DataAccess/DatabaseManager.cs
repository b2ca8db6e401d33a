/*
 * Abstract factory for the ADO.NET objects of one database provider, built from the
 * ConnectionString field, so that Executor can run the same code against SQL Server or Firebird.
 */
using System.Data;

namespace ManagerNFSe.Repositorio.Ixvinia2003.DataAccess
{
    public abstract class DatabaseManager
    {
        public string ConnectionString;

        public abstract IDbConnection CreateConnection();

        public abstract IDbCommand CreateCommand();

        public abstract IDbConnection CreateOpenConnection();

        public abstract IDbCommand CreateCommand(string commandText, IDbConnection connection);

        public abstract IDbDataAdapter CreateDataAdapter(IDbCommand command);

        public abstract IDbDataParameter CreateParameter();
    }
}
