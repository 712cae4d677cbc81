using System.Windows;
using brideTor;
using brideTor.MsgDialoge;
using ShopifyConnector.MsgDialoge;
using ShopifyConnector.SCSettings;
using ShopifyConnector.SCTools;
using ShopifyConnector.ShopifyApi;

namespace ShopifyConnector
{
    /// <summary>
    /// Start des Connectors: Datenverzeichnis (erstes Argument oder Auswahl-Dialog), Anmeldung des
    /// Moduls, Lizenzprüfung, Verbindung zum Shop, Bestellimport und Hauptfenster.
    /// </summary>
    public partial class App : Application
    {
        public const string ProgrammKennung = "ShopifyConnector";
        private const string LizenzPrefix = "SC";

        private Worker.ImportBestellungen importBestellungen;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (e.Args.Length > 0)
            {
                if (!Datenverzeichnis.InitDatenverzeichnis(e.Args[0], false))
                    ModulHandling.BeendeModul();
            }
            else
            {
                new DatenverzeichnisWaehlen().ShowDialog();
                // Abbrechen leaves the data directory unset.
                if (string.IsNullOrEmpty(Datenverzeichnis.Pfad))
                    ModulHandling.BeendeModul();
            }

            brideTor.Timer.Ping.Start(ProgrammKennung);
            Lizenz.TesteLizenz(ProgrammKennung, LizenzPrefix);

            // ShopVerbinden ends the module when it is closed without OK.
            if (string.IsNullOrWhiteSpace(Settings.ShopURL))
                new ShopVerbinden(true).ShowDialog();
            else if (!new ApiClient(Settings.ShopURL, Settings.ClientId, Settings.ClientSecret).TesteAuth())
                new ShopVerbinden(false).ShowDialog();

            importBestellungen = new Worker.ImportBestellungen();

            MainWindow = new HauptDialog.Hauptfenster();
            MainWindow.Show();
        }
    }
}
