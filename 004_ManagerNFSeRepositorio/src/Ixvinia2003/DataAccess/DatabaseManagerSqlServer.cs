/*
 * SQL Server implementation of DatabaseManager that creates SqlClient objects. The overloads that
 * take a connection or a command cast it to the SqlClient type, so passing an object from another
 * provider throws InvalidCastException.
 */
using System.Data;
using System.Data.SqlClient;

namespace ManagerNFSe.Repositorio.Ixvinia2003.DataAccess
{
    internal class DatabaseManagerSqlServer : DatabaseManager
    {
        public override IDbConnection CreateConnection()
        {
            return new SqlConnection(this.ConnectionString);
        }

        public override IDbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        /// <summary>
        /// Opens the connection before returning it, so the caller owns an open connection and must
        /// dispose it.
        /// </summary>
        public override IDbConnection CreateOpenConnection()
        {
            var connection = (SqlConnection)this.CreateConnection();
            connection.Open();

            return connection;
        }

        public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
        {
            var command = (SqlCommand)this.CreateCommand();
            command.CommandText = commandText;
            command.Connection = (SqlConnection)connection;
            // Sets a plain text command; Executor switches it to StoredProcedure where a procedure
            // is run.
            command.CommandType = CommandType.Text;

            return command;
        }

        public override IDbDataAdapter CreateDataAdapter(IDbCommand command)
        {
            return new SqlDataAdapter((SqlCommand)command);
        }

        public override IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }
    }
}
