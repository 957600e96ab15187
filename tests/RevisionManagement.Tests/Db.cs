/*
 * Builds the tests' PostgreSQL database once per process. The static constructor drops and
 * recreates revision_tests on the server REVISION_DB names, then loads db/schema.sql, found by
 * walking up from the test binary's folder. Tests call Fresh before seeding their own rows. Tools
 * and Api hand out session objects logged in as tester, whom the constructor lists in
 * REVISION_ADMINS. Parallel test runs are turned off for the assembly because every test truncates
 * and reseeds this one database.
 */
using System;
using System.Data;
using System.IO;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RevisionManagement.Tests
{
    // The tests' own database, made fresh from db/schema.sql on the server that REVISION_DB names.
    static class Db
    {
        /// <summary>
        /// Same server and credentials as REVISION_DB, with the database switched to
        /// revision_tests.
        /// </summary>
        public static readonly string ConnectionString;

        // Alpha (1): the default series, with minor numbers A/1 and B/2; Numeric (2): 10 without minor.
        public const string Series = "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR, IS_DEFAULT, USE_MINOR) VALUES (1, 'Alpha', 1, 1), (2, 'Numeric', 0, 0);"
            + " INSERT INTO REV_SERIES_DTL_MSTR VALUES (1, 0, 'A', '1'), (1, 1, 'B', '2'), (2, 0, '10', '0');";

        static Db()
        {
            NpgsqlConnectionStringBuilder server = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("REVISION_DB")
                ?? "Host=localhost;Username=revision;Password=revision;Database=revision");
            server.Database = "revision_tests";
            ConnectionString = server.ConnectionString;
            Environment.SetEnvironmentVariable("REVISION_ADMINS", "tester");
            server.Database = "postgres";
            // Drop and create run while connected to the postgres database, because a database
            // cannot be dropped by a session connected to it; FORCE ends other sessions on
            // revision_tests.
            Exec(server.ConnectionString, "DROP DATABASE IF EXISTS revision_tests WITH (FORCE)");
            Exec(server.ConnectionString, "CREATE DATABASE revision_tests");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db", "schema.sql"))) dir = Path.GetDirectoryName(dir);
            Exec(ConnectionString, File.ReadAllText(Path.Combine(dir, "db", "schema.sql")));
        }

        public static Shared.Tools Tools()
        {
            return new Shared.Tools(ConnectionString) { ApplicationName = "RevisionManagement", LoginName = "tester" };
        }

        public static RevisionManagement Api(Shared.Tools tools)
        {
            return new RevisionManagement(ref tools);
        }

        // Empties the tables, puts back SYS_CONFIG's defaults, then runs the given SQL.
        public static void Fresh(string sql = "")
        {
            // SYS_CONFIG is not truncated; only its two settings are put back to 0 and 1. The
            // caller's SQL is appended after, so it may change them again.
            Exec(ConnectionString, "TRUNCATE REV_SERIES_HDR_MST, REV_SERIES_DTL_MSTR, ORDER_MASTER, DP_LEVEL_DOC, DOC_INFO;"
                + " UPDATE SYS_CONFIG SET USE_MINOR_FIRST_APPROVAL_ONLY = 0, CAN_CHANGE_REV_IN_ORDER = 1;" + sql);
        }

        public static DataTable Rows(string sql)
        {
            DataTable table = new DataTable();
            using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
                new NpgsqlDataAdapter(sql, con).Fill(table);
            return table;
        }

        // The first column's values.
        public static object[] Column(string sql)
        {
            DataTable table = Rows(sql);
            object[] values = new object[table.Rows.Count];
            for (int i = 0; i < values.Length; i++) values[i] = table.Rows[i][0];
            return values;
        }

        public static void Exec(string connectionString, string sql)
        {
            using (NpgsqlConnection con = new NpgsqlConnection(connectionString))
            {
                con.Open();
                // The whole string runs as one command, so a schema or seed text with several
                // semicolon-separated statements goes in one call.
                new NpgsqlCommand(sql, con).ExecuteNonQuery();
            }
        }
    }
}
