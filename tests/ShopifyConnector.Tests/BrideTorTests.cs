/*
 * Tests brideTor's shared services against a live database: options, expiring temporary data, the
 * first user's setup, member and computed groups, module counting, the module ping, license
 * cleanup and image scaling. All tests join the Datenbank collection, whose fixture empties the
 * tables and signs in AktBenutzer once for the whole collection rather than before each test, so
 * rows written by one test remain visible to the others. Tests in the collection run one after
 * another, never in parallel.
 */
using System;
using System.Drawing;
using System.IO;
using brideTor;
using Xunit;
using static ShopifyConnector.Tests.Datenbank;

namespace ShopifyConnector.Tests
{
    [Collection("Datenbank")]
    public class BrideTorTests
    {
        [Fact]
        public void OptionSchreibenUeberschreibenLesenLoeschen()
        {
            Option.SchreibeOption("Test.Option", "eins");
            Option.SchreibeOption("Test.Option", "zwei");
            Assert.Equal("zwei", Option.LeseOption("Test.Option", "def"));
            // Writing the same key twice updates the one row instead of adding a second, so the
            // count stays at 1.
            Assert.Equal(1, Anzahl("select count(*) from y42.optionen where schluessel = 'Test.Option'"));

            Option.LoescheOption("Test.Option");
            // Once the option is deleted, reading it falls back to the given default.
            Assert.Equal("def", Option.LeseOption("Test.Option", "def"));

            // This call writes only when the key is absent, so the second call leaves "erster" in
            // place.
            Option.SchreibeOptionWennSieNichtExistiert("Test.Einmal", 0, 0, "", "erster");
            Option.SchreibeOptionWennSieNichtExistiert("Test.Einmal", 0, 0, "", "zweiter");
            Assert.Equal("erster", Option.LeseOption("Test.Einmal"));
        }

        [Fact]
        public void TempDatenGeltenBisSieAblaufen()
        {
            TempDaten.SchreibeDaten("Test.Gueltig", "wert", 5);
            // A negative lifetime gives an entry that is already expired, so reading it yields the
            // default even before any cleanup.
            TempDaten.SchreibeDaten("Test.Abgelaufen", "alt", -1);
            Assert.Equal("wert", TempDaten.LeseDaten("Test.Gueltig"));
            Assert.Equal("def", TempDaten.LeseDaten("Test.Abgelaufen", "def"));

            // Cleanup deletes only expired rows: the expired entry is gone and the valid one
            // stays.
            TempDaten.RaeumeAuf();
            Assert.Equal(0, Anzahl("select count(*) from y42.tempdaten where schluessel = 'Test.Abgelaufen'"));
            Assert.Equal(1, Anzahl("select count(*) from y42.tempdaten where schluessel = 'Test.Gueltig'"));
        }

        [Fact]
        public void ErsterBenutzerWirdAngelegtUndAdmin()
        {
            // Reading AktBenutzer in the fixture created this user, so as the first user it must
            // be admin and must have received both the welcome message and the admin message
            // exactly once.
            Assert.Equal(AktBenutzer.BenutzerName, Wert("select benutzername from y42.benutzer where id = @p0", AktBenutzer.Id));
            Assert.True(AktBenutzer.IstAdmin);
            Assert.Equal(1, Anzahl("select count(*) from y42.nachrichten where id_empfaenger = @p0 and betreff = 'Herzlich willkommen'", AktBenutzer.Id));
            Assert.Equal(1, Anzahl("select count(*) from y42.nachrichten where id_empfaenger = @p0 and betreff = 'Sie wurden zum Administrator ernannt'", AktBenutzer.Id));
        }

        [Fact]
        public void GruppenMitgliederUndBerechneteGruppen()
        {
            // Setup: two users, only the inactive one in group tg, and module rows whose ping is
            // current for one user and ten minutes old for the other.
            int aktiv = Convert.ToInt32(Wert("insert into y42.benutzer (benutzername) values ('TEST\\aktiv') returning id"));
            int inaktiv = Convert.ToInt32(Wert("insert into y42.benutzer (benutzername) values ('TEST\\inaktiv') returning id"));
            Sql("insert into y42.gruppen (name, sys_key) values ('Testgruppe', 'tg')");
            Sql("insert into y42.benutzer_gruppen_r (id_benutzer, id_gruppe) select @p0, id from y42.gruppen where sys_key = 'tg'", inaktiv);
            Sql("insert into y42.module (id_benutzer, id_computer, name_exe, ping) values (@p0, 0, 'Gruppentest.exe', y42.utc_now()), (@p1, 0, 'Gruppentest.exe', y42.utc_now() - interval '10 minutes')", aktiv, inaktiv);

            // Group tg lists exactly its members.
            Assert.Equal(new[] { inaktiv }, new Gruppe("tg").BenutzerIds);
            // Groups be, ba and bn come from the module pings rather than from membership: be
            // holds both users, ba only the one with the current ping and bn only the one whose
            // ping is ten minutes old.
            Assert.Contains(aktiv, new Gruppe("be").BenutzerIds);
            Assert.Contains(inaktiv, new Gruppe("be").BenutzerIds);
            Assert.Contains(aktiv, new Gruppe("ba").BenutzerIds);
            Assert.DoesNotContain(inaktiv, new Gruppe("ba").BenutzerIds);
            Assert.Contains(inaktiv, new Gruppe("bn").BenutzerIds);
            Assert.DoesNotContain(aktiv, new Gruppe("bn").BenutzerIds);
            // An unknown group key gives null, not an empty list.
            Assert.Null(new Gruppe("unbekannt").BenutzerIds);
        }

        [Fact]
        public void ModulZaehltAktiveUndInaktive()
        {
            // Two rows for the same exe: the older one, pinged ten minutes ago, counts as inactive
            // and the current one as active.
            Sql(@"insert into y42.module (id_benutzer, id_computer, name_exe, name_modul, ping, geaendert_am) values
                    (@p0, 0, 'Testmodul.exe', 'Alter Name', y42.utc_now() - interval '10 minutes', y42.utc_now() - interval '10 minutes'),
                    (@p0, 0, 'Testmodul.exe', 'Neuer Name', y42.utc_now(), y42.utc_now())", AktBenutzer.Id);

            // The lookup matches 'Testmodul.exe' from "testmodul", so it ignores case and the
            // extension.
            Assert.True(Modul.IstInstalliert("testmodul"));
            Assert.False(Modul.IstInstalliert("Fehlt"));
            Assert.Equal(1, Modul.AnzahlAktiv("Testmodul"));
            Assert.Equal(1, Modul.AnzahlInAktiv("Testmodul"));
            // The name is taken from the most recently changed row; for an unknown module the
            // given name comes back unchanged.
            Assert.Equal("Neuer Name", Modul.ModulName("Testmodul"));
            Assert.Equal("Fehlt", Modul.ModulName("Fehlt"));
        }

        [Fact]
        public void PingMeldetDasModulAn()
        {
            // Starting the ping registers the running module for the current user and computer and
            // sets AktModul.
            brideTor.Timer.Ping.Start("Pingtest");

            Assert.NotEqual(0, AktModul.Id);
            Assert.Equal(brideTor.Timer.Ping.DatensatzId, AktModul.Id);
            Assert.Equal(1, Anzahl("select count(*) from y42.module where id = @p0 and name_modul = 'Pingtest' and id_benutzer = @p1 and id_computer = @p2 and ping is not null",
                AktModul.Id, AktBenutzer.Id, AktComputer.Id));
            // The stored exe name, stripped of its extension, is the form that AnzahlAktiv
            // accepts.
            Assert.Equal(1, Modul.AnzahlAktiv(Path.GetFileNameWithoutExtension((string)Wert("select name_exe from y42.module where id = @p0", AktModul.Id))));
            Assert.Equal(AktModul.Id.ToString(), AktModul.Kennung);
        }

        [Fact]
        public void NichtBestaetigteLizenzWirdEntfernt()
        {
            // A license row whose lic value cannot be read as license data.
            Sql("insert into y42.lizenzen (programm, nummer, anz_benutzer, lic) values ('ShopifyConnector', 'TEST01S', 1, 'unlesbar')");

            // Updating from the server removes the unconfirmed license; a lookup of the same
            // number then reports ServerProblem.
            Lizenz.AktualisiereLizenzDatenVomServer("ShopifyConnector");

            Assert.Equal(0, Anzahl("select count(*) from y42.lizenzen where programm = 'ShopifyConnector'"));
            Assert.True(Lizenz.HoleLizenzDatenVomServer("TEST01S").ServerProblem);
        }

        [Fact]
        public void BildSkalierenUndSpeichern()
        {
            using (var bild = new Bitmap(400, 200))
            using (var klein = Bild.SkaliereBild(bild, 100, 100))
            {
                // Scaling keeps the aspect ratio: 400×200 fitted into 100×100 gives 100×50.
                Assert.Equal(new Size(100, 50), klein.Size);

                string datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
                // Saving to a .jpg file with quality 90 succeeds and writes a non-empty file.
                Assert.True(Bild.SpeichereBild(klein, datei, 90L));
                Assert.True(new FileInfo(datei).Length > 0);
                File.Delete(datei);
                // An unknown extension makes saving return false instead of throwing.
                Assert.False(Bild.SpeichereBild(klein, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xyz")));
            }
        }
    }
}
