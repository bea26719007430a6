/*
 * Stand-in for the database service that OPHelper calls: the WCF service behind IDbService
 * (BasicHttpBinding, at /DbService.svc) and the ASMX-style SOAP web service (HttpListener, at
 * /DbService.asmx), both on 127.0.0.1 and over one SQLite file through Mono.Data.Sqlite, in place
 * of the SQL Server that the real service uses.
 *   DbServer.exe PORT DATABASE-FILE SQL-FILE
 * A new database file is first set up by the SQL file. SQLite has no stored procedures: a
 * procedure is a row of the table procs(name, body), its body SQL that uses the parameters by name;
 * each Output or InputOutput parameter takes the value of the column of its name (without '@') in
 * the first row of the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using OPHelper;

namespace DbServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string url = "http://127.0.0.1:" + int.Parse(args[0]);
            var database = new Database(args[1], args[2]);
            var host = new ServiceHost(new DbService(database), new Uri(url + "/DbService.svc"));
            host.AddServiceEndpoint(typeof(IDbService), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact }, "");
            host.Open();
            var webService = new WebService(database, url + "/DbService.asmx");
            Console.WriteLine("DbServer: WCF at " + url + "/DbService.svc, web service at " + url + "/DbService.asmx");
            webService.Run();
        }
    }

    [ServiceContract(Namespace = "http://tempuri.org/")]
    internal interface IDbService
    {
        [OperationContract]
        List<String> _GetData(String tbName, String where, String orderBy, String returnFields);

        [OperationContract]
        List<String> _GetDataProc(String procName, String paramJson);

        [OperationContract]
        List<String> _InsertData(String tbName, String dataJson);

        [OperationContract]
        List<String> _UpdateData(String tbName, String dataJson, String where);

        [OperationContract]
        List<String> _DeleteData(String tbName, String where);

        [OperationContract]
        List<String> _ExecProc(String procName, String paramJson);
    }

    /// <summary>
    /// Each answer ends with the error message ("" when none); on an error the other items are "".
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class DbService : IDbService
    {
        private readonly Database database;

        public DbService(Database database)
        {
            this.database = database;
        }

        public List<string> _GetData(string tbName, string where, string orderBy, string returnFields)
        {
            return Answer(3, () => new List<string> { tbName, Operation.DataTableToJson(database.Select(tbName, where, orderBy, returnFields)) });
        }

        public List<string> _GetDataProc(string procName, string paramJson)
        {
            return Answer(4, () =>
            {
                Dictionary<string, object> outputs;
                int changed;
                DataTable table = database.RunProc(procName, paramJson, out outputs, out changed);
                return new List<string> { procName, Operation.DataTableToJson(table), outputs.Count > 0 ? Operation.ToJson(outputs) : "" };
            });
        }

        public List<string> _InsertData(string tbName, string dataJson)
        {
            return Answer(2, () => Changed(database.Insert(tbName, Operation.JsonToDictionary(dataJson))));
        }

        public List<string> _UpdateData(string tbName, string dataJson, string where)
        {
            return Answer(2, () => Changed(database.Update(tbName, Operation.JsonToDictionary(dataJson), where)));
        }

        public List<string> _DeleteData(string tbName, string where)
        {
            return Answer(2, () => Changed(database.Delete(tbName, where)));
        }

        public List<string> _ExecProc(string procName, string paramJson)
        {
            return Answer(3, () =>
            {
                Dictionary<string, object> outputs;
                int changed;
                database.RunProc(procName, paramJson, out outputs, out changed);
                return new List<string> { procName, outputs.Count > 0 ? Operation.ToJson(outputs) : changed.ToString() };
            });
        }

        private static List<string> Changed(int rows)
        {
            return new List<string> { rows > 0 ? "1" : "0" };
        }

        private static List<string> Answer(int count, Func<List<string>> work)
        {
            try
            {
                List<string> items = work();
                items.Add("");
                return items;
            }
            catch (Exception ex)
            {
                List<string> items = Enumerable.Repeat("", count - 1).ToList();
                items.Add(ex.Message);
                return items;
            }
        }
    }

    /// <summary>
    /// The SQLite database. Table names, field lists and the where and order-by fragments are given
    /// SQL, as the callers hand them in; values go in as parameters.
    /// </summary>
    internal class Database
    {
        private readonly string connectionString;

        public Database(string file, string sqlFile)
        {
            bool isNew = !File.Exists(file);
            // Enlist=N: Mono's ServiceHost leaves an ambient transaction on the thread that opened
            // it, and a connection enlisted there would never commit.
            connectionString = "Data Source=" + file + ";Version=3;Enlist=N";
            if (isNew)
            {
                Execute(File.ReadAllText(sqlFile), new Dictionary<string, object>());
            }
        }

        public DataTable Select(string tbName, string where, string orderBy, string returnFields)
        {
            string sql = "SELECT " + returnFields + " FROM " + tbName + Clause(" WHERE ", where) + Clause(" ORDER BY ", orderBy);
            int changed;
            return Query(sql, new Dictionary<string, object>(), out changed);
        }

        public int Insert(string tbName, Dictionary<string, object> data)
        {
            string sql = "INSERT INTO " + tbName + " (" + string.Join(", ", data.Keys) + ") VALUES (" +
                string.Join(", ", data.Keys.Select((k, i) => "@p" + i)) + ")";
            return Execute(sql, Numbered(data));
        }

        public int Update(string tbName, Dictionary<string, object> data, string where)
        {
            string sql = "UPDATE " + tbName + " SET " + string.Join(", ", data.Keys.Select((k, i) => k + " = @p" + i)) + Clause(" WHERE ", where);
            return Execute(sql, Numbered(data));
        }

        public int Delete(string tbName, string where)
        {
            return Execute("DELETE FROM " + tbName + Clause(" WHERE ", where), new Dictionary<string, object>());
        }

        /// <summary>
        /// Runs the procedure's body with the parameters of paramJson (DbParameterToJson's text);
        /// outputs holds the Output and InputOutput parameters' values keyed by their names as sent.
        /// </summary>
        public DataTable RunProc(string procName, string paramJson, out Dictionary<string, object> outputs, out int changed)
        {
            int ignored;
            DataTable proc = Query("SELECT body FROM procs WHERE name = @name", new Dictionary<string, object> { { "@name", procName } }, out ignored);
            if (proc.Rows.Count == 0)
            {
                throw new Exception("Could not find stored procedure '" + procName + "'.");
            }
            DbParameter[] parameters = Operation.JsonToDbParameter(paramJson) ?? new DbParameter[0];
            DataTable table = Query((string)proc.Rows[0][0], parameters.ToDictionary(p => p.ParameterName, p => p.Value), out changed);
            outputs = new Dictionary<string, object>();
            foreach (DbParameter p in parameters.Where(p => p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput))
            {
                string column = p.ParameterName.TrimStart('@');
                outputs[p.ParameterName] = table.Rows.Count > 0 && table.Columns.Contains(column) ? table.Rows[0][column] : null;
            }
            return table;
        }

        private int Execute(string sql, Dictionary<string, object> parameters)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (SqliteCommand command = Command(connection, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The rows of the result; its columns allow nulls, as a filled table's do.
        /// </summary>
        private DataTable Query(string sql, Dictionary<string, object> parameters, out int changed)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (SqliteCommand command = Command(connection, sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                changed = reader.RecordsAffected;
                return table;
            }
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, Dictionary<string, object> parameters)
        {
            var command = new SqliteCommand(sql, connection);
            foreach (KeyValuePair<string, object> p in parameters)
            {
                command.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
            }
            connection.Open();
            return command;
        }

        private static Dictionary<string, object> Numbered(Dictionary<string, object> data)
        {
            return data.Values.Select((v, i) => new { v, i }).ToDictionary(x => "@p" + x.i, x => x.v);
        }

        private static string Clause(string keyword, string fragment)
        {
            return string.IsNullOrEmpty(fragment) ? "" : keyword + fragment;
        }
    }
}
