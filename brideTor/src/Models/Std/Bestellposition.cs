/*
 * Maps one row of std.bestellpositionen, which refers to an order through IdBestellung and to an
 * article through IdArtikel. It also keeps the article's import keys, brand, number and name as
 * text of its own. Shipping date, carrier text, tracking and payment date each appear twice, once
 * with the suffix WWS and once with MP. Each of these has its own nullable geaendert-am column,
 * and text fields pass through StringExtensions.MaxStr with limits of 50, 100 or 255.
 */
using Dapper;
using System;

namespace brideTor.Models.Std
{
    [Table("bestellpositionen", Schema = "std")]
    public class Bestellposition
    {

        [Column("id")]
        [Key]
        public long Id { get; set; }

        [Column("erstellt_am"), ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }

        [Column("geaendert_am"), ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }

        /// <summary>
        /// IdBestellung and IdArtikel are non-nullable, so they hold 0 unless they are set.
        /// </summary>
        [Column("id_bestellung")]
        public long IdBestellung { get; set; }

        [Column("id_artikel")]
        public long IdArtikel { get; set; }

        [Column("artikel_import_kennung")]
        public string ArtikelImportKennung { get => artikelImportKennung; set => artikelImportKennung = StringExtensions.MaxStr(value, 50); }
        private string artikelImportKennung;

        [Column("artikel_import_id")]
        public string ArtikelImportId { get => artikelImportId ; set => artikelImportId = StringExtensions.MaxStr(value, 50); }
        private string artikelImportId;

        /// <summary>
        /// ArtikelMarke, ArtikelNummer and ArtikelBezeichnung are stored here as text with a limit
        /// of 100. They are not read from the article row.
        /// </summary>
        [Column("artikel_marke")]
        public string ArtikelMarke { get => artikelMarke  ; set => artikelMarke = StringExtensions.MaxStr(value, 100); }
        private string artikelMarke;

        [Column("artikel_nummer")]
        public string ArtikelNummer { get => artikelNummer; set => artikelNummer = StringExtensions.MaxStr(value, 100); }
        private string artikelNummer;

        [Column("artikel_bezeichnung")]
        public string ArtikelBezeichnung { get => artikelBezeichnung; set => artikelBezeichnung = StringExtensions.MaxStr(value, 100); }
        private string artikelBezeichnung;

        [Column("anzahl")]
        public decimal Anzahl { get; set; }

        [Column("preis")]
        public decimal Preis { get; set; }

        /// <summary>
        /// MwStId and MwSatz hold the tax id and rate as plain values, and nothing here looks them
        /// up, unlike Artikel.Steuersatz.
        /// </summary>
        [Column("mwst_id")]
        public long MwStId { get; set; }

        [Column("mwst_satz")]
        public decimal MwSatz { get; set; }

        /// <summary>
        /// InWWSExportiertAm stays null until it is set, and InWWsVerarbeitet is an int that
        /// defaults to 0.
        /// </summary>
        [Column("in_wws_exportiert_am")]
        public DateTime? InWWSExportiertAm { get; set; }

        [Column("in_wws_verarbeitet")]
        public int InWWsVerarbeitet { get; set; }

        /// <summary>
        /// Each geaendert-am field is independent of the value beside it, and setting one does not
        /// touch the other.
        /// </summary>
        [Column("versendet_am_wws")]
        public DateTime? VersendetAm_WWS { get; set; }

        [Column("versendet_am_wws_geaendert_am")]
        public DateTime? VersendetAm_WWS_geaendertAm { get; set; }

        [Column("versendet_am_mp")]
        public DateTime? VersendetAm_MP { get; set; }

        [Column("versendet_am_mp_geaendert_am")]
        public DateTime? VersendetAm_MP_geaendertAm { get; set; }

        /// <summary>
        /// The carrier and tracking texts allow 255, more than the article text fields above.
        /// </summary>
        [Column("versendet_mit_wws")]
        public string VersendetMit_WWS { get => versendetMit_WWS; set => versendetMit_WWS = StringExtensions.MaxStr(value, 255); }
        private string versendetMit_WWS;

        [Column("versendet_mit_wws_geaendert_am")]
        public DateTime? VersendetMit_WWS_geaendertAm { get; set; }

        [Column("versendet_mit_mp")]
        public string VersendetMit_MP { get => versendetMit_MP; set => versendetMit_MP = StringExtensions.MaxStr(value, 255); }
        private string versendetMit_MP;

        [Column("versendet_mit_mp_geaendert_am")]
        public DateTime? VersendetMit_MP_geaendert_am { get; set; }

        [Column("tracking_wws")]
        public string Tracking_WWS { get => tracking_WWS; set => tracking_WWS = StringExtensions.MaxStr(value, 255); }
        private string tracking_WWS;

        [Column("tracking_wws_geaendert_am")]
        public DateTime? Tracking_WWS_geaendertAm { get; set; }

        [Column("tracking_mp")]
        public string Tracking_MP { get => tracking_MP; set => tracking_MP = StringExtensions.MaxStr(value, 255); }
        private string tracking_MP;

        [Column("tracking_mp_geaendert_am")]
        public DateTime? Tracking_MP_geaendertAm { get; set; }

        [Column("bezahlt_am_wws")]
        public DateTime? BezahltAm_WWS { get; set; }

        /// <summary>
        /// This column name has a double underscore before am, and the mapping sends exactly that
        /// name to the database.
        /// </summary>
        [Column("bezahlt_am_wws_geaendert__am")]
        public DateTime? BezahltAm_WWS_geaendertAm { get; set; }

        [Column("bezahlt_am_mp")]
        public DateTime? BezahltAm_MP { get; set; }

        [Column("bezahlt_am_mp_geaendert_am")]
        public DateTime? BezahltAm_MP_geaendertAm { get; set; }

    }

}
