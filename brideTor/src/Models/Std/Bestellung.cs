/*
 * Maps one row of std.bestellungen, the order header whose id Bestellposition holds in
 * IdBestellung. It carries import metadata, the marketplace's customer and order keys, nullable
 * ids for billing and delivery addresses, payment details, postage and two status values. As in
 * Bestellposition, postage payment and status are kept once with suffix WWS and once with MP, each
 * with its own change timestamp. Text fields pass through StringExtensions.MaxStr where a limit
 * applies.
 */
using Dapper;
using System;

namespace brideTor.Models.Std
{
    [Table("bestellungen", Schema = "std")]
    public class Bestellung
    {

        [Column("id")]
        [Key]
        public long Id { get; set; }

        [Column("erstellt_am"), ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }

        [Column("geaendert_am"), ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }

        [Column("import_kennung")]
        public string ImportKennung { get => importKennung; set => importKennung = StringExtensions.MaxStr(value, 50); }
        private string importKennung;

        [Column("import_id")]
        public string ImportId { get => importId; set => importId = StringExtensions.MaxStr(value, 50); }
        private string importId;

        [Column("import_stand")]
        public DateTime? ImportStand { get; set; }

        /// <summary>
        /// IdMarktplatz is nullable, while MarktplatzBestelltAm is a plain DateTime and reads as
        /// DateTime.MinValue when it is unset.
        /// </summary>
        [Column("id_marktplatz")]
        public long? IdMarktplatz { get; set; }

        [Column("marktplatz_id_kunde")]
        public string MarktplatzIdKunde { get => marktplatzIdKunde; set => marktplatzIdKunde = StringExtensions.MaxStr(value, 50); }
        private string marktplatzIdKunde;

        [Column("marktplatz_kundennummer")]
        public string MarktplatzKundennummer { get => marktplatzKundennummer; set => marktplatzKundennummer = StringExtensions.MaxStr(value, 50); }
        private string marktplatzKundennummer;

        [Column("marktplatz_bestellt_am")]
        public DateTime MarktplatzBestelltAm { get; set; }

        [Column("marktplatz_bestellnummer")]
        public string MarktplatzBestellnummer { get => marktplatzBestellnummer; set => marktplatzBestellnummer = StringExtensions.MaxStr(value, 100); }
        private string marktplatzBestellnummer;

        /// <summary>
        /// The Yanis42 order number is stored beside the marketplace one, and both have a limit of
        /// 100.
        /// </summary>
        [Column("yanis42_bestellnummer")]
        public string Yanis42Bestellnummer { get => yanis42Bestellnummer ; set => yanis42Bestellnummer = StringExtensions.MaxStr(value, 100); }
        private string yanis42Bestellnummer ;

        /// <summary>
        /// Both address ids are nullable, so an order can be stored without either address.
        /// </summary>
        [Column("id_rechnungsadresse")]
        public long? IdRechnungsadresse { get; set; }

        [Column("id_lieferadresse")]
        public long? IdLieferadresse { get; set; }

        /// <summary>
        /// Waehrung has a limit of 3, and ZahlungKennung has a limit of 50.
        /// </summary>
        [Column("waehrung")]
        public string Waehrung { get => waehrung; set => waehrung = StringExtensions.MaxStr(value, 3); }
        private string waehrung;

        [Column("zahlung_kennung")]
        public string ZahlungKennung { get => zahlungKennung; set => zahlungKennung = StringExtensions.MaxStr(value, 50); }
        private string zahlungKennung;

        /// <summary>
        /// ZahlungText, ZahlungZusatz and Kommentar have no MaxStr limit.
        /// </summary>
        [Column("zahlung_text")]
        public string ZahlungText { get; set; }

        [Column("zahlung_zusatz")]
        public string ZahlungZusatz { get; set; }

        [Column("zahlung_transaktionskennung")]
        public string ZahlungTransaktionskennung { get => zahlungTransaktionskennung; set => zahlungTransaktionskennung = StringExtensions.MaxStr(value, 100); }
        private string zahlungTransaktionskennung;

        [Column("kommentar")]
        public string Kommentar { get; set; }

        /// <summary>
        /// Portokosten is non-nullable and defaults to 0, while its two paid-on dates stay null
        /// until set.
        /// </summary>
        [Column("portokosten")]
        public decimal Portokosten { get; set; }

        [Column("porto_bezahlt_am_wws")]
        public DateTime? PortoBezahltAm_WWS { get; set; }

        [Column("porto_bezahlt_am_wws_geaendert_am")]
        public DateTime? PortoBezahltAm_WWS_geaendertAm { get; set; }

        [Column("porto_bezahlt_am_mp")]
        public DateTime? PortoBezahltAm_Mp { get; set; }

        [Column("porto_bezahlt_am_mp_geaendert_am")]
        public DateTime? PortoBezahltAm_Mp_geaendertAm { get; set; }

        /// <summary>
        /// Versandart is also stored without a length limit.
        /// </summary>
        [Column("versandart")]
        public string Versandart { get; set; }

        /// <summary>
        /// Status_WWS and Status_MP are nullable ints, so null stays distinct from status 0.
        /// Nothing in this class interprets the numbers.
        /// </summary>
        [Column("status_wws")]
        public int? Status_WWS { get; set; }

        [Column("status_wws_geaendert_am")]
        public DateTime? Status_WWS_geaendertAm { get; set; }

        [Column("status_mp")]
        public int? Status_MP { get; set; }

        [Column("status_mp_geaendert_am")]
        public DateTime? Status_MP_geaendertAm { get; set; }

    }
}
