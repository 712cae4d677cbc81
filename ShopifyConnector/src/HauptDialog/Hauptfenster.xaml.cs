/*
 * Main window of the connector. It sets its help page before loading its layout. One button opens
 * the article-export script dialog and another asks Tools.AlleDatenNeuUebertragen to have all data
 * resent, then reports the result. Closing the window ends the whole process.
 */
using System;
using System.Windows;
using brideTor;

namespace ShopifyConnector.HauptDialog
{
    public partial class Hauptfenster : FensterMitHilfe
    {
        public Hauptfenster()
        {
            // F1 in the base window opens the help page built from Handbuch and HilfeDatei, so
            // both are set before the window can receive keys.
            Handbuch = "admin";
            HilfeDatei = "connector-fuer-shopify";

            InitializeComponent();
        }

        private void Button_Script_Click(object sender, RoutedEventArgs e)
        {
            // Owner ties the script dialog to this window, and ShowDialog blocks until that dialog
            // is closed.
            new Script { Owner = this }.ShowDialog();
        }

        private void Button_AlleDaten_Click(object sender, RoutedEventArgs e)
        {
            // A false result is reported to the user as the shop's marketplace not being found.
            if (SCTools.Tools.AlleDatenNeuUebertragen())
                MessageBox.Show("Alle Daten werden bei der nächsten Übertragung neu an Ihren Shop gesendet.", "Alle Daten neu übertragen", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show("Der Marktplatz des Shops konnte nicht ermittelt werden.", "Alle Daten neu übertragen", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Closing the main window ends the module, also the import running in the background.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // BeendeModul calls Environment.Exit, so the process ends here and no later handler
            // runs.
            SCTools.ModulHandling.BeendeModul();
        }
    }
}
