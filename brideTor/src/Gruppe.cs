/*
 * Loads a user group from the database, either by id or by its sys_key, together with the ids of
 * its member users. Both constructors end in Init, which reads name, remark and sys_key and then
 * calls HoleBenutzer. That order matters because the member query is chosen by SysKey. Database
 * errors are logged and leave the remaining properties at their defaults.
 */
using System.Collections.Generic;
    using Npgsql;
namespace brideTor
{
    public class Gruppe
    {
        /// <summary>
        /// Stays null if Init never runs or fails before the member query.
        /// </summary>
        public List<int> BenutzerIds { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Bemerkung { get; private set; }
        public string SysKey { get; private set; }

        /// <summary>
        /// If no group has this sys_key, Init is not called and Id stays 0 with all other
        /// properties null.
        /// </summary>
        public Gruppe(string sysKey)
        {
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (var cmd = new NpgsqlCommand("select id from y42.gruppen where sys_key = @key", con))
                    {
                        cmd.Parameters.AddWithValue("@key", sysKey);
                        object val = cmd.ExecuteScalar();
                        if (val != null)
                        {
                            Init(System.Convert.ToInt32(val));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleLog.Log(ex, true, 0);
            }
        }
        public Gruppe(int id)
        {
            Init(id);
        }

        private void Init(int id)
        {
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    // Id is set before the query so HoleBenutzer can use it even when no row is
                    // found.
                    Id = id;
                    using (var cmd = new NpgsqlCommand("select name, bemerkung, sys_key from y42.gruppen where id = @idg", con))
                    {
                        cmd.Parameters.AddWithValue("@idg", id);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if(reader.Read())
                            {
                                Name = reader["name"].ToString();
                                Bemerkung = reader["bemerkung"].ToString();
                                SysKey = reader["sys_key"].ToString();
                            }
                        }
                    }
                    // Runs on a connection of its own. SysKey must be set first; it stays null
                    // when the id has no row, which leads to the membership-table query.
                    BenutzerIds = HoleBenutzer();
                }
            }
            catch (System.Exception ex)
            {
                SimpleLog.Log(ex, true, 0);
            }
        }

        private List<int> HoleBenutzer()
        {
            List<int> ids = new List<int>();
            try
            {
                using (var con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (var cmd = new NpgsqlCommand("", con))
                    {
                        // Three sys_key values compute members instead of reading the membership
                        // table: all users, users with a module pinged within the last minute, and
                        // users with no such module.
                        if (SysKey == "be")
                        {
                            cmd.CommandText = "select id from y42.benutzer";
                        }
                        else if (SysKey == "ba")
                        {
                            cmd.CommandText = "select distinct id_benutzer as id from y42.module where ping >= (y42.utc_now() + interval '-1 minute')";
                        }
                        else if (SysKey == "bn")
                        {
                            cmd.CommandText = "select id from y42.benutzer where id not in (select distinct id_benutzer from y42.module where ping >= (y42.utc_now() + interval '-1 minute'))";                            
                        }
                        else
                        {
                            // Any other group takes its members from the relation table, matched
                            // on this group's Id.
                            cmd.CommandText = "select b.id as id from y42.benutzer b, y42.benutzer_gruppen_r r where b.id = r.id_benutzer and r.id_gruppe = @idg";
                            cmd.Parameters.AddWithValue("@idg", Id);
                        }
                        // An error partway through returns the ids read so far.
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ids.Add(System.Convert.ToInt32(reader["id"]));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleLog.Log(ex, true, 0);
            }

            return ids;
        }
    }
}
