/*
 * Checks two model rules: the tax rate is the newest one already valid, and CheckDaten changes
 * only when a checked field changes.
 */
using System;
using brideTor.Models.Std;
using Xunit;
using static ShopifyConnector.Tests.Datenbank;

namespace ShopifyConnector.Tests
{
    [Collection("Datenbank")]
    public class ModelleTests
    {
        [Fact]
        public void SteuersatzIstDerNeuesteSchonGueltige()
        {
            // Rates for key 7: two years ago 16, one year ago 19, next month 21; the newest
            // already valid is 19. Key 8 has no rate and gives 100.
            Sql(@"insert into std.steuersaetze (kennung, gueltig_ab, steuersatz) values
                    (7, y42.utc_now() - interval '2 years', 16), (7, y42.utc_now() - interval '1 year', 19), (7, y42.utc_now() + interval '1 month', 21)");

            Assert.Equal(19m, new Artikel { SteuersatzKennung = 7 }.Steuersatz);
            Assert.Equal(100m, new Artikel { SteuersatzKennung = 8 }.Steuersatz);
        }

        [Fact]
        public void CheckDatenAendertSichNurMitGeprueftenFeldern()
        {
            Pruefe(new Artikel { Bezeichnung = "Tasse" }, a => a.CheckDaten, a => a.Bezeichnung = "Teller", a => a.CheckSystemdienst = "x");
            Pruefe(new Marktplatz { Name = "Shop" }, m => m.CheckDaten, m => m.LagerId = 3, m => m.LagerBezeichnung = "Lager");
            Pruefe(new Lager { Name = "Lager" }, l => l.CheckDaten, l => l.Script = "x", l => l.ImportId = "master");
            Pruefe(new Preisliste { Name = "Preise" }, p => p.CheckDaten, p => p.IstBrutto = 0, p => p.CheckSystemdienst = "x");
        }

        /// <summary>
        /// The unchecked change runs first, so the value captured before it is the one compared
        /// after the checked change.
        /// </summary>
        private static void Pruefe<T>(T modell, Func<T, string> check, Action<T> geprueft, Action<T> ungeprueft)
        {
            string vorher = check(modell);
            ungeprueft(modell);
            Assert.Equal(vorher, check(modell));
            geprueft(modell);
            Assert.NotEqual(vorher, check(modell));
        }
    }
}
