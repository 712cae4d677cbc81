using System;
using brideTor;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShopifyConnector.Tests
{
    /// <summary>
    /// Points brideTor at the test database (Y42_DB, else the one .ci/run starts), empties it and
    /// lets AktBenutzer sign in first, as a program's start does.
    /// </summary>
    public class Datenbank
    {
        public Datenbank()
        {
            DB.ConnectionString = Environment.GetEnvironmentVariable("Y42_DB") ?? "Host=127.0.0.1;Port=5433;Database=y42;Username=postgres";
            Sql(@"do $$ declare t record; begin
                    for t in select tablename from pg_tables where schemaname = 'mpm' and tablename like 'marktplaetze_matching_%' loop
                        execute format('drop table mpm.%I', t.tablename);
                    end loop; end $$;
                  delete from y42.gruppen where sys_key not in ('ad', 'be', 'ba', 'bn');
                  truncate y42.optionen, y42.tempdaten, y42.benutzer, y42.benutzer_gruppen_r, y42.computer, y42.module, y42.lizenzen,
                    y42.nachrichten, std.marktplaetze, std.lager, std.preislisten, std.marken, std.steuersaetze, std.artikel,
                    std.adressen, std.bestellungen, std.bestellpositionen restart identity");
            Assert.NotEqual(0, AktBenutzer.Id);
        }

        public static void Sql(string sql, params object[] werte)
        {
            Wert(sql, werte);
        }

        /// <summary>
        /// Runs the SQL with its values as @p0, @p1, … and returns the first column of the first row.
        /// </summary>
        public static object Wert(string sql, params object[] werte)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand(sql, con))
                {
                    for (int i = 0; i < werte.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, werte[i] ?? DBNull.Value);
                    return cmd.ExecuteScalar();
                }
            }
        }

        public static long Anzahl(string sql, params object[] werte)
        {
            return Convert.ToInt64(Wert(sql, werte));
        }
    }

    [CollectionDefinition("Datenbank")]
    public class DatenbankCollection : ICollectionFixture<Datenbank>
    {
    }
}
