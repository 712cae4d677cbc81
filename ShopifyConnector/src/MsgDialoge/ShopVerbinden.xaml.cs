/*
 * Collects the shop URL and API credentials, checks them and stores them in SCSettings.Settings.
 * Saving runs three checks in order: URL syntax, server reachability and an authentication test.
 * It stops at the first failure, shows a message and puts focus back on the URL field. The ok flag
 * records success, and closing the window any other way ends the module.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using brideTor.Models.Std;
using brideTor;

namespace ShopifyConnector.MsgDialoge
{
    /// <summary>
    /// Interaktionslogik für ShopVerbinden.xaml
    /// </summary>
    public partial class ShopVerbinden : Window
    {
        /// <summary>
        /// Set only after all checks have passed and the settings were written; Window_Closed reads
        /// it.
        /// </summary>
        private bool ok = false;

        /// <summary>
        /// Erstellt ein neues ShopVerbinden-Fenster
        /// </summary>
        /// <param name="urlEingeben">Soll eine Shop-URL eingegeben werden?</param>
        public ShopVerbinden(bool urlEingeben)
        {
            InitializeComponent();

            // Felder befüllen
            shopUrl.Text = ShopifyConnector.SCSettings.Settings.ShopURL;
            client_id.Text = ShopifyConnector.SCSettings.Settings.ClientId;
            client_secret.Text = ShopifyConnector.SCSettings.Settings.ClientSecret;

            // With urlEingeben false, the stored URL is shown but can be neither edited nor
            // focused.
            shopUrl.IsReadOnly = !urlEingeben;
            shopUrl.IsEnabled = !shopUrl.IsReadOnly;

            shopUrl.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs re)
        {
            // shopify ist pingelig beim abschließenden /
            shopUrl.Text = shopUrl.Text.TrimEnd(new char[] { '/' });

            // plausibilitätsprüfung 1: gültige URL?
            Uri myUri;
            // Trailing slashes were removed just above, so a URL ending in "/" is checked and
            // stored without it. The Uri constructor throws on text it cannot parse, such as an
            // address without a scheme.
            try
            {
                myUri = new Uri(shopUrl.Text);
            }
            catch
            {
                MessageBox.Show("Bitte geben Sie eine gültige URL (inklusive https:// bzw. http://) ein.", "Falsche URL", MessageBoxButton.OK, MessageBoxImage.Error);
                shopUrl.Focus();
                return;
            }

            // plausibilitätsprüfung: internet-url?
            if (!brideTor.Internet.TesteInternetVerbindung(shopUrl.Text))
            {
                MessageBox.Show("Der Server unter der von Ihnen eingegebenen URL antwortet entweder nicht, oder mit einer Fehlermeldung.", "Falsche URL", MessageBoxButton.OK, MessageBoxImage.Error);
                shopUrl.Focus();
                return;
            }

            // plausibilität: authentifizierung gültig?
            var api = new ShopifyApi.ApiClient(myUri.ToString(), client_id.Text, client_secret.Text);

            try
            {
                // A false result and any exception from the API client lead to the same message.
                if (!api.TesteAuth())
                    throw new Exception();
            }
            catch
            {
                MessageBox.Show("Mit den von Ihnen eingegebenen Werten konnte leider keine Verbindung zu Ihrem Shopify-Shop aufgebaut werden.\n\nBitte überprüfen Sie Ihre Eingabe.", "Falsche Daten", MessageBoxButton.OK, MessageBoxImage.Error);
                shopUrl.Focus();
                return;
            }

            // daten speichern
            ShopifyConnector.SCSettings.Settings.ShopURL = shopUrl.Text;
            ShopifyConnector.SCSettings.Settings.ClientId = client_id.Text;
            ShopifyConnector.SCSettings.Settings.ClientSecret = client_secret.Text;

            ok = true;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Cancelling, or closing the window without a successful save, ends the module.
            if (!ok)
                ShopifyConnector.SCTools.ModulHandling.BeendeModul();
        }
    }
}
