/*
 * Decides whether the program may run with write access and at which edition by checking locally
 * stored license rows against a license server and against how many seats are in use. TesteLizenz
 * first calls AktualisiereLizenzDatenVomServer, which fetches each stored license by number and
 * rewrites it through SchreibeLizenz. If the server cannot be reached or its answer fails the hash
 * check, the encrypted copy kept in the row is decoded instead. It then compares the summed seat
 * count with the number of recently active other sessions, and shows dialogs for missing, expired
 * or new licenses. The static ReadOnlyModus and Edition properties hold the result for the rest of
 * the program.
 */
using System;
using System.IO;
using System.Reflection;
using Npgsql;
using RestSharp;
using brideTor.MsgDialoge;
using Newtonsoft.Json;

namespace brideTor
{
    public static class Lizenz
    {
        /// <summary>
        /// Base address for both the GET lookup and the PUT activation; the license number or
        /// activation key is appended as the resource path.
        /// </summary>
        private const string SERVERURL = "https://lic.vendor.example/v1.0.0/";

        /// <summary>
        /// Starts as true, so the program stays read-only until TesteLizenz grants a seat or an
        /// activation succeeds.
        /// </summary>
        public static bool ReadOnlyModus { get; private set; } = true;

        /// <summary>
        /// 90000 means no recognized edition; BerechneEdition lowers it to the smallest code found
        /// among the stored licenses.
        /// </summary>
        public static int Edition { get; private set; } = 90000;

        public static string Installationskennung
        {
            get
            {
                // The installation id is created once per database and then reused, so every seat
                // on the same database reports the same id.
                var r = Option.LeseOption("yanis42System.Kennung", null);
                if (String.IsNullOrWhiteSpace(r))
                {
                    // Writes a fresh GUID only if no option exists yet, then reads the option
                    // again so that whatever value is stored is the one returned.
                    Option.SchreibeOptionWennSieNichtExistiert("yanis42System.Kennung", 0, 0, "", Guid.NewGuid().ToString());
                    r = Option.LeseOption("yanis42System.Kennung", null);
                }
                return r;
            }
        }

        public static void TesteLizenz(string programmKennung, string prefix)
        {
            // The stored flag tells a first run ("0") apart from a run where a license once
            // existed, which decides between the expired dialog and going straight to activation.
            var wasLizenzVorhanden = Option.LeseOption("yanis42System.LizenzVorhanden", programmKennung, "0");

            // Lizenz-daten von-In den lokalen DB-Tabellen aktualisieren
            AktualisiereLizenzDatenVomServer(programmKennung);

            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                int gesamtAnzahl = 0;
                using (var cmdGesamtzahl = new NpgsqlCommand("select sum(anz_benutzer) from y42.lizenzen where programm = @prog", con))
                {
                    cmdGesamtzahl.Parameters.AddWithValue("@prog", programmKennung);
                    var r = cmdGesamtzahl.ExecuteScalar();
                    // A program with no license rows gives SQL NULL from sum, which is kept as
                    // zero seats.
                    if (r != null && !DBNull.Value.Equals(r))
                    {
                        gesamtAnzahl = Convert.ToInt32(cmdGesamtzahl.ExecuteScalar());
                    }
                }

                // The folder of the running executable is one of the three values that set one
                // session apart from another in y42.module.
                var pathExe = Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath);
                var anzBelegt = 0;
                // Counts sessions of this module that pinged in the last two minutes and differ
                // from the current one in user, executable folder or computer, so the caller's own
                // entry is never counted.
                using (var cmdBelegt = new NpgsqlCommand("select count(id_benutzer) as anz from y42.module where "
                                                + "(ping >= (y42.utc_now() + interval '-2 minutes')) and "
                                                + "(name_modul = @prog)and "
                                                + "(  (id_benutzer != @idb) or "
                                                + "  (pfad_exe != @pfad) or "
                                                        + "(id_computer != @idc))"
                                                        , con))
                {
                    cmdBelegt.Parameters.AddWithValue("@prog", programmKennung);
                    cmdBelegt.Parameters.AddWithValue("@idb", AktBenutzer.Id);
                    cmdBelegt.Parameters.AddWithValue("@pfad", pathExe);
                    cmdBelegt.Parameters.AddWithValue("@idc", AktComputer.Id);
                    anzBelegt = Convert.ToInt32(cmdBelegt.ExecuteScalar());
                }
                // The caller needs one seat on top of the others, so with 5 seats and 4 other
                // active sessions 4+1 <= 5 grants write access, while 5 other sessions would not.
                if ((anzBelegt + 1) <= gesamtAnzahl)
                {
                    // Lizenz ist ausreichend vorhanden
                    ReadOnlyModus = false;
                    BerechneEdition(programmKennung);
                    return;
                }
                // With seats on record that are all in use, the no-license dialog is shown and
                // control then falls through to the activation dialog.
                if (gesamtAnzahl > 0)
                {
                    var fKeineLizenz = new KeineLizenzVorhanden(programmKennung, gesamtAnzahl);
                    fKeineLizenz.ShowDialog();
                }
                else
                {
                    // No seats but a license existed before means it expired or was removed;
                    // choosing read-only in that dialog ends the check without activation.
                    if (wasLizenzVorhanden == "1")
                    {
                        var fLize = new LizenzAbgelaufen(programmKennung);
                        fLize.ShowDialog();
                        if (fLize.ReadOnlyModus)
                        {
                            ReadOnlyModus = true;
                            return;
                        }
                    }
                }

                // Any path that reaches here requires a successful activation, or the whole
                // process ends.
                var fAkt = new LizenzAktivieren(prefix, Installationskennung, programmKennung);
                fAkt.ShowDialog();
                if (!fAkt.LizenzAktiviert)
                {
                    Environment.Exit(0);
                }
                BerechneEdition(programmKennung);
                ReadOnlyModus = false;
                // Marks that this program has had a license, so a later loss of all rows shows the
                // expired dialog first.
                if (wasLizenzVorhanden == "0")
                {
                    Option.SchreibeOption("yanis42System.LizenzVorhanden", programmKennung, "1");
                }
            }
        }

        /// <summary>
        /// For each stored license row of the program, prefers the server's data and otherwise the
        /// locally encrypted copy, and either writes the license back or deletes it through
        /// SchreibeLizenz.
        /// </summary>
        public static void AktualisiereLizenzDatenVomServer(string programmKennung)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmdLiz = new NpgsqlCommand("select nummer, lic from y42.lizenzen where programm = @prog", con))
                {
                    cmdLiz.Parameters.AddWithValue("@prog", programmKennung);
                    using (var dr = cmdLiz.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var nummer = dr["nummer"].ToString();
                            var lic = dr["lic"].ToString();
                            // The server call runs while the reader is still open on con, which is
                            // why every write below opens its own connection.
                            var lizServ = HoleLizenzDatenVomServer(nummer);
                            if (lizServ.ServerProblem)
                            {
                                lizServ = DecodiereLizenzDaten(lic);
                                // A stored copy that decodes to nothing has no number, and then
                                // all rows of the program are deleted, not only this one.
                                if (lizServ.Nummer == null)
                                {
                                    using (var conDelLiz = new NpgsqlConnection(DB.ConnectionString))
                                    {
                                        conDelLiz.Open();
                                        using (var cmdDelLiz = new NpgsqlCommand("delete from y42.lizenzen where programm = @prog", conDelLiz))
                                        {
                                            cmdDelLiz.Parameters.AddWithValue("@prog", programmKennung);
                                            cmdDelLiz.ExecuteNonQuery();
                                        }
                                        conDelLiz.Close();
                                    }
                                }
                                else
                                {
                                    SchreibeLizenz(lizServ);
                                }
                            }
                            else
                            {
                                SchreibeLizenz(lizServ);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Edition to the lowest code over all license rows of the program, read from the
        /// seventh character of the license number.
        /// </summary>
        private static void BerechneEdition(string programmKennung)
        {
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var cmdLiz = new NpgsqlCommand("select nummer, lic from y42.lizenzen where programm = @prog", con))
                {
                    cmdLiz.Parameters.AddWithValue("@prog", programmKennung);
                    using (var dr = cmdLiz.ExecuteReader())
                    {
                        var min = 90000;
                        while (dr.Read())
                        {
                            var nummer = dr["nummer"].ToString();
                            // Numbers shorter than seven characters are skipped and cannot lower
                            // the edition.
                            if (nummer.Length < 7)
                            {
                                continue;
                            }
                            int ed;
                            // For example, one number with 'S' at index 6 (300) and one with 'U'
                            // (100) give Edition 100; no usable rows leave 90000.
                            switch (nummer[6])
                            {
                                case 'U':
                                    ed = 100;
                                    break;
                                case 'L':
                                    ed = 200;
                                    break;
                                case 'S':
                                    ed = 300;
                                    break;
                                case 'P':
                                    ed = 400;
                                    break;
                                case 'E':
                                    ed = 500;
                                    break;
                                default:
                                    ed = 90000;
                                    break;
                            }
                            if (min > ed)
                            {
                                min = ed;
                            }
                        }
                        Edition = min;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the encrypted lic column back into a LizenzDaten; the fixed field indexes follow
        /// the order written by CodiereLizenzDaten.
        /// </summary>
        private static LizenzDaten DecodiereLizenzDaten(string lizenzDatenStr)
        {
            lizenzDatenStr = VerschluesselungAES.Decodiere(lizenzDatenStr);
            var ld = new LizenzDaten();
            // A blank decrypted string returns an empty LizenzDaten whose Nummer is null, which
            // AktualisiereLizenzDatenVomServer treats as a reason to delete.
            if (!String.IsNullOrWhiteSpace(lizenzDatenStr))
            {
                // Expects at least ten pipe-separated fields; fewer fields make an index below
                // throw to the caller.
                var parts = lizenzDatenStr.Split('|');
                ld.Nummer = parts[0];
                try
                {
                    // A number field that cannot be converted counts as zero users instead of
                    // failing the decode.
                    ld.Anz_benutzer = Convert.ToInt32(parts[1]);
                }
                catch
                {
                    ld.Anz_benutzer = 0;
                }
                ld.Programm = parts[2];
                ld.Text = parts[3];
                var s = parts[4];
                if (!String.IsNullOrWhiteSpace(s))
                {
                    DateTime dt;
                    if (DateTime.TryParse(s, out dt))
                    {
                        ld.Aktiviert_am = dt;
                    }
                }
                ld.Dauer = parts[5];
                var s2 = parts[6];
                // An end date that is present but cannot be parsed counts as expired, while an
                // empty one leaves the license without an end date.
                if (!String.IsNullOrWhiteSpace(s2))
                {
                    DateTime dt2;
                    if (DateTime.TryParse(s2, out dt2))
                    {
                        ld.Gueltig_bis = dt2;
                        // The check compares dates only, so a license valid until today is still
                        // valid for the whole day.
                        if (ld.Gueltig_bis.Value.Date < DateTime.Now.Date)
                        {
                            ld.LizenzAbgelaufen = true;
                        }
                    }
                    else
                    {
                        ld.LizenzAbgelaufen = true;
                    }
                }
                ld.Installationskennung = parts[7];
                if (String.IsNullOrWhiteSpace(parts[8]))
                {
                    ld.Daten = null;
                }
                else
                {
                    ld.Daten = parts[8];
                }
                // An empty tenth field or one holding only the control character \x0001 leaves
                // Text null; otherwise it replaces the value read from the fourth field.
                if (String.IsNullOrWhiteSpace(parts[9]) || parts[9] == "\x0001")
                {
                    ld.Text = null;
                }
                else
                {
                    ld.Text = parts[9];
                }
            }
            return ld;
        }

        /// <summary>
        /// Builds the pipe-separated record that DecodiereLizenzDaten reads back, then encrypts it
        /// for the lic column.
        /// </summary>
        private static string CodiereLizenzDaten(LizenzDaten lic)
        {
            // Pipes inside Programm, Text and Daten become spaces so the split keeps the field
            // positions. Dates use the default ToString, which DecodiereLizenzDaten reads back
            // with TryParse, and the trailing pipe adds an empty last field.
            var str = lic.Nummer + "|" + lic.Anz_benutzer.ToString() + "|" + (lic.Programm != null ? lic.Programm.Replace("|", " ") : "") + "|" + (lic.Text != null ? lic.Text.Replace("|", " ") : "") + "|" + lic.Aktiviert_am.ToString() + "|" + lic.Dauer + "|" + lic.Gueltig_bis.ToString() + "|" + lic.Installationskennung + "|" + (lic.Daten != null ? lic.Daten.Replace("|", " ") : "") + "|" + (lic.Text != null ? lic.Text.Replace("|", " ") : "") + "|";
            str = VerschluesselungAES.Codiere(str);
            return str;
        }

        /// <summary>
        /// Asks the server for one license and accepts the answer only if its Check hash matches a
        /// hash built locally over the returned fields, the random ping value and a shared secret.
        /// </summary>
        public static LizenzDaten HoleLizenzDatenVomServer(string lizenzNummer)
        {
            LizenzDaten lic;
            try
            {
                // A new GUID per request goes into the hash, so the answer must have been computed
                // for this request.
                var g = Guid.NewGuid();
                var client = new RestClient(SERVERURL);
                var req = new RestRequest(lizenzNummer, Method.GET);
                req.AddParameter("ping", g);
                var resp = client.Execute(req);
                var res = JsonConvert.DeserializeObject<ResLizenzServer>(resp.Content);
                lic = res.Lizenz;
                var status = res.Status;
                var check = res.Check;
                // A number the server does not know comes back as expired with its number set, so
                // SchreibeLizenz deletes the row instead of keeping the local copy.
                if (status == "nicht_gefunden")
                {
                    return new LizenzDaten() {Nummer = lizenzNummer, LizenzAbgelaufen = true};
                }
                if (lic == null || status != "erfolg")
                {
                    return new LizenzDaten() {ServerProblem = true};
                }
                var geheim = "LICENSE_SERVER_SECRET_PLACEHOLDER";
                // The field order and the yyyy-MM-dd HH:mm:ss date format must match what the
                // server hashes; any difference makes every answer count as a server problem.
                var strSt = (lic.Aktiviert_am.HasValue ? lic.Aktiviert_am.Value.ToString("yyyy-MM-dd HH:mm:ss") : "") + "|" + (lic.Text != null ? lic.Text.ToString() : "") + "|" + (lic.Daten != null ? lic.Daten.ToString() : "") + "|" + (lic.Installationskennung != null ? lic.Installationskennung.ToString() : "") + "|" + (lic.Dauer != null ? lic.Dauer.ToString() : "") + "|" + (lic.Nummer != null ? lic.Nummer.ToString() : "") + "|" + lic.Anz_benutzer.ToString() + "|" + (lic.Programm != null ? lic.Programm.ToString() : "") + "|" + (lic.Gueltig_bis.HasValue ? lic.Gueltig_bis.Value.ToString("yyyy-MM-dd HH:mm:ss") : "") + "|" + g + "|" + geheim;
                var res2 = Tools.CreateMD5(strSt);
                // The two hashes are compared without regard to letter case.
                if (res2.ToUpper() != check.ToUpper())
                {
                    return new LizenzDaten() {ServerProblem = true};
                }
                if (lic.Gueltig_bis.HasValue)
                {
                    // Ten days of grace apply here, unlike the decode path: a license that ended
                    // on the 1st still counts as valid from the server until the 11th.
                    if (lic.Gueltig_bis.Value.Date < (DateTime.Now.Subtract(new TimeSpan(10, 0, 0, 0))))
                    {
                        lic.LizenzAbgelaufen = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including empty or invalid JSON, is reported as a server problem,
                // so the caller falls back to the stored copy.
                return new LizenzDaten() {ServerProblem = true};
            }
            return lic;
        }

        /// <summary>
        /// Sends the activation key with the installation id and returns the license number from
        /// the JSON answer; a set test flag adds test=1 to the request.
        /// </summary>
        public static string AktiviereLizenz(string aktivierungsSchluessel, string installatonsKennung, bool test)
        {
            var client = new RestClient(SERVERURL);
            var req = new RestRequest(aktivierungsSchluessel, Method.PUT);
            req.AddParameter("kennung", installatonsKennung);
            if (test)
            {
                req.AddParameter("test", 1);
            }
            try
            {
                var resp = client.Execute(req);
                var answer = new {nummer = ""};
                answer = JsonConvert.DeserializeAnonymousType(resp.Content, answer);
                return answer.nummer;
            }
            catch (System.Net.WebException)
            {
                return "";
            }
        }

        /// <summary>
        /// Replaces the row for this license number inside one transaction, so the delete and the
        /// optional insert are committed together.
        /// </summary>
        public static void SchreibeLizenz(LizenzDaten lic)
        {
            var str = CodiereLizenzDaten(lic);

            // The license is kept only if it was activated for this database's installation id and
            // has not expired.
            var instkey2 = Installationskennung;
            using (var con = new NpgsqlConnection(DB.ConnectionString))
            {
                con.Open();
                using (var tx = con.BeginTransaction())
                {
                    using (var cmdIns = new NpgsqlCommand("", con, tx))
                    {
                        cmdIns.CommandText = "delete from y42.lizenzen where nummer = @nummer";
                        cmdIns.Parameters.AddWithValue("@nummer", lic.Nummer);
                        cmdIns.ExecuteNonQuery();
                        // In every other case the row stays deleted, and the transaction is still
                        // committed after the message below is sent.
                        if ((lic.Installationskennung == instkey2) && (!lic.LizenzAbgelaufen))
                        {
                            // The lic column keeps the encrypted full record, which is the
                            // fallback source when the server cannot be reached.
                            cmdIns.CommandText = "insert into y42.lizenzen (programm, nummer, anz_benutzer, aktiviert_am, gueltig_bis, lizenz_text, daten, lic) values (@programm, @nummer, @anz_benutzer, @aktiviert_am, @gueltig_bis, @lizenz_text, @daten, @lic)";
                            cmdIns.Parameters.AddWithValue("@programm", lic.Programm);
                            cmdIns.Parameters.AddWithValue("@anz_benutzer", lic.Anz_benutzer);
                            cmdIns.Parameters.AddWithValue("@aktiviert_am", lic.Aktiviert_am);
                            if (!lic.Gueltig_bis.HasValue)
                            {
                                cmdIns.Parameters.AddWithValue("@gueltig_bis", DBNull.Value);
                            }
                            else
                            {
                                cmdIns.Parameters.AddWithValue("@gueltig_bis", lic.Gueltig_bis);
                            }
                            if (lic.Text == null)
                            {
                                cmdIns.Parameters.AddWithValue("@lizenz_text", DBNull.Value);
                            }
                            else
                            {
                                cmdIns.Parameters.AddWithValue("@lizenz_text", lic.Text);
                            }
                            if (lic.Daten == null)
                            {
                                cmdIns.Parameters.AddWithValue("@daten", DBNull.Value);
                            }
                            else
                            {
                                cmdIns.Parameters.AddWithValue("@daten", lic.Daten);
                            }
                            cmdIns.Parameters.AddWithValue("@lic", str);
                            cmdIns.ExecuteNonQuery();
                        }
                        else
                        {
                            string str2 = "";
                            // A foreign installation id takes precedence in the message, even when
                            // the license has also expired.
                            if (lic.Installationskennung != instkey2)
                            {
                                str2 = "Die Lizenz:\n\n" + lic.Nummer + "\n\ndes yanis42-Moduls: " + lic.Programm + "\n\nwurde in einem anderen yanis42-System aktiviert. Sie wird deshalb aus diesem System entfernt.";
                            }
                            else
                            {
                                str2 = "Die Lizenz:\n\n" + lic.Nummer + "\n\ndes yanis42-Moduls: " + lic.Programm + "\n\nist abgelaufen. Sie wird deshalb aus diesem System entfernt.";
                            }
                            Nachricht.SendeNachrichtAnGruppe(null, "yanis42-System", "ad", "Lizenz vom System entfernt", str2, false);
                        }
                        tx.Commit();

                    }
                }
            }
        }

    }
}
