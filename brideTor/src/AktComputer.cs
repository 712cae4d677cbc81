using System;
using Npgsql;

namespace brideTor
{
    /// <summary>
    /// Der Computer, auf dem das Programm läuft. Seine Zeile in y42.computer wird beim ersten
    /// Zugriff über den Rechnernamen gesucht und bei Bedarf angelegt.
    /// </summary>
    public static class AktComputer
    {
        private static int id = 0;

        public static int Id
        {
            get
            {
                if (id == 0) id = ErmittleComputerId();
                return id;
            }
        }

        private static int ErmittleComputerId()
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("select id from y42.computer where name = @name", con))
                {
                    cmd.Parameters.AddWithValue("@name", Environment.MachineName);
                    object erg = cmd.ExecuteScalar();
                    if (erg != null) return Convert.ToInt32(erg);
                    cmd.CommandText = "insert into y42.computer (name) values (@name) returning id";
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
    }
}
