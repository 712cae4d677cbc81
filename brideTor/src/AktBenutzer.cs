/*
 * Identifies the Windows user running the program against the y42.benutzer table and keeps their
 * record id, display name and admin flag in static properties. The static constructor first
 * resolves the id by login name, creating the row when it is missing. It then checks admin group
 * membership and reads first and last name by that id to build the display name. A DispatcherTimer
 * re-runs only the admin check every ten minutes, so IstAdmin is the one value that changes after
 * start-up.
 */
#region NameSpaces
using System;
using System.Data;
using System.Windows.Threading;
using Npgsql;
#endregion
namespace brideTor
{
    public class AktBenutzer
    {
        /// <summary>
        /// Display name: the login name, or the trimmed first and last name once either is found in
        /// the database.
        /// </summary>
        public static string Name { get; private set; }

        /// <summary>
        /// Stays 0 when the id lookup fails, because ErmittleBenutzerId returns 0 from its catch
        /// block.
        /// </summary>
        public static int Id { get; private set; }
        public static bool IstAdmin { get; private set; }

        public static string BenutzerName { get; } = Environment.UserDomainName + "\\" + Environment.UserName;
        public static string Vorname { get; private set; } = "";
        public static string Nachname { get;  private set; } = "";

        /// <summary>
        /// Runs once, on first use of any static member. Id must be set first because the admin
        /// check and the name lookup both query by it. Failures are logged instead of thrown, Name
        /// keeps the login name, and the timer is still started.
        /// </summary>
        static AktBenutzer()
        {
            Name = BenutzerName;
            try
            {
                 Id = ErmittleBenutzerId();
                IstAdmin = ErmittleIstAdmin();

                using (NpgsqlConnection con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand("select vorname, nachname from y42.benutzer where id = @idb", con))
                    {
                        cmd.Parameters.AddWithValue("@idb", Id);
                        using (NpgsqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.Default))
                        {
                            if (rdr.Read())
                            {
                                Vorname = rdr["vorname"].ToString();
                                Nachname = rdr["nachname"].ToString();
                            }
                        }
                    }
                    
                }
                
                // Example: Vorname "Anna" and an empty Nachname give "Anna ", which the Trim below
                // turns into "Anna"; if both are empty the login name is kept.
                if (Vorname != "" || Nachname != "")
                {
                    Name = (Vorname + " " + Nachname);
                }

                // Trim also runs when only the login name is present.
                Name = Name.Trim();

            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);
            }

            // A DispatcherTimer created without a dispatcher binds to the current thread's
            // dispatcher, so ticks only fire while that thread runs a dispatcher loop; the first
            // tick comes ten minutes after start.
            DispatcherTimer updateAdminStatus = new DispatcherTimer();
            updateAdminStatus.Tick += UpdateAdminStatus;
            updateAdminStatus.Interval = new TimeSpan(0, 10, 0);
            updateAdminStatus.Start();
        }


        /// <summary>
        /// Returns the existing id for BenutzerName, or inserts a new row and returns its generated
        /// id. If the new row is the only one in the table, it also joins the admin group. Any
        /// exception is logged and yields 0.
        /// </summary>
        private static int ErmittleBenutzerId()
        {
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand("select id from y42.benutzer where benutzername = @user", con))
                    {
                        cmd.Parameters.AddWithValue("@user", BenutzerName);
                        object erg = cmd.ExecuteScalar();
                        // benutzer noch gar nicht angelegt?


                        if (erg == null)
                        {
                            using (NpgsqlCommand cmd2 = new NpgsqlCommand("insert into y42.benutzer (benutzername) VALUES(@user) returning id ", con))
                            {

                                cmd2.Parameters.AddWithValue("@user", BenutzerName);
                                int aktid = Convert.ToInt32(cmd2.ExecuteScalar());
                                Nachricht.SendeNachrichtAnBenutzer(null, "yanis42-System", aktid, "Herzlich willkommen", "Dies ist das erste mal, dass Sie sich an diesem yanis42-System angemeldet haben. Aus diesem Grund wurden Sie vollautomatisch vom System angelegt.");

                                // ist es der erste datensatz? dann als ADMIN aufnehmen!

                                using (NpgsqlCommand cmdcount = new NpgsqlCommand("select count(*) from y42.benutzer", con))
                                {
                                    int anzahl = Convert.ToInt32(cmdcount.ExecuteScalar());
                                    // A count of 1 right after the insert means the new user is
                                    // the only row. On an empty table the first login gets admin,
                                    // and the second login sees 2 and does not.
                                    if (anzahl == 1)
                                    {
                                        // Benutzer in Gruppe "Admin" stecken

                                        using (NpgsqlCommand cmdgruppe = new NpgsqlCommand("insert into y42.benutzer_gruppen_r (id_benutzer, id_gruppe) select @id, id from y42.gruppen where sys_key = 'ad'", con))
                                        {
                                            cmdgruppe.Parameters.AddWithValue("@id", aktid);
                                            cmdgruppe.ExecuteNonQuery();
                                        }
                                        Nachricht.SendeNachrichtAnBenutzer(null, "yanis42-System", aktid, "Sie wurden zum Administrator ernannt",
                                             "Da Sie der ERSTE Benutzer sind, der sich an diesem yanis42-System angemeldet hat, wurden Sie automatisch zum Administrator dieses Systems ernannt.\n\nSie können ab sofort das yanis42-System administieren und auch andere Administratoren ernennen");

                                    }
                                }

                                return aktid;
                            }

                        }

                        // Existing-user path; no messages are sent and group membership is left
                        // unchanged.
                        return Convert.ToInt32(erg);
                    }
                }

            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);
                return 0;
            }

        }

        /// <summary>
        /// BenutzerID ist schon gefüllt!
        /// </summary>
        private static Boolean ErmittleIstAdmin()
        {
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(DB.ConnectionString))
                {
                    con.Open();
                    // Counts membership rows for the admin group found by sys_key 'ad'; if that
                    // group does not exist the subquery yields null, nothing matches and the
                    // result is false.
                    using (NpgsqlCommand cmd = new NpgsqlCommand("select count(*) from y42.benutzer_gruppen_r where id_benutzer = @id and id_gruppe = (select id from y42.gruppen where sys_key = 'ad')", con))
                    {
                        cmd.Parameters.AddWithValue("@id", Id);
                        int anz = Convert.ToInt32(cmd.ExecuteScalar());
                        return (anz > 0);
                    }
                }

            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);
                // An error here, including on a timer tick, sets IstAdmin to false until a later
                // check succeeds.
                return false;
            }
        }

        /// <summary>
        /// alle 10 Mins den Admin-status prüfen, damit dies nach Lösch-Aktionen auch im Programm so umgesetzt wird
        /// </summary>
        private static void UpdateAdminStatus(object sender, EventArgs e)
        {
            // Only IstAdmin is refreshed; Id and Name keep their start-up values.
            IstAdmin = ErmittleIstAdmin();
        }
    }
}
