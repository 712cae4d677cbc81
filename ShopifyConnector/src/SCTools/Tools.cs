/*
 * Database helpers for the Shopify connector, built on Npgsql and Dapper-style extension calls.
 * ShopConnectorMarktplatz finds the marketplace tagged with the module key and ImportId "master",
 * creating it if it is absent. It then makes sure the marketplace points at an existing warehouse
 * and price list, reusing tagged ones or creating new ones, and writes the marketplace only if
 * something changed. CacheLoeschen empties the option values that serve as the cache.
 * AlleDatenNeuUebertragen clears that cache and marks every article row in the marketplace's
 * matching table as outdated, so the next sync sends everything again.
 */
using System.Linq;
using brideTor;
using Npgsql;
using Dapper;
using brideTor.Models.Std;

namespace ShopifyConnector.SCTools
{
    internal static class Tools
    {
        /// <summary>
        /// Gibt den Shop-Marktplatz zurück. Wenn er noch nicht existiert, wird er (inklusive Lager und Preisliste) angelegt.
        /// </summary>
        /// <returns></returns>
        public static Marktplatz ShopConnectorMarktplatz()
        {
            using (var connection = new NpgsqlConnection(DB.ConnectionString))
            {
                var marktplatzModified = false;

                // If several records carry the same tag, the first one returned is used.
                var mp = connection.GetList<Marktplatz>(new
                {
                    ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                    ImportId = "master"
                }).FirstOrDefault();

                if (mp == null)
                {
                    marktplatzModified = true;
                    // The new record is not stored yet; it gets its Id at the final insert, after
                    // the warehouse and price list ids are known.
                    mp = new Marktplatz()
                    {
                        ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                        ImportId = "master",
                        Name = "Shopify - Shop (" + SCSettings.Settings.ShopURL + ")",
                        Bemerkung = "Dieser Marktplatz wurde vom Connector für Shopify angelegt. " +
                    "Die Artikel dieses Marktplatzes werden mit Ihrem Online-Shop synchronisiert. " +
                    "Sie dürfen diesen Marktplatz frei bearbeiten (umbenennen, diese Bemerkung + Preisliste + Lager ändern). " +
                    "Sollten Sie ihn löschen, wird er automatisch wieder neu angelegt."
                    };
                }

                // Prüfen, ob Preisliste + Lager existieren
                if (string.IsNullOrWhiteSpace(mp.PreislisteBezeichnung))
                {
                    // Both labels are set together, but only the price list label is tested for
                    // being blank.
                    marktplatzModified = true;
                    mp.PreislisteBezeichnung = "Preisliste";
                    mp.LagerBezeichnung = "Lager";
                }

                // A LagerId that no longer resolves, for example after the warehouse was deleted,
                // is replaced by a tagged "master" warehouse, or by a new one when none exists.
                if (connection.Get<Lager>(mp.LagerId) == null)
                {
                    var lager = connection.GetList<Lager>(new
                    {
                        ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                        ImportId = "master"
                    }).FirstOrDefault();

                    if (lager == null)
                    {
                        lager = new Lager()
                        {
                            ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                            ImportId = "master",
                            HatAutomatik = 1,
                            Script = "",
                            Name = "Lager für Shopify - Shop (" + SCSettings.Settings.ShopURL + ")",
                            Bemerkung = "Dieses Lager wurde vom Connector für Shopify angelegt. " +
                    "Sie dürfen dieses Lager frei bearbeiten. " +
                    "Sie dürfen ebenfalls den dazugehörigen Marktplatz frei bearbeiten und ihm ein anderes Lager zuordnen."
                        };
                        // Insert returns the generated key as a nullable value. The warehouse is
                        // stored before the marketplace so that its id can be referenced.
                        mp.LagerId = connection.Insert(lager).Value;
                        marktplatzModified = true;
                    }
                    else
                    {
                        mp.LagerId = lager.Id;
                        marktplatzModified = true;
                    }
                }

                // This applies the same repair as for the warehouse, this time to the price list.
                if (connection.Get<Preisliste>(mp.PreislisteId) == null)
                {
                    var preisliste = connection.GetList<Preisliste>(new
                    {
                        ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                        ImportId = "master"
                    }).FirstOrDefault();

                    if (preisliste == null)
                    {
                        // A new price list gets HatAutomatik = 1 and a script that assigns null to
                        // preis and referenzPreis.
                        preisliste = new Preisliste()
                        {
                            ImportKennung = SCSettings.Settings.ModulKennungOptionen,
                            ImportId = "master",
                            HatAutomatik = 1,
                            Script = "preis = null;\nreferenzPreis = null;",
                            Name = "Preisliste für Shopify - Shop (" + SCSettings.Settings.ShopURL + ")",
                            Bemerkung = "Diese Preisliste wurde vom Connector für Shopify angelegt. " +
                    "Sie dürfen diese Preisliste frei bearbeiten. " +
                    "Sie dürfen ebenfalls den dazugehörigen Marktplatz frei bearbeiten und ihm eine andere Preisliste zuordnen."
                        };
                        mp.PreislisteId = connection.Insert(preisliste).Value;
                        marktplatzModified = true;
                    }
                    else
                    {
                        mp.PreislisteId = preisliste.Id;
                        marktplatzModified = true;
                    }
                }

                if (marktplatzModified)
                {
                    // An Id of 0 marks a record created above and not yet stored; an existing
                    // record is updated instead.
                    if (mp.Id == 0)
                        mp.Id = connection.Insert(mp).Value;
                    else
                        connection.Update(mp);
                }

                return mp;
            }
        }

        /// <summary>
        /// Löscht alles, was wir an Datensätzen im Cache haben
        /// </summary>
        public static void CacheLoeschen()
        {
            // Folgende Settings sind De-Facto der Cache!
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.Einheiten.Stand", "");
            // Each key is the module key plus ".Cache.<name>.Stand". Every entry is overwritten
            // with an empty value rather than removed.
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.HerstellerId.Stand", "");
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.IdEuro.Stand", "");
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.KategorieKennung.Stand", "");
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.MwStSatz.Stand", "");
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.SalesChannel.Stand", "");
            brideTor.Option.SchreibeOption(SCSettings.Settings.ModulKennungOptionen + ".Cache.IdProductMediaFolder.Stand", "");
        }

        public static bool AlleDatenNeuUebertragen()
        {
            CacheLoeschen();

            using (var connection = new NpgsqlConnection(DB.ConnectionString))
            {
                connection.Open();

                // This uses its own connection and may create the marketplace, warehouse and price
                // list as a side effect.
                var mp = SCTools.Tools.ShopConnectorMarktplatz();

                if (mp != null)
                {
                    // The table name is built from the marketplace Id padded to five digits, so Id
                    // 42 gives marktplaetze_matching_00042 in schema mpm. Only the Id is passed as
                    // a parameter.
                    var tableName = "marktplaetze_matching_" + mp.Id.ToString("00000");

                    // Only this marketplace's rows with yanis42_typ 'artikel' are touched. Their
                    // yanis42_stand is set to a fixed old timestamp, and zusatzinfo_1 to
                    // zusatzinfo_5 are set to '?'.
                    using (NpgsqlCommand cmd = new NpgsqlCommand(
                        "update mpm." + tableName + @" set yanis42_stand = '1990-01-01', zusatzinfo_1 = '?', zusatzinfo_2 = '?', zusatzinfo_3 = '?', zusatzinfo_4 = '?', zusatzinfo_5 = '?' where id_marktplatz = @idm and yanis42_typ = 'artikel'",
                        connection))
                    {
                        cmd.Parameters.AddWithValue("@idm", mp.Id);
                        cmd.ExecuteNonQuery();
                    }

                    // True means the reset ran for the marketplace. The number of updated rows is
                    // not checked, so zero rows still returns true.
                    return true;

                }

                return false;
            }
        }
    }
}
