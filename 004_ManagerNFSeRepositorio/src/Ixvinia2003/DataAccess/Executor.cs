/*
 * Static gateway for running SQL against one configured database. CarregarConfigBanco must run
 * first, because it sets the shared DatabaseManager that every other call except TestarConexao
 * reads. Each call builds its own connection and command, and the methods that open a connection
 * dispose it once the result is read. Parameters arrive as name-value pairs and are added as
 * provider parameters rather than pasted into the text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;

namespace ManagerNFSe.Repositorio.Ixvinia2003.DataAccess
{
    public class Executor
    {
        /// <summary>
        /// Holds the message of the last failed TestarConexao. Only that method writes it, and all
        /// callers share it.
        /// </summary>
        public static string MensagemErro;
        private static Dictionary<string, string> ComandosSql = new Dictionary<string, string>();
        private static Dictionary<string, string> ComandosFirebird = new Dictionary<string, string>();
        /// <summary>
        /// Stays null until CarregarConfigBanco runs, so the methods that use it throw
        /// NullReferenceException before then.
        /// </summary>
        private static DatabaseManager DataBase;


        #region Executar Comando

        public static void CarregarConfigBanco(Modelo.Dto.BancoDados configBanco)
        {
            DataBase = FabricaDataBaseManager.NovoDataBaseManager(configBanco.TipoBanco, configBanco.ConnectionString);
        }

        /// <summary>
        /// Leaves the connection closed. DataAdapter.Fill opens a closed connection for the fill
        /// and closes it again afterwards, so no using block is needed here.
        /// </summary>
        public static DataTable GetDataTable(string comandoSQL)
        {
            var command = DataBase.CreateCommand(comandoSQL, DataBase.CreateConnection());

            return GetDataTable(command);
        }

        public static DataTable GetDataTable(string comandoSQL, Dictionary<string, object> parametros)
        {
            // This connection is opened here and closed once the data is read.
            var connection = DataBase.CreateOpenConnection();
            var command = DataBase.CreateCommand(comandoSQL, connection);

            // A null dictionary runs the command without parameters. Each key must match a
            // placeholder in comandoSQL, written in the provider's own syntax.
            if (parametros != null)
            {
                foreach (KeyValuePair<string, object> keyValuePair in parametros)
                {
                    var param = DataBase.CreateParameter();
                    param.ParameterName = keyValuePair.Key;
                    param.Value = keyValuePair.Value;

                    command.Parameters.Add(param);
                }
            }

            using (connection)
                return GetDataTable(command);
        }

        /// <summary>
        /// Fills a DataSet and copies its first table into a new DataTable. A command that returns
        /// no result set leaves Tables empty, and Tables[0] then throws.
        /// </summary>
        public static DataTable GetDataTable(IDbCommand command)
        {
            var dataAdapter = DataBase.CreateDataAdapter(command);

            var rawData = new DataSet();
            dataAdapter.Fill(rawData);

            var tableData = new DataTable();
            tableData.Merge(rawData.Tables[0]);

            return tableData;
        }

        /// <summary>
        /// Opens a connection, runs the statement and returns the provider's affected-row count.
        /// The using block disposes the connection even when execution throws.
        /// </summary>
        public static int ExecuteNonQuery(string comandoSql)
        {
            var command = DataBase.CreateCommand(comandoSql, DataBase.CreateOpenConnection());

            using (command.Connection)
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows.
        /// </summary>
        public static Object ExecuteScalar(string comandoSql)
        {
            var command = DataBase.CreateCommand(comandoSql, DataBase.CreateOpenConnection());

            using (command.Connection)
                return command.ExecuteScalar();
        }

        public static int ExecuteNonQuery(string comandoSql, Dictionary<string, object> parametros)
        {

            var connection = DataBase.CreateOpenConnection();
            var command = DataBase.CreateCommand(comandoSql, connection);

            if (parametros != null)
            {
                foreach (KeyValuePair<string, object> keyValuePair in parametros)
                {
                    var param = DataBase.CreateParameter();
                    param.ParameterName = keyValuePair.Key;
                    param.Value = keyValuePair.Value;

                    command.Parameters.Add(param);
                }
            }

            using (connection)
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds its own manager from configBanco and leaves the shared one untouched, so a
        /// setting can be checked before CarregarConfigBanco. Any provider other than SqlServer is
        /// treated as Firebird here, whereas the factory's default is SQL Server.
        /// </summary>
        public static Boolean TestarConexao(Modelo.Dto.BancoDados configBanco)
        {
            try
            {
                DatabaseManager databaseManager;

                if (configBanco.TipoBanco == Modelo.Dto.BancoDados.ProviderBanco.SqlServer)
                    databaseManager = new DatabaseManagerSqlServer
                    {
                        ConnectionString = configBanco.ConnectionString
                    };
                else
                    databaseManager = new DatabaseManagerFirebird
                    {
                        ConnectionString = configBanco.ConnectionString
                    };

                // Opening and at once disposing a connection shows that the connection string
                // works. Any failure returns false and stores the message in MensagemErro.
                databaseManager.CreateOpenConnection().Dispose();

                return true;
            }
            catch (Exception exc)
            {
                MensagemErro = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs comando as a stored procedure name and returns true only when the affected count is
        /// above zero. Unlike the other overloads, parametros must not be null here, because the
        /// loop reads it directly.
        /// </summary>
        public static Boolean ExecutarProcedure(String comando, Dictionary<string, object> parametros)
        {
            var command = DataBase.CreateCommand(comando, DataBase.CreateOpenConnection());
            command.CommandType = CommandType.StoredProcedure;

            foreach (var keyValuePair in parametros)
            {
                var param = DataBase.CreateParameter();
                param.ParameterName = keyValuePair.Key;
                param.Value = keyValuePair.Value;

                command.Parameters.Add(param);
            }

            using (command.Connection)
                return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Reads the first column of the first row as a count and returns true when it is above
        /// zero, with DBNull counted as 0. For example, a result of 3 gives true, while NULL or 0
        /// gives false.
        /// </summary>
        public static Boolean ChecarExistenciaCampoTabela(String comandoSql)
        {
            var consulta = GetDataTable(DataBase.CreateCommand(comandoSql, DataBase.CreateConnection()));
            if (consulta == null)
                return false;

            var linhaRetorno = consulta.Rows[0];

            var outrasNotasNoMesmoLote = (linhaRetorno[0] != DBNull.Value ? Convert.ToInt32(linhaRetorno[0]) : 0);

            if (outrasNotasNoMesmoLote > 0)
                return true;
            return false;
        }

        #endregion
    }
}
