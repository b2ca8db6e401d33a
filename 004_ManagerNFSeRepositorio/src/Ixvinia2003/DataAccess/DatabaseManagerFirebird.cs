/*
 * Firebird implementation of DatabaseManager that creates FirebirdClient objects. The overloads
 * that take a connection or a command cast it to the Firebird type, so passing an object from
 * another provider throws InvalidCastException.
 */
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace ManagerNFSe.Repositorio.Ixvinia2003.DataAccess
{
    internal class DatabaseManagerFirebird : DatabaseManager
    {
        public override IDbConnection CreateConnection()
        {
            return new FbConnection(this.ConnectionString);
        }

        public override IDbCommand CreateCommand()
        {
            return new FbCommand();
        }

        /// <summary>
        /// Opens the connection before returning it, so the caller owns an open connection and must
        /// dispose it.
        /// </summary>
        public override IDbConnection CreateOpenConnection()
        {
            var connection = (FbConnection)this.CreateConnection();
            connection.Open();

            return connection;
        }

        public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
        {
            var command = (FbCommand)this.CreateCommand();
            command.CommandText = commandText;
            command.Connection = (FbConnection)connection;
            // Sets a plain text command; Executor switches it to StoredProcedure where a procedure
            // is run.
            command.CommandType = CommandType.Text;

            return command;
        }

        public override IDbDataAdapter CreateDataAdapter(IDbCommand command)
        {
            return new FbDataAdapter((FbCommand)command);
        }

        public override IDbDataParameter CreateParameter()
        {
            return new FbParameter();
        }
    }
}
