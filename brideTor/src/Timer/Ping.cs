/*
 * Start registers the running module and keeps its row alive. It inserts a row into y42.module
 * with the user, computer, exe name and exe folder, and it keeps the returned id in DatensatzId.
 * It then starts a timer that calls Pinge every 30 seconds to refresh that row's ping time.
 * DatensatzId stays 0 until Start has run.
 */
using System;
using System.IO;
using System.Reflection;
using Npgsql;

namespace brideTor.Timer
{
    /// <summary>
    /// Meldet das laufende Modul in y42.module an (Benutzer, Computer, Exe, Modulname, Pfad) und
    /// erneuert dort alle 30 Sekunden den Ping, an dem die anderen Module sehen, wer aktiv ist.
    /// </summary>
    public static class Ping
    {
        /// <summary>
        /// The timer is kept in a static field so that it stays referenced and keeps firing for the
        /// life of the process.
        /// </summary>
        private static System.Threading.Timer timer;

        public static int DatensatzId { get; private set; } = 0;

        public static void Start(string nameModul)
        {
            // CodeBase is a file URI, and LocalPath turns it into a plain path so that the file
            // name and folder can be split below.
            string exe = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath;
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("insert into y42.module (id_benutzer, id_computer, name_exe, name_modul, pfad_exe, ping) values (@idb, @idc, @exe, @modul, @pfad, y42.utc_now()) returning id", con))
                {
                    cmd.Parameters.AddWithValue("@idb", AktBenutzer.Id);
                    cmd.Parameters.AddWithValue("@idc", AktComputer.Id);
                    cmd.Parameters.AddWithValue("@exe", Path.GetFileName(exe));
                    cmd.Parameters.AddWithValue("@modul", nameModul);
                    cmd.Parameters.AddWithValue("@pfad", Path.GetDirectoryName(exe));
                    DatensatzId = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            // The first tick comes after 30000 ms and later ticks every 30000 ms, because the
            // insert above has already set the first ping.
            timer = new System.Threading.Timer(Pinge, null, 30000, 30000);
        }

        private static void Pinge(object state)
        {
            // This runs on a thread-pool thread. Errors are logged rather than thrown, so a lost
            // connection does not end the process and later ticks try again.
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (var cmd = new NpgsqlCommand("update y42.module set ping = y42.utc_now() where id = @id", con))
                    {
                        cmd.Parameters.AddWithValue("@id", DatensatzId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);
            }
        }
    }
}
