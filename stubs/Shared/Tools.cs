// Stand-in for the host application's data-access and session object (Shared.Tools):
// runs the module's SQL on PostgreSQL through Npgsql. A query is "TABLE, SQL": the part
// before the first comma names the result table ("*": the default name), the rest is the SQL.
using System;
using System.Data;
using Npgsql;

namespace Shared
{
    public class Tools
    {
        private readonly string sConnectionString;

        public Tools(string connectionString)
        {
            sConnectionString = connectionString;
        }

        // The one connection this stand-in has.
        public string Native { get { return "Native"; } }
        public string ApplicationName { get; set; }
        public string LoginName { get; set; }
        public int ServerID { get; set; }
        public int IntegratePart { get; set; }
        public int IntegrateBOM { get; set; }

        // Fills one table per non-null query, in order; returns 1, or -1 with the error.
        public int GetData(string connection, string[] queries, ref DataSet data, ref string error)
        {
            try
            {
                if (data == null) data = new DataSet();
                using (NpgsqlConnection con = new NpgsqlConnection(sConnectionString))
                {
                    con.Open();
                    int count = 0;
                    foreach (string query in queries)
                    {
                        if (query == null) continue;
                        int comma = query.IndexOf(',');
                        string name = query.Substring(0, comma).Trim();
                        if (name == "*") name = count == 0 ? "Table" : "Table" + count;
                        DataTable table = data.Tables.Contains(name) ? data.Tables[name] : data.Tables.Add(name);
                        table.Clear();
                        new NpgsqlDataAdapter(query.Substring(comma + 1), con).Fill(table);
                        count++;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return -1;
            }
        }

        // Runs the non-null statements in one transaction; returns 1, or -1 with the error.
        public int ExecuteSQL(string connection, string[] statements, ref string[] rowsAffected, ref string error)
        {
            try
            {
                rowsAffected = new string[statements.Length];
                using (NpgsqlConnection con = new NpgsqlConnection(sConnectionString))
                {
                    con.Open();
                    using (NpgsqlTransaction tx = con.BeginTransaction())
                    {
                        for (int i = 0; i < statements.Length; i++)
                            if (statements[i] != null)
                                rowsAffected[i] = new NpgsqlCommand(statements[i], con, tx).ExecuteNonQuery().ToString();
                        tx.Commit();
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return -1;
            }
        }

        // The server's time, as text the database takes back in SQL.
        public int GetDate(ref string serverDate, ref string error)
        {
            DataSet ds = null;
            if (GetData(Native, new string[] { "*, SELECT to_char(LOCALTIMESTAMP, 'YYYY-MM-DD HH24:MI:SS')" }, ref ds, ref error) != 1)
                return -1;
            serverDate = ds.Tables[0].Rows[0][0].ToString();
            return 1;
        }

        // Makes text safe inside a quoted SQL literal.
        public string CompileSQL(string text)
        {
            return text.Replace("'", "''");
        }

        public void ErrorLog(string details, string message, string extra, string source, string module)
        {
            Console.Error.WriteLine("error in " + module + "/" + source + ": " + message);
        }

        // The host's status line.
        public void Msg(string text = "")
        {
            if (text.Length > 0) Console.Error.WriteLine("status: " + text);
        }
    }
}
