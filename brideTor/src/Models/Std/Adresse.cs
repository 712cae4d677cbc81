/*
 * Maps one row of std.adressen to a plain object for the Dapper table mapping, with one property
 * per column. Every string property stores the value StringExtensions.MaxStr returns for the
 * incoming value and a per-column limit. Because the limit sits in the setter, object initialisers
 * and the mapper both pass through it. The class has no behaviour beyond that, and reads and
 * writes happen wherever the mapping is used.
 */
using System;
using Dapper;

namespace brideTor.Models.Std
{
    /// <summary>
    /// Adressen
    /// </summary>
    [Table("adressen", Schema = "std")]
    public class Adresse
    {
        /// <summary>
        /// Key marks this as the primary key column that the mapper uses to find the row for
        /// updates and deletes.
        /// </summary>
        [Column("id")]
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// ErstelltAm and GeaendertAm carry ReadOnly(true), which keeps them out of insert and
        /// update statements, so setting them in code does not reach the table.
        /// </summary>
        [Column("erstellt_am"), ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }

        [Column("geaendert_am"), ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }

        /// <summary>
        /// Titel through Kontakt, and also Strasse, Stadt and Land, use a limit of 100. The setter
        /// is the only way into each backing field, so no value bypasses MaxStr.
        /// </summary>
        [Column("titel")]
        public string Titel { get => titel; set => titel = StringExtensions.MaxStr(value, 100); }
        private string titel;

        [Column("anrede")]
        public string Anrede { get => anrede; set => anrede = StringExtensions.MaxStr(value, 100); }
        private string anrede;

        [Column("vorname")]
        public string Vorname { get => vorname; set => vorname = StringExtensions.MaxStr(value, 100); }
        private string vorname;

        [Column("nachname")]
        public string Nachname { get => nachname; set => nachname = StringExtensions.MaxStr(value, 100); }
        private string nachname;

        [Column("email")]
        public string EMail { get => email; set => email = StringExtensions.MaxStr(value, 100); }
        private string email;

        [Column("telefon")]
        public string Telefon { get => telefon; set => telefon = StringExtensions.MaxStr(value, 100); }
        private string telefon;

        [Column("firma")]
        public string Firma { get => firma; set => firma = StringExtensions.MaxStr(value, 100); }
        private string firma;

        [Column("zusatz")]
        public string Zusatz { get => zusatz; set => zusatz = StringExtensions.MaxStr(value, 100); }
        private string zusatz;
          
        [Column("dhl_packstation_nummer")]
        public string DhlPackstationNummer { get => dhlPackstationNummer; set => dhlPackstationNummer = StringExtensions.MaxStr(value, 100); }
        private string dhlPackstationNummer;

        [Column("dhl_packstation_kundennummer")]
        public string DhlPackstationKundenNummer { get => dhlPackstationKundenNummer; set => dhlPackstationKundenNummer = StringExtensions.MaxStr(value, 100); }
        private string dhlPackstationKundenNummer;

        [Column("kontakt")]
        public string Kontakt { get => kontakt; set => kontakt = StringExtensions.MaxStr(value, 100); }
        private string kontakt;

        [Column("strasse")]
        public string Strasse { get => strasse; set => strasse = StringExtensions.MaxStr(value, 100); }
        private string strasse;

        /// <summary>
        /// Hausnummer and Plz use a limit of 10 instead of 100.
        /// </summary>
        [Column("hausnummer")]
        public string Hausnummer { get => hausnummer; set => hausnummer = StringExtensions.MaxStr(value, 10); }
        private string hausnummer;

        [Column("plz")]
        public string Plz { get => plz; set => plz = StringExtensions.MaxStr(value, 10); }
        private string plz;

        [Column("stadt")]
        public string Stadt { get => stadt; set => stadt = StringExtensions.MaxStr(value, 100); }
        private string stadt;

        [Column("land")]
        public string Land { get => land; set => land = StringExtensions.MaxStr(value, 100); }
        private string land;

        /// <summary>
        /// LandIso3 uses a limit of 3, while Land beside it takes up to 100.
        /// </summary>
        [Column("land_iso3")]
        public string LandIso3 { get => landIso3; set => landIso3 = StringExtensions.MaxStr(value, 3); }
        private string landIso3;

    }
}
