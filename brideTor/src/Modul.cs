/*
 * Answers questions about registered program modules by counting or reading rows of the module
 * table whose executable name is the given identifier plus .exe. Every method opens its own
 * connection and swallows database errors, returning 0, false or the identifier itself.
 */
using Npgsql;
using System;

namespace brideTor
{
    public static class Modul
    {
        public static bool IstInstalliert(string kennung)
        {
            int anz = 0;
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (var cmd = new NpgsqlCommand("select count(*) from y42.module where name_exe ILIKE @modul", con))
                    {
                        // ILIKE makes the match case-insensitive, and any % or _ in kennung acts
                        // as a wildcard.
                        cmd.Parameters.AddWithValue("@modul", kennung + ".exe");
                        anz = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            catch
            {
            }

            return (anz > 0);
        }

        public static int AnzahlAktiv(string kennung)
        {
            int anz = 0;
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    // Active means a ping within the last minute of the database's UTC time.
                    using (var cmd = new NpgsqlCommand("select count(*) from y42.module where ping >= (y42.utc_now() + interval '-1 minute') and name_exe ILIKE @modul", con))
                    {
                        cmd.Parameters.AddWithValue("@modul", kennung + ".exe");
                        anz = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            catch
            {
            }

            return anz;
        }

        public static int AnzahlInAktiv(string kennung, int minuten = 1)
        {
            int anz = 0;
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    // Counts modules whose last ping is older than minuten minutes. With the
                    // default of 1, it counts the rows AnzahlAktiv leaves out, among rows that
                    // have a ping value.
                    string sql = "select count(*) from y42.module where ping < (y42.utc_now() - @min * interval '1 minute') and name_exe ILIKE @modul";
                    using (var cmd = new NpgsqlCommand(sql, con))
                    {
                        cmd.Parameters.AddWithValue("@min", minuten);
                        cmd.Parameters.AddWithValue("@modul", kennung + ".exe");
                        anz = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            catch
            {
            }

            return anz;
        }

        public static string ModulName(string kennung)
        {
            string modulName = "";
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    // Unlike the counts, this uses plain equality, so case matters. Empty names
                    // are skipped and the most recently changed row wins.
                    string sql = "select name_modul from y42.module where name_exe = @modul AND name_modul != '' ORDER BY geaendert_am DESC LIMIT 1";
                    using (var cmd = new NpgsqlCommand(sql, con))
                    {
                        cmd.Parameters.AddWithValue("@modul", kennung + ".exe");
                        modulName = Convert.ToString(cmd.ExecuteScalar());
                    }
                }
            }
            catch
            {
            }

            // Convert.ToString turns a missing row or NULL into an empty string, so the identifier
            // itself becomes the fallback name.
            return (modulName != "") ? modulName : kennung;
        }
    }
}
