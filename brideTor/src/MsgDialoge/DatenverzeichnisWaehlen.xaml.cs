/*
 * Lets the user pick a data directory, either typed or chosen through a folder browser. OK trims
 * the text and hands it to Datenverzeichnis.InitDatenverzeichnis, while cancel and the title-bar
 * close both ask for confirmation first. Two flags shared by all handlers steer closing: warne
 * decides whether Window_Closing still has to ask, and formSchliessen carries the decision, which
 * Window_Closing turns into e.Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace brideTor.MsgDialoge
    {
    /// <summary>
    /// Interaction logic for DatenverzeichnisWaehlen.xaml
    /// </summary>
    public partial class DatenverzeichnisWaehlen : Window
        {


        /// <summary>
        /// Stays true until OK or a confirmed cancel has settled the outcome; while it is true,
        /// Window_Closing asks the user before letting the window close.
        /// </summary>
        private bool warne = true;
        /// <summary>
        /// Whether closing may go ahead; Window_Closing cancels the close whenever this is false.
        /// </summary>
        private bool formSchliessen = true;





        public DatenverzeichnisWaehlen()
            {
            this.InitializeComponent();

            //Initialisieren mit Leerstring
            this.datenVerzeichnis.Text = "";
            }



        /// <summary>
        /// Das Verzeichnis überprüfen und im Registrierungseditor setzen
        /// </summary>
        private void Button_OK_Click(Object sender, RoutedEventArgs e)
            {
            //ersteinmal Leerzeichen am Anfang und am Ende weg machen
            this.datenVerzeichnis.Text = this.datenVerzeichnis.Text.Trim();

            //auf Plausibilität prüfen
            if (String.IsNullOrWhiteSpace(this.datenVerzeichnis.Text))
                System.Windows.MessageBox.Show("Bitte wählen Sie ein Verzeichnis aus.", "Datenverzeichnis auswählen", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            else
                {
                //Datenverzeichnis überprüfen und init
                if (!Datenverzeichnis.InitDatenverzeichnis(this.datenVerzeichnis.Text, false)) return;

                //Fenster schließen
                this.formSchliessen = true;
                // Only reached when InitDatenverzeichnis accepted the path, because a false result
                // returns above and leaves the dialog open. warne is cleared before Close so
                // Window_Closing lets the window go without asking again.
                this.warne = false;
                this.Close();
                }

            }



        /// <summary>
        /// Den Folder-Dialog starten 
        /// </summary>
        private void Button_Click(Object sender, RoutedEventArgs e)
            {
            using (System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog())
                {
                //Felder für den Folderdialog initialisieren
                ofd.ShowNewFolderButton = true;
                // Starts the browser at the trimmed path currently in the text box.
                ofd.SelectedPath = this.datenVerzeichnis.Text.Trim();
                ofd.Description = "Bitte wählen Sie einen Ordner für Ihr yanis42-Datenverzeichnis aus.";
                //Show the FolderBrowserDialog.
                System.Windows.Forms.DialogResult result = ofd.ShowDialog();
                // Only an OK result overwrites the text box; cancelling the browser keeps what was
                // typed.
                if (result == System.Windows.Forms.DialogResult.OK)
                    this.datenVerzeichnis.Text = ofd.SelectedPath;
                }
            }



        /// <summary>
        /// Schließen des Programms
        /// </summary>
        private void Button_Abbrechen_Click(Object sender, RoutedEventArgs e)
            {
            //Sind Sie sicher ....
            if (this.warne)
                if (MessageBox.Show("Soll die Auswahl des Datenverzeichnisses wirklich beendet werden?\n\nOhne eine Verbindung zu einem Datenverzeichnis ist das Kontrollzentrum nicht lauffähig und wird deshalb beendet.",
                    "Kontrollzentrum beenden",
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                    // Answering No keeps the dialog open: formSchliessen is false, and warne stays
                    // true so the next close attempt asks again.
                    this.formSchliessen = false;
                    return;
                    }

            // Empties the text box so no directory remains selected after the cancel. Because
            // warne is cleared, Window_Closing closes without a second prompt.
            this.datenVerzeichnis.Text = "";
            this.formSchliessen = true;
            this.warne = false;
            this.Close();
            }



        /// <summary>
        /// Fenster wird beendet
        /// </summary>
        private void Window_Closing(Object sender, CancelEventArgs e)
            {
            //Frage wenn es nicht schon entschieden ist
            if (this.warne)
                this.formSchliessen = MessageBox.Show("Soll die Auswahl des Datenverzeichnisses wirklich beendet werden?\n\nOhne eine Verbindung zu einem Datenverzeichnis ist das Kontrollzentrum nicht lauffähig und wird deshalb beendet.",
                    "Kontrollzentrum beenden",
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Warning) != MessageBoxResult.No;

            //Fensterschließen verhindern wenn nein
            e.Cancel = !this.formSchliessen;
            }




        }

    }
