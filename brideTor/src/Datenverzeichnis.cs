/*
 * Checks a data directory path and stores it in Pfad only when every check passes. It normalises
 * the path, waits up to about 30 seconds for the directory to appear, requires the config file,
 * and proves write and delete rights with a temporary file. It then honours lock files. Each
 * failed check shows a message box and returns false, while a lock held by another user ends the
 * process.
 */
using System;
using System.IO;


namespace brideTor
{
    public static class Datenverzeichnis
    {
        public static string Pfad { get; private set; } = "";

        public static bool InitDatenverzeichnis(string datenPfad, bool istWartungsmodul)
        {
            bool unc = false;
            // Two leading backslashes mark a UNC path. The collapse below would reduce them to
            // one, so the second is added back: \\srv\\daten becomes \srv\daten, then \\srv\daten,
            // then \\srv\daten\ with the trailing separator.
            if (datenPfad.Length > 1)
            {
                if (datenPfad[0] == '\\' && datenPfad[1] == '\\')
                {
                    unc = true;
                }
            }
            datenPfad = datenPfad.Replace("\\\\", "\\");
            if (unc) datenPfad = "\\" + datenPfad;
            // Expects a non-empty path, since its last character is read directly.
            char letztesZeichen = datenPfad[datenPfad.Length - 1];
            if (letztesZeichen != '\\')
            {
                datenPfad += "\\";
            }

            if (!Directory.Exists(datenPfad))
            {
                bool pingErfolgreich = false;
                // Polls once a second for up to 30 seconds, so a directory that becomes reachable
                // late is still accepted.
                for (int i = 0; i < 30; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (Directory.Exists(datenPfad))
                    {
                        pingErfolgreich = true; break;
                    }
                }
                if (!pingErfolgreich)
                {
                    System.Windows.MessageBox.Show("Leider konnte das Datenverzeichnis " + datenPfad + " nicht gefunden werden.", "Fehler beim Initialisieren des Datenverzeichnisses", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }

            if (!File.Exists(Path.Combine(datenPfad, "y42-DB.cfg")))
            {
                System.Windows.MessageBox.Show("Leider handelt es sich bei " + datenPfad + " um kein gültiges yanis42-Datenverzeichnis.\nDie Datei y42-DB.cfg konnte nicht gefunden werden.", "Fehler beim Initialisieren des Datenverzeichnisses", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

            try
            {
                // A GUID-named file is written and deleted again, so both rights are tested
                // without touching existing files.
                string tstFile = Path.Combine(datenPfad, Guid.NewGuid().ToString() + ".~tst");
                File.WriteAllText(tstFile, "~~~");
                File.Delete(tstFile);
            }
            catch
            {
                System.Windows.MessageBox.Show("Beim Versuch, Daten im yanis42 Datenverzeichnis  zu erstellen trat ein Fehler auf.\nBitte überprüfen Sie Ihre Benutzerrechte (Schreibrechte + Löschrechte).", "Fehler beim Initialisieren des Datenverzeichnisses", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

            string lockFilename = Path.Combine(datenPfad, "y42.lock");
            string lockWFilename = Path.Combine(datenPfad, "y42-wartung.lock");

            string lock_file = "";

            // The general lock takes precedence. The maintenance lock is checked only for modules
            // that are not the maintenance module, so a maintenance module is stopped only by the
            // general lock.
            if (File.Exists(lockFilename)) lock_file = lockFilename;

            if (string.IsNullOrEmpty(lock_file) )
            {
                if (!istWartungsmodul)
                    if (File.Exists(lockWFilename)) lock_file = lockWFilename;
            }

            if (!string.IsNullOrEmpty(lock_file))
            {
                string admin = File.ReadAllText(lock_file);
                if (admin.ToLower() != (Environment.UserDomainName + "\\" + Environment.UserName).ToLower())
                {
                    string[] args = Environment.GetCommandLineArgs();
                    if (args.Length > 1)
                    {
                        string erstesArg = args[1];
                        // In these two command-line modes the process exits quietly without
                        // showing the lock dialog.
                        if (erstesArg == "Y42INIT" || erstesArg == "Y42UNINST")
                        {
                            Environment.Exit(0);
                        }
                    }
                    MsgDialoge.SystemGesperrt wnd = new MsgDialoge.SystemGesperrt();
                    wnd.textblock_admin.Text = "";
                    if (!string.IsNullOrWhiteSpace(admin)) wnd.textblock_admin.Text = "Name des Admin: " + admin;
                    wnd.ShowDialog();
                    Environment.Exit(0);
                }
            }


            Datenverzeichnis.Pfad = datenPfad;
            return true;
        }
    }
}
