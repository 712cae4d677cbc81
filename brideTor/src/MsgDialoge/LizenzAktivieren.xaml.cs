/*
 * Activates a licence in several steps. The key must start with the program's prefix and is then
 * activated on the licence server against the installation identifier. The returned licence data
 * are checked for expiry, installation and program before they are stored. Any failure shows a
 * message and leaves the dialog open for another try, and only success sets LizenzAktiviert and
 * closes the dialog.
 */
using System;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for LizenzAktivieren.xaml
    /// </summary>
    public partial class LizenzAktivieren : Window
        {
        /// <summary>
        /// Read after closing: true only after a licence was activated on the server and stored.
        /// Abbrechen and the title bar leave it false.
        /// </summary>
        public Boolean LizenzAktiviert { get; private set; } = false;

        /// <summary>
        /// This is the required start of a valid key, for example "SC" as passed in by the
        /// connector.
        /// </summary>
        private readonly String prefix;
        private readonly String programmKennung;


        #region Allgemeine Funktionen


        public LizenzAktivieren(String prefix, String installationskennung, String programmKennung)
            {
            this.InitializeComponent();

            this.prefix = prefix;
            this.programmKennung = programmKennung;
            this.ueberschrift.Text = "Bitte aktivieren Sie Ihre Lizenz für das Programm " + programmKennung + ".";
            this.installationskennung.Text = installationskennung;
            }
        #endregion
        #region Button-Funktionen


        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            String schluessel = this.aktivierungsschluessel.Text.Trim();
            // The prefix is checked before any server call, so a key for another program never
            // reaches the server.
            if (!schluessel.StartsWith(this.prefix))
                {
                LizenzProblem.ShowDialog("Der Aktivierungsschlüssel für das Programm " + this.programmKennung + " beginnt mit " + this.prefix + ".");
                return;
                }

            // Without an answer from the licence server, AktiviereLizenz throws.
            String nummer;
            try
                {
                nummer = Lizenz.AktiviereLizenz(schluessel, this.installationskennung.Text, false);
                }
            catch
                {
                KeinInternet.ShowDialog();
                return;
                }
            // An empty number means the server answered but did not activate the key.
            if (String.IsNullOrWhiteSpace(nummer))
                {
                LizenzProblem.ShowDialog("Der Aktivierungsschlüssel " + schluessel + " konnte nicht aktiviert werden.");
                return;
                }

            // Activation returns only the number, so the full data are fetched to check them
            // before storing.
            LizenzDaten lic = Lizenz.HoleLizenzDatenVomServer(nummer);
            if (lic.ServerProblem)
                {
                KeinInternet.ShowDialog();
                return;
                }
            // All three must hold: the licence is not expired, it has the identifier shown in this
            // dialog, and it belongs to this program.
            if (lic.LizenzAbgelaufen || lic.Installationskennung != this.installationskennung.Text || lic.Programm != this.programmKennung)
                {
                LizenzProblem.ShowDialog("Die Lizenz " + nummer + " ist abgelaufen, gehört zu einem anderen Programm oder wurde in einem anderen yanis42-System aktiviert.");
                return;
                }

            // The licence is written only after every check has passed, so a refused licence is
            // never stored.
            Lizenz.SchreibeLizenz(lic);
            this.LizenzAktiviert = true;
            LizenzUebernommen.ShowDialog();
            this.Close();
            }
        #endregion
        }
    }
