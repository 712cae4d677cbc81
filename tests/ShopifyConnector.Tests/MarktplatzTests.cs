/*
 * Tests the connector's marketplace setup and the full resend reset against the database.
 * ShopConnectorMarktplatz must create the marketplace, warehouse, price list and matching table
 * once, return the same marketplace on later calls, and replace a deleted warehouse.
 * AlleDatenNeuUebertragen must empty the cache options and mark only article rows in the matching
 * table for resending.
 */
using System.Linq;
using Option = brideTor.Option;
using ShopifyConnector.SCSettings;
using ShopifyConnector.SCTools;
using Xunit;
using static ShopifyConnector.Tests.Datenbank;

namespace ShopifyConnector.Tests
{
    [Collection("Datenbank")]
    public class MarktplatzTests
    {
        /// <summary>
        /// Identifies the marketplace, warehouse and price list rows that belong to the connector.
        /// </summary>
        private const string Master = "import_kennung = 'ShopifyConnector' and import_id = 'master'";

        [Fact]
        public void ShopConnectorMarktplatzWirdEinmalAngelegtUndRepariert()
        {
            // Removing the existing rows makes the next call create everything anew; the shop URL
            // then appears in every name.
            Sql("delete from std.marktplaetze where " + Master + "; delete from std.lager where " + Master + "; delete from std.preislisten where " + Master);
            Settings.ShopURL = "https://test.myshopify.com";

            var mp = Tools.ShopConnectorMarktplatz();
            Assert.Equal("Shopify - Shop (https://test.myshopify.com)", mp.Name);
            Assert.Equal("Lager für Shopify - Shop (https://test.myshopify.com)", Wert("select name from std.lager where id = @p0", mp.LagerId));
            Assert.Equal("Preisliste für Shopify - Shop (https://test.myshopify.com)", Wert("select name from std.preislisten where id = @p0", mp.PreislisteId));
            Assert.Equal(mp.CheckDaten, Wert("select check_daten from std.marktplaetze where id = @p0", mp.Id));
            // The matching table is created with the id padded to five digits.
            Assert.Equal(1, Anzahl("select count(*) from pg_tables where schemaname = 'mpm' and tablename = @p0", "marktplaetze_matching_" + mp.Id.ToString("00000")));

            // A second call finds the existing rows and creates no duplicates.
            var nochmal = Tools.ShopConnectorMarktplatz();
            Assert.Equal(mp.Id, nochmal.Id);
            Assert.Equal(1, Anzahl("select count(*) from std.marktplaetze where " + Master));
            Assert.Equal(1, Anzahl("select count(*) from std.lager where " + Master));
            Assert.Equal(1, Anzahl("select count(*) from std.preislisten where " + Master));

            // After its warehouse is deleted, the next call keeps the marketplace, creates a new
            // warehouse and links it.
            Sql("delete from std.lager where id = @p0", mp.LagerId);
            var repariert = Tools.ShopConnectorMarktplatz();
            Assert.Equal(mp.Id, repariert.Id);
            Assert.NotEqual(mp.LagerId, repariert.LagerId);
            Assert.Equal(repariert.LagerId, Wert("select lager_id from std.marktplaetze where id = @p0", mp.Id));
            Assert.Equal(1, Anzahl("select count(*) from std.lager where id = @p0 and " + Master, repariert.LagerId));
        }

        [Fact]
        public void AlleDatenNeuUebertragenLeertCacheUndMarkiertArtikel()
        {
            var mp = Tools.ShopConnectorMarktplatz();
            string tabelle = "mpm.marktplaetze_matching_" + mp.Id.ToString("00000");
            Sql("delete from " + tabelle);
            // Two article rows and one row of type marke, each with a current stand and
            // zusatzinfo_1 'x'.
            Sql("insert into " + tabelle + @" (id_marktplatz, yanis42_typ, yanis42_id, yanis42_stand, marktplatz_id, zusatzinfo_1) values
                    (@p0, 'artikel', 1, y42.utc_now(), 'a1', 'x'), (@p0, 'artikel', 2, y42.utc_now(), 'a2', 'x'), (@p0, 'marke', 3, y42.utc_now(), 'm3', 'x')", mp.Id);
            Option.SchreibeOption("ShopifyConnector.Cache.MwStSatz.Stand", "2026-01-01");
            Option.SchreibeOption("ShopifyConnector.Cache.IdProductMediaFolder.Stand", "2026-01-01");

            Assert.True(Tools.AlleDatenNeuUebertragen());

            Assert.Equal("", Option.LeseOption("ShopifyConnector.Cache.MwStSatz.Stand"));
            Assert.Equal("", Option.LeseOption("ShopifyConnector.Cache.IdProductMediaFolder.Stand"));
            // Seven ShopifyConnector.Cache options end up with an empty value, including the two
            // set above.
            Assert.Equal(7, Anzahl("select count(*) from y42.optionen where schluessel like 'ShopifyConnector.Cache.%' and wert = ''"));
            // Article rows are reset to stand 1990-01-01, with every zusatzinfo set to '?'.
            Assert.Equal(2, Anzahl("select count(*) from " + tabelle + @" where yanis42_typ = 'artikel' and yanis42_stand = '1990-01-01'
                and zusatzinfo_1 = '?' and zusatzinfo_2 = '?' and zusatzinfo_3 = '?' and zusatzinfo_4 = '?' and zusatzinfo_5 = '?'"));
            // The marke row keeps its stand and its info.
            Assert.Equal(1, Anzahl("select count(*) from " + tabelle + " where yanis42_typ = 'marke' and yanis42_stand > '1990-01-01' and zusatzinfo_1 = 'x'"));
        }
    }
}
