using System;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using brideTor;
using ShopifyConnector.SCSettings;
using ShopifyConnector.Worker;
using Xunit;
using static ShopifyConnector.Tests.Datenbank;

namespace ShopifyConnector.Tests
{
    [Collection("Datenbank")]
    public class ImportBestellungenTests
    {
        private static object Adresse(string stadt) => new { first_name = "Erika", last_name = "Mustermann", address1 = "Hauptstr. 1", zip = "10115", city = stadt, country = "Germany", country_code = "DE" };

        /// <summary>
        /// Builds an order in the shape of Shopify's JSON. A paid order has one transaction whose
        /// id is the order id plus 1 (4500000001 gives 4500000002, as checked below); an unpaid one
        /// has none. "number" is the order number minus 1000 (1001 gives 1).
        /// </summary>
        private static object Bestellung(long id, int nummer, string stadtLieferung, object kunde, bool bezahlt, params object[] positionen) => new
        {
            id,
            name = "#" + nummer,
            order_number = nummer,
            number = nummer - 1000,
            created_at = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ssK"),
            updated_at = DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-ddTHH:mm:ssK"),
            currency = "EUR",
            payment_gateway_names = new[] { "paypal" },
            total_shipping_price_set = new { shop_money = new { amount = "4.90", currency_code = "EUR" } },
            customer = kunde,
            billing_address = Adresse("Berlin"),
            shipping_address = Adresse(stadtLieferung),
            line_items = positionen,
            transactions = bezahlt ? new[] { new { id = id + 1, message = "Zahlung erhalten", kind = "sale" } } : new object[0]
        };

        [Fact]
        public void BestellungenWerdenEinmalImportiert()
        {
            var mp = SCTools.Tools.ShopConnectorMarktplatz();
            long marke = Convert.ToInt64(Wert("insert into std.marken (name) values ('Porzellan AG') returning id"));
            Sql("insert into std.steuersaetze (kennung, gueltig_ab, steuersatz) values (3, y42.utc_now() - interval '1 year', 19)");
            long artikel = Convert.ToInt64(Wert("insert into std.artikel (artikelnummer, bezeichnung, marke_id, steuersatz_kennung, import_kennung, import_id) values ('T-1', 'Tasse', @p0, 3, 'wws', '4711') returning id", marke));
            // The matching table name carries the marketplace id padded to five digits (id 3 gives
            // marktplaetze_matching_00003); the row maps Shopify product 9001 to the article,
            // while 9002 stays unmatched.
            Sql("insert into mpm.marktplaetze_matching_" + mp.Id.ToString("00000") + " (id_marktplatz, yanis42_typ, yanis42_id, marktplatz_id) values (@p0, 'artikel', @p1, '9001')", mp.Id, artikel);

            var tassen = new { name = "Tasse", product_id = 9001, quantity = 2, price = "19.90" };
            var tasse = new { name = "Tasse", product_id = 9001, quantity = 1, price = "19.90" };
            var teller = new { name = "Teller", product_id = 9002, quantity = 1, price = "9.50" };
            using (var shop = new ShopStandIn(new[] { Bestellung(4500000001, 1001, "Berlin", new { id = 777, email = "erika@example.de" }, true, tassen),
                // Shopify may send an empty array where an object is expected: it reads as no customer.
                // A pending manual payment has no transaction yet.
                Bestellung(4500000002, 1002, "Hamburg", new object[0], false, tasse, teller) }))
            {
                Settings.ShopURL = shop.Url;
                Settings.ClientId = ShopStandIn.ClientId;
                Settings.ClientSecret = ShopStandIn.ClientSecret;
                Settings.TimerImportBestellungen = 1;
                // Without a stored time, the first run counts as one with no previous import, and
                // WarteAufLauf(null) accepts whatever time that run writes.
                Option.LoescheOption("ShopifyConnector.ImportBestellungen.LetzterImport");
                // Baseline count, because other tests in the collection may already have written
                // messages.
                long nachrichten = Anzahl("select count(*) from y42.nachrichten");

                // The worker's timer runs on the dispatcher of the thread that creates it.
                var thread = new Thread(() => { new ImportBestellungen(); Dispatcher.Run(); }) { IsBackground = true };
                thread.Start();
                try
                {
                    // First run: both orders are imported.
                    string ersterLauf = WarteAufLauf(null);
                    string bestellungen = "select count(*) from std.bestellungen where id_marktplatz = @p0";
                    Assert.Equal(2, Anzahl(bestellungen, mp.Id));
                    // The expected order number is "SW" + marketplace id + "-" + Shopify number
                    // (id 3 gives SW3-1001). Order 1001 ships to its billing address, Berlin, and
                    // stores no separate delivery address.
                    Assert.Equal(1, Anzahl(@"select count(*) from std.bestellungen where id_marktplatz = @p0 and marktplatz_bestellnummer = '#1001'
                        and yanis42_bestellnummer = @p1 and import_id = '4500000001' and waehrung = 'EUR' and zahlung_kennung = 'paypal'
                        and zahlung_text = 'Zahlung erhalten' and zahlung_transaktionskennung = '4500000002' and portokosten = 4.90
                        and marktplatz_id_kunde = '777' and id_lieferadresse is null", mp.Id, "SW" + mp.Id + "-1001"));
                    Assert.Equal("Hamburg", Wert("select a.stadt from std.bestellungen b, std.adressen a where a.id = b.id_lieferadresse and b.marktplatz_bestellnummer = '#1002'"));
                    Assert.Equal("Berlin", Wert("select a.stadt from std.bestellungen b, std.adressen a where a.id = b.id_rechnungsadresse and b.marktplatz_bestellnummer = '#1002'"));
                    // The empty-array customer gives no customer id, and without a transaction
                    // there is no payment text.
                    Assert.Equal(1, Anzahl("select count(*) from std.bestellungen where marktplatz_bestellnummer = '#1002' and marktplatz_id_kunde is null and zahlung_text is null"));

                    string positionen = @"select count(*) from std.bestellpositionen p, std.bestellungen b where p.id_bestellung = b.id and b.id_marktplatz = @p0
                        and p.id_artikel = @p1 and p.artikel_marke = 'Porzellan AG' and p.artikel_nummer = 'T-1' and p.artikel_import_id = '4711'
                        and p.preis = 19.90 and p.mwst_id = 3 and p.mwst_satz = 19";
                    Assert.Equal(1, Anzahl(positionen + " and p.anzahl = 2 and b.marktplatz_bestellnummer = '#1001'", mp.Id, artikel));
                    Assert.Equal(1, Anzahl(positionen + " and p.anzahl = 1 and b.marktplatz_bestellnummer = '#1002'", mp.Id, artikel));
                    // Only the matched Tasse lines become positions; Teller adds none, so there
                    // are two in total.
                    Assert.Equal(2, Anzahl("select count(*) from std.bestellpositionen p, std.bestellungen b where p.id_bestellung = b.id and b.id_marktplatz = @p0", mp.Id));

                    // The unmatched Teller reaches the recipients' group ("ad": the first user).
                    Assert.Equal(nachrichten + 1, Anzahl("select count(*) from y42.nachrichten"));
                    Assert.Equal(1, Anzahl("select count(*) from y42.nachrichten where id_empfaenger = @p0 and wichtig and absender = 'Connector für Shopify' and text like '%9002 Teller%'", AktBenutzer.Id));

                    // A second run adds no orders, positions or messages.
                    string lauf = WarteAufLauf(ersterLauf);
                    Assert.Equal(2, Anzahl(bestellungen, mp.Id));
                    Assert.Equal(2, Anzahl("select count(*) from std.bestellpositionen p, std.bestellungen b where p.id_bestellung = b.id and b.id_marktplatz = @p0", mp.Id));
                    Assert.Equal(nachrichten + 1, Anzahl("select count(*) from y42.nachrichten"));

                    // A message that cannot be sent at the end of a run does not stop the next runs.
                    string loesche1002 = "delete from std.bestellungen where marktplatz_bestellnummer = '#1002'";
                    // With the message table renamed, sending the Teller message fails; each
                    // deletion of #1002 makes the next run import it again and try to send once
                    // more.
                    Sql("alter table y42.nachrichten rename to nachrichten_weg");
                    try
                    {
                        Sql(loesche1002);
                        lauf = WarteAufLauf(lauf);
                        Sql(loesche1002);
                        lauf = WarteAufLauf(lauf);
                        // Two orders again show that the run after a failed send still imported.
                        Assert.Equal(2, Anzahl(bestellungen, mp.Id));
                    }
                    finally
                    {
                        // Restores the table even if an assertion failed, so later tests in the
                        // collection find it.
                        Sql("alter table y42.nachrichten_weg rename to nachrichten");
                    }

                    // The first run with no stored time also runs under a month-first culture.
                    var umstellen = Dispatcher.FromThread(thread).BeginInvoke(DispatcherPriority.Normal, new Action(() => CultureInfo.CurrentCulture = new CultureInfo("en-US")));
                    while (umstellen.Status != DispatcherOperationStatus.Completed) Thread.Sleep(10);
                    // Holding the run lock makes deleting the stored time and order #1002 happen
                    // between runs, never during one.
                    lock (Semaphore.WorkerImportBestellungen)
                    {
                        Option.LoescheOption("ShopifyConnector.ImportBestellungen.LetzterImport");
                        Sql(loesche1002);
                    }
                    // A run with no stored time under en-US must still re-import #1002.
                    WarteAufLauf(null);
                    Assert.Equal(2, Anzahl(bestellungen, mp.Id));
                }
                finally
                {
                    // Stops the worker's dispatcher; the empty lock then waits for any run still
                    // in progress, so it cannot touch tables after the test ends.
                    Dispatcher.FromThread(thread)?.InvokeShutdown();
                    lock (Semaphore.WorkerImportBestellungen) { }
                }
            }
        }

        /// <summary>
        /// Waits until a run newer than the given one has started, then until it has finished: a
        /// run writes its start time while it holds the lock.
        /// </summary>
        private static string WarteAufLauf(string letzterLauf)
        {
            // 300 tries 100 ms apart: about 30 seconds before giving up.
            for (int i = 0; i < 300; i++)
            {
                string lauf = Option.LeseOption("ShopifyConnector.ImportBestellungen.LetzterImport");
                if (lauf != null && lauf != letzterLauf)
                {
                    lock (Semaphore.WorkerImportBestellungen)
                        return lauf;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Der Import ist nicht gelaufen.");
        }
    }
}
