/*
 * Stores and reads string settings in the options table, each addressed by key, user id, computer
 * id and parameter. The shorter overloads fill in user 0, computer 0 and an empty parameter, so
 * they address the global entry of a key. A value saved under one combination is found only with
 * exactly the same four values. Each call opens its own connection, and apart from the
 * insert-if-absent path, database errors propagate to the caller.
 */
using Npgsql;
using System;
using System.Linq;

namespace brideTor
{
    public class Option
    {
        public static void SchreibeOption(string key, string value)
        {
            SchreibeOption(key, 0, 0, "", value);
        }
        public static void SchreibeOption(string key, string param, string value)
        {
            SchreibeOption(key, 0, 0, param, value);
        }
        public static void SchreibeOption(string key, int id_benutzer, int id_computer, string param, string value)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var t = con.BeginTransaction())
                {
                    using (var cmd = new NpgsqlCommand("", con, t))
                    {
                        // Updates first and inserts only when no row matched; both run in one
                        // transaction, so they are committed together.
                        cmd.CommandText = "update y42.optionen set wert = @val where id_benutzer = @idb and id_computer = @idc and schluessel = @key and parameter = @param";
                        cmd.Parameters.AddWithValue("@key", key);
                        cmd.Parameters.AddWithValue("@param", param);
                        cmd.Parameters.AddWithValue("@idb", id_benutzer);
                        cmd.Parameters.AddWithValue("@idc", id_computer);
                        cmd.Parameters.AddWithValue("@val", value);
                        int anz = cmd.ExecuteNonQuery();
                        if (anz == 0)
                        {
                            // The insert reuses the parameters already bound for the update.
                            cmd.CommandText = "insert into y42.optionen (schluessel, id_benutzer, id_computer, parameter, wert) values (@key, @idb, @idc, @param, @val)";
                            cmd.ExecuteNonQuery();
                        }
                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the value only when reading the same four-part address yields null, leaving an
        /// existing value untouched.
        /// </summary>
        public static void SchreibeOptionWennSieNichtExistiert(string key, int id_benutzer, int id_computer, string param, string value)
        {
            // A row whose value is NULL also reads as null here, so the insert is tried and its
            // key conflict is then ignored.
            string val = LeseOption(key, id_benutzer, id_computer, param, null);
            if (val == null)
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (var cmd = new NpgsqlCommand("", con))
                    {
                        // All NpgsqlExceptions are swallowed here, so callers cannot tell whether
                        // the value was written.
                        try
                        {
                            cmd.CommandText = "insert into y42.optionen (schluessel, id_benutzer, id_computer, parameter, wert) values (@key, @idb, @idc, @param, @val)";
                            cmd.Parameters.AddWithValue("@key", key);
                            cmd.Parameters.AddWithValue("@idb", id_benutzer);
                            cmd.Parameters.AddWithValue("@idc", id_computer);
                            cmd.Parameters.AddWithValue("@param", param);
                            cmd.Parameters.AddWithValue("@val", value);
                            cmd.ExecuteNonQuery();
                        }
                        catch(NpgsqlException)
                        {
                            // Duplicate Key passiert häufig aber wird hier ignoriert
                        }
                    }
                }
            }
        }

        public static string LeseOption(string key, string def = null)
        {
            return LeseOption(key, 0, 0, "", def);
        }
        public static string LeseOption(string key, string param, string def = null)
        {
            return LeseOption(key, 0, 0, param, def);
        }
        /// <summary>
        /// Returns def when no row matches or the stored value is NULL, otherwise the value's
        /// string form. For example, LeseOption("k", "x") returns x if key k has no global entry.
        /// </summary>
        public static string LeseOption(string key, int id_benutzer, int id_computer, string param, string def = null)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("select wert from y42.optionen where schluessel = @key and id_benutzer = @idb and id_computer = @idc and parameter = @param", con))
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

        public static void LoescheOption(string key)
        {
            LoescheOption(key, 0, 0, "");
        }
        public static void LoescheOption(string key, string param)
        {
            LoescheOption(key, 0, 0, param);
        }
        /// <summary>
        /// Deletes only the row with exactly this address; entries of the same key for other users,
        /// computers or parameters stay.
        /// </summary>
        public static void LoescheOption(string key, int id_benutzer, int id_computer, string param)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("delete from y42.optionen where schluessel = @key and id_benutzer = @idb and id_computer = @idc and parameter = @param", con))
                {
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@idb", id_benutzer);
                    cmd.Parameters.AddWithValue("@idc", id_computer);
                    cmd.Parameters.AddWithValue("@param", param);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
