/*
 * Keeps temporary string values that expire after a given number of minutes, addressed like
 * options by key, user id, computer id and parameter. Writes set the expiry from the database's
 * UTC clock, and reads ignore expired rows. RaeumeAuf deletes expired rows; until it runs, they
 * stay in the table but readers never see them.
 */
using Npgsql;
using System;

namespace brideTor
{
    public class TempDaten
    {
        /// <summary>
        /// The short overloads write with user 0 and computer 0; the first one also uses an empty
        /// parameter.
        /// </summary>
        public static void SchreibeDaten(string key, string value, int minuten)
        {
            SchreibeDaten(key, 0, 0, "", value, minuten);
        }
        public static void SchreibeDaten(string key, string param, string value, int minuten)
        {
            SchreibeDaten(key, 0, 0, param, value, minuten);
        }
        public static void SchreibeDaten(string key, int id_benutzer, int id_computer, string param, string value, int minuten)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var t = con.BeginTransaction())
                {
                    using (var cmd = new NpgsqlCommand("", con, t))
                    {
                        // Updating an existing entry replaces its value and restarts its lifetime.
                        // For example, minuten 5 makes it readable for five more minutes from now.
                        cmd.CommandText = "update y42.tempdaten set wert = @val, gueltig_bis = (y42.utc_now() + @min * interval '1 minute') where id_benutzer = @idb and id_computer = @idc and schluessel = @key and parameter = @param";
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@param", param);
                        cmd.Parameters.AddWithValue("@idb", id_benutzer);
                        cmd.Parameters.AddWithValue("@idc", id_computer);
                        cmd.Parameters.AddWithValue("@val", value);
                        cmd.Parameters.AddWithValue("@min", minuten);
                        int anz = cmd.ExecuteNonQuery();
                        // Inserts only when no row matched, inside the same transaction as the
                        // update and with the same bound parameters.
                        if (anz == 0)
                        {
                            cmd.CommandText = "insert into y42.tempdaten (schluessel, id_benutzer, id_computer, parameter, wert, gueltig_bis) values (@key, @idb, @idc, @param, @val, (y42.utc_now() + @min * interval '1 minute'))";
                            cmd.ExecuteNonQuery();
                        }
                        t.Commit();
                    }
                }
            }
        }

        public static string LeseDaten(string key, string def = null)
        {
            return LeseDaten(key, 0, 0, "", def);
        }
        public static string LeseDaten(string key, string param, string def = null)
        {
            return LeseDaten(key, 0, 0, param, def);
        }
        /// <summary>
        /// Returns def when no row matches, the row has expired or its value is NULL. An entry
        /// whose expiry equals the current time still counts.
        /// </summary>
        public static string LeseDaten(string key, int id_benutzer, int id_computer, string param, string def = null)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("select wert from y42.tempdaten where schluessel = @key and id_benutzer = @idb and id_computer = @idc and parameter = @param and gueltig_bis >= y42.utc_now()", con))
                {
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@idb", id_benutzer);
                    cmd.Parameters.AddWithValue("@idc", id_computer);
                    cmd.Parameters.AddWithValue("@param", param);
                    object val = cmd.ExecuteScalar();
                    if (val == null || System.DBNull.Value.Equals(val)) return def;
                    return val.ToString();
                }
            }
        }

        /// <summary>
        /// Deletes every expired entry across all keys, users and computers. Entries written with
        /// minuten 0 or less are removed on the next run.
        /// </summary>
        public static void RaeumeAuf()
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("delete from y42.tempdaten where gueltig_bis < y42.utc_now()", con))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
