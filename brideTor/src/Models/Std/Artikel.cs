/*
 * Maps one row of std.artikel and adds two derived values that go to the database when they are
 * read. Steuersatz looks up the current tax rate for SteuersatzKennung through HoleSteuersatz,
 * which opens this object's own lazily created NpgsqlConnection, queries and closes it again.
 * CheckDaten, marked IgnoreSelect, builds an MD5 checksum over the content fields through
 * MD5Daten. That field list includes Steuersatz, so every read of CheckDaten also runs the tax
 * query. String properties keep the value StringExtensions.MaxStr returns for their own limit.
 */
using Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using brideTor;

namespace brideTor.Models.Std
{
    [Table("artikel", Schema = "std")]
    public class Artikel
    {

        [Column("id")]
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// ErstelltAm, GeaendertAm and StandDaten are ReadOnly(true), so they are left out of
        /// inserts and updates.
        /// </summary>
        [Column("erstellt_am"), ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }

        [Column("geaendert_am"), ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }

        [Column("stand_daten"), ReadOnly(true)]
        public DateTime StandDaten { get; set; }

        /// <summary>
        /// ImportKennung, ImportId and ImportStand count as metadata and are not part of the
        /// checksum.
        /// </summary>
        [Column("import_kennung")]
        public string ImportKennung { get => importKennung; set => importKennung = StringExtensions.MaxStr(value, 50); }
        private string importKennung;

        [Column("import_id")]
        public string ImportId { get => importId; set => importId = StringExtensions.MaxStr(value, 50); }
        private string importId;

        [Column("import_stand")]
        public DateTime? ImportStand { get; set; }

        // MD5-Prüfsumme aller Paramter ohne die Metadaten
        [Column("check_daten"), IgnoreSelect]
        public string CheckDaten { get => MD5Daten(); }

        /// <summary>
        /// CheckSystemdienst has a limit of 32. Nothing in this class writes it or compares it with
        /// CheckDaten.
        /// </summary>
        [Column("check_systemdienst")]
        public string CheckSystemdienst { get => checkSystemdienst; set => checkSystemdienst = StringExtensions.MaxStr(value, 32); }
        private string checkSystemdienst;

        /// <summary>
        /// HauptlieferantId and MarkeId are nullable. A null id enters the checksum as empty text
        /// between two separators.
        /// </summary>
        [Column("hauptlieferant_id")]
        public long? HauptlieferantId { get; set; }

        [Column("marke_id")]
        public long? MarkeId { get; set; }

        [Column("artikelnummer")]
        public string Artikelnummer { get => artikelnummer; set => artikelnummer = StringExtensions.MaxStr(value, 40); }
        private string artikelnummer;

        [Column("artikelnummer_hersteller")]
        public string ArtikelnummerHersteller { get  => artikelnummerHersteller  ; set => artikelnummerHersteller = StringExtensions.MaxStr(value, 40); }
        private string  artikelnummerHersteller ;

        /// <summary>
        /// Warnhinweis and Langtext have no MaxStr limit, unlike the other text fields.
        /// </summary>
        [Column("warnhinweis")]
        public string Warnhinweis { get; set; }

        [Column("gtin")]
        public string Gtin { get => gtin  ; set => gtin = StringExtensions.MaxStr(value, 14); }
        private string gtin ;

        [Column("bezeichnung")]
        public string Bezeichnung { get => bezeichnung ; set => bezeichnung = StringExtensions.MaxStr(value, 100); }
        private string bezeichnung ;

        [Column("zusatz")]
        public string Zusatz  { get => zusatz ; set => zusatz = StringExtensions.MaxStr(value, 1000); }
        private string zusatz ;

        [Column("langtext")]
        public string Langtext { get; set; }

        /// <summary>
        /// The four quantity fields are non-nullable decimals and default to 0. Their ToString
        /// keeps the scale, so 1.0 and 1.00 give different checksums.
        /// </summary>
        [Column("mindestbestand")]
        public decimal Mindestbestand { get; set; }

        [Column("verkaufseinheit")]
        public decimal Verkaufseinheit { get; set; }

        [Column("verpackungseinheit")]
        public decimal Verpackungseinheit { get; set; }

        [Column("preiseinheit")]
        public decimal Preiseinheit { get; set; }

        [Column("gewicht")]
        public decimal? Gewicht { get; set; }

        [Column("uvp")]
        public decimal? Uvp { get; set; }

        /// <summary>
        /// SteuersatzKennung is the key HoleSteuersatz searches for, and both it and the rate it
        /// resolves enter the checksum.
        /// </summary>
        [Column("steuersatz_kennung")]
        public int SteuersatzKennung { get; set; }

        [Column("grundpreis_menge")]
        public decimal? GrundpreisMenge { get; set; }

        [Column("grundpreis_bezug_menge")]
        public int? GrundpreisBezugMenge { get; set; }

        [Column("grundpreis_bezug_einheit")]
        public string GrundpreisBezugEinheit { get => grundpreisBezugEinheit; set => grundpreisBezugEinheit = StringExtensions.MaxStr(value, 10); }
        private string grundpreisBezugEinheit;

        [Column("artikelgruppe_kennung")]
        public string ArtikelgruppeKennung { get => artikelgruppeKennung ; set => artikelgruppeKennung = StringExtensions.MaxStr(value, 50); }
        private string artikelgruppeKennung  ;

        /// <summary>
        /// Rabattfaehig and Bonusfaehig are int columns, so any integer, not only 0 or 1, reaches
        /// the checksum as its digits.
        /// </summary>
        [Column("rabattfaehig")]
        public int Rabattfaehig { get; set; }

        [Column("bonusfaehig")]
        public int Bonusfaehig { get; set; }

        /// <summary>
        /// VarianteVonId and Varianten are not part of MD5Daten, so changing only them leaves
        /// CheckDaten the same.
        /// </summary>
        [Column("variante_von_id")]
        public long? VarianteVonId { get; set; }

        [Column("varianten")]
        public string Varianten  { get => varianten ; set => varianten = StringExtensions.MaxStr(value, 300); }
        private string varianten ;

        [Column("erste_lagerbuchung")]
        public DateTime? ErsteLagerbuchung { get; set; }

        /// <summary>
        /// Info_1 to Info_20 each pass through MaxStr with a limit of 300, and all of them enter
        /// the checksum in numeric order.
        /// </summary>
        [Column("info_1")]
        public string Info_1 { get => info_1 ; set => info_1 = StringExtensions.MaxStr(value, 300); }
        private string info_1 ;

        [Column("info_2")]
        public string Info_2 { get => info_2 ; set => info_2 = StringExtensions.MaxStr(value, 300); }
        private string info_2;

        [Column("info_3")]
        public string Info_3 { get => info_3  ; set => info_3 = StringExtensions.MaxStr(value, 300); }
        private string info_3 ;

        [Column("info_4")]
        public string Info_4 { get => info_4 ; set => info_4 = StringExtensions.MaxStr(value, 300); }
        private string info_4 ;

        [Column("info_5")]
        public string Info_5 { get => info_5 ; set => info_5 = StringExtensions.MaxStr(value, 300); }
        private string info_5 ;

        [Column("info_6")]
        public string Info_6 { get => info_6  ; set => info_6 = StringExtensions.MaxStr(value, 300); }
        private string info_6 ;

        [Column("info_7")]
        public string Info_7 { get => info_7 ; set => info_7 = StringExtensions.MaxStr(value, 300); }
        private string info_7 ;
        [Column("info_8")]
        public string Info_8 { get => info_8 ; set => info_8 = StringExtensions.MaxStr(value, 300); }
         private string info_8 ;

        [Column("info_9")]
        public string Info_9 { get => info_9 ; set => info_9 = StringExtensions.MaxStr(value, 300); }
        private string info_9 ;
        [Column("info_10")]
        public string Info_10 { get => info_10 ; set => info_10 = StringExtensions.MaxStr(value, 300); }
        private string info_10 ;

        [Column("info_11")]
        public string Info_11 { get => info_11 ; set => info_11 = StringExtensions.MaxStr(value, 300); }
        private string info_11 ;

        [Column("info_12")]
        public string Info_12 { get => info_12 ; set => info_12 = StringExtensions.MaxStr(value, 300); }
        private string info_12 ;
        [Column("info_13")]
        public string Info_13 { get => info_13 ; set => info_13 = StringExtensions.MaxStr(value, 300); }
        private string info_13 ;

        [Column("info_14")]
        public string Info_14 { get => info_14 ; set => info_14 = StringExtensions.MaxStr(value, 300); }
        private string info_14 ;

        [Column("info_15")]
        public string Info_15 { get => info_15 ; set => info_15 = StringExtensions.MaxStr(value, 300); }
        private string info_15 ;
        [Column("info_16")]
        public string Info_16 { get => info_16 ; set => info_16 = StringExtensions.MaxStr(value, 300); }
        private string info_16 ;

        [Column("info_17")]
        public string Info_17 { get => info_17 ; set => info_17 = StringExtensions.MaxStr(value, 300); }
        private string info_17 ;

        [Column("info_18")]
        public string Info_18 { get => info_18 ; set => info_18 = StringExtensions.MaxStr(value, 300); }
        private string info_18 ;
        [Column("info_19")]
        public string Info_19 { get => info_19 ; set => info_19 = StringExtensions.MaxStr(value, 300); }
        private string info_19 ;
        [Column("info_20")]
        public string Info_20 { get => info_20 ; set => info_20 = StringExtensions.MaxStr(value, 300); } 
        private string info_20 ;


        /// <summary>
        /// gets or sets the DbConnection
        /// </summary>
        /// <value>
        /// The DbConnection.
        /// </value>
        private NpgsqlConnection DBConnection
        {
            // The connection is created on first use from DB.ConnectionString and then reused for
            // the life of this Artikel. Each instance gets its own connection, and the getter does
            // no locking.
            get
            {
                if (__dbConnection == null) { __dbConnection = new NpgsqlConnection(DB.ConnectionString);  }
                return __dbConnection;
            }
             
        }
        /// <summary>
        /// Backing field for DBConnection; it stays null until the first tax lookup.
        /// </summary>
        private NpgsqlConnection __dbConnection = null;


        /// <summary>
        /// gets the Steuersatz
        /// </summary>
        /// <value>
        /// The Steuersatz.
        /// </value>
        [NotMapped]
        public decimal Steuersatz
        {
            get
            {
                // Each read runs HoleSteuersatz, so reading Steuersatz or CheckDaten on n articles
                // performs n queries, each with its own open and close.
                return HoleSteuersatz(this.SteuersatzKennung);
            }
        }

        

        /// <summary>
        /// Returns the MD5 Hash of Artikel-Data
        /// </summary>
        /// <returns></returns>
        private string MD5Daten()
        {
            // Joins the content fields in a fixed order, each followed by "|", and hashes the
            // result with Tools.CreateMD5, so reordering or adding a field changes every hash.
            // Null strings and null nullable values both become empty text, so null and "" give
            // the same hash. Example: HauptlieferantId null, MarkeId 7 and Artikelnummer "A1"
            // start the input as "|7|A1|". Decimals and ErsteLagerbuchung are formatted with the
            // current culture.
            return brideTor.Tools.CreateMD5(
                this.HauptlieferantId.ToString() + "|" +
                this.MarkeId.ToString() + "|" +
                this.Artikelnummer + "|" +
                this.ArtikelnummerHersteller + "|" +
                this.Warnhinweis + "|" +
                this.Gtin + "|" +
                this.Bezeichnung + "|" +
                this.Zusatz + "|" +
                this.Langtext + "|" +
                this.Mindestbestand.ToString() + "|" +
                this.Verkaufseinheit.ToString() + "|" +
                this.Verpackungseinheit.ToString() + "|" +
                this.Preiseinheit.ToString() + "|" +
                this.Gewicht.ToString() + "|" +
                this.Uvp.ToString() + "|" +
                this.SteuersatzKennung.ToString() + "|" +
                this.Steuersatz.ToString() + "|" +
                this.GrundpreisMenge.ToString() + "|" +
                this.GrundpreisBezugMenge.ToString() + "|" +
                this.GrundpreisBezugEinheit + "|" +
                this.ArtikelgruppeKennung + "|" +
                this.Rabattfaehig.ToString() + "|" +
                this.Bonusfaehig.ToString() + "|" +
                this.ErsteLagerbuchung.ToString() + "|" +
                this.Info_1 + "|" +
                this.Info_2 + "|" +
                this.Info_3 + "|" +
                this.Info_4 + "|" +
                this.Info_5 + "|" +
                this.Info_6 + "|" +
                this.Info_7 + "|" +
                this.Info_8 + "|" +
                this.Info_9 + "|" +
                this.Info_10 + "|" +
                this.Info_11 + "|" +
                this.Info_12 + "|" +
                this.Info_13 + "|" +
                this.Info_14 + "|" +
                this.Info_15 + "|" +
                this.Info_16 + "|" +
                this.Info_17 + "|" +
                this.Info_18 + "|" +
                this.Info_19 + "|" +
                this.Info_20 + "|"
            );
        }


        /// <summary>
        /// Holt den Steuersatz eines Artikels
        /// </summary>
        /// <param name="steuersatzKennung"></param>
        /// <returns></returns>
        private decimal HoleSteuersatz(int steuersatzKennung)
        {

            // The try/finally closes the connection after either return and after a failed query.
            // Close also runs when Open itself throws.
            try
            {

                this.DBConnection.Open();

                // Selects the rates for this key that are already in effect by the database clock
                // y42.utc_now() and sorts them newest first, so the first row is the latest valid
                // one. Example: rows with Satz 5 from an earlier past date and 7 from a later past
                // date return 7. A row dated in the future is skipped.
                IEnumerable<Steuersatz> liste = this.DBConnection.GetList<Steuersatz>("where kennung = @kennung AND gueltig_ab <= y42.utc_now() ORDER BY gueltig_ab DESC", new { kennung = steuersatzKennung});

                Steuersatz steuersatz = liste.FirstOrDefault();

                if (steuersatz == null)
                {
                    // wenn kein Steuersatz gefunden, dann ist der Steuersatz 100 %
                    return 100;
                }
                else
                {
                    // Satz is returned as stored in the Steuersatz row; no rounding or scaling
                    // happens here.
                    return steuersatz.Satz;
                }

            }
            finally
            {
                this.DBConnection.Close();
            }
        }



    }
}
