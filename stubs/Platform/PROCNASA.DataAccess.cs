// Stand-in for the platform's LORVAVEX.PROCNASA.DataAccess library: database access over
// MySqlConnector (MariaDB stands in for SQL Server). Parameters are passed by name ("@NAME").
using System.Collections;
using System.Data;
using MySqlConnector;

namespace LORVAVEX.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try
            {
                using (var connection = new MySqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static DataTable GetTableFromStoredProcedure(string procedureName, Hashtable parameters, string connectionString, int commandTimeout)
        {
            return Fill(procedureName, CommandType.StoredProcedure, parameters, connectionString, commandTimeout);
        }

        public static DataTable GetTable(string query, Hashtable parameters, string connectionString)
        {
            return Fill(query, CommandType.Text, parameters, connectionString, 600);
        }

        public static int ExecuteNonQuery(string query, Hashtable parameters, string connectionString)
        {
            using (var connection = new MySqlConnection(connectionString))
            using (var command = CreateCommand(connection, query, CommandType.Text, parameters, 600))
            {
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        static DataTable Fill(string text, CommandType type, Hashtable parameters, string connectionString, int commandTimeout)
        {
            using (var connection = new MySqlConnection(connectionString))
            using (var command = CreateCommand(connection, text, type, parameters, commandTimeout))
            {
                var table = new DataTable();
                using (var adapter = new MySqlDataAdapter(command))
                    adapter.Fill(table);
                return table;
            }
        }

        static MySqlCommand CreateCommand(MySqlConnection connection, string text, CommandType type, Hashtable parameters, int commandTimeout)
        {
            var command = new MySqlCommand(text, connection) { CommandType = type, CommandTimeout = commandTimeout };
            if (parameters != null)
                foreach (DictionaryEntry p in parameters)
                    command.Parameters.AddWithValue(p.Key.ToString(), p.Value);
            return command;
        }
    }
}
