/*
 * Writes internal messages to y42.nachrichten, one row per recipient. The user variant inserts a
 * single row on its own connection. The group variant resolves the group's member ids and repeats
 * that insert for each member.
 */
using Npgsql;

namespace brideTor
{
    /// <summary>
    /// Interne Nachrichten des yanis42-Systems: je Empfänger eine Zeile in y42.nachrichten.
    /// </summary>
    public static class Nachricht
    {
        public static void SendeNachrichtAnBenutzer(int? idAbsender, string absender, int idBenutzer, string betreff, string text, bool wichtig = false)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand("insert into y42.nachrichten (id_empfaenger, id_absender, absender, betreff, text, wichtig) values (@ide, @ida, @abs, @betreff, @text, @wichtig)", con))
                {
                    cmd.Parameters.AddWithValue("@ide", idBenutzer);
                    // ADO.NET takes DBNull.Value rather than null as a NULL parameter, so a
                    // missing sender id is stored as NULL.
                    cmd.Parameters.AddWithValue("@ida", (object)idAbsender ?? System.DBNull.Value);
                    cmd.Parameters.AddWithValue("@abs", absender);
                    cmd.Parameters.AddWithValue("@betreff", betreff);
                    cmd.Parameters.AddWithValue("@text", text);
                    cmd.Parameters.AddWithValue("@wichtig", wichtig);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Jedes Mitglied der Gruppe bekommt die Nachricht. Eine unbekannte Gruppe hat keine
        /// Mitglieder, dann wird nichts gesendet.
        /// </summary>
        public static void SendeNachrichtAnGruppe(int? idAbsender, string absender, string gruppeSysKey, string betreff, string text, bool wichtig)
        {
            var gruppe = new Gruppe(gruppeSysKey);
            if (gruppe.BenutzerIds == null) return;
            // Each member gets its own connection and insert, with no shared transaction. A
            // failure partway through leaves the earlier members' messages in place.
            foreach (int idBenutzer in gruppe.BenutzerIds)
            {
                SendeNachrichtAnBenutzer(idAbsender, absender, idBenutzer, betreff, text, wichtig);
            }
        }
    }
}
