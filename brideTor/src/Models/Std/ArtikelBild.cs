using Dapper;
using System;

namespace brideTor.Models.Std
{
    /// <summary>
    /// One image file per row, tied to an article by IdArtikel.
    /// </summary>
    [Table("artikel_bilder", Schema = "std")]
    public class ArtikelBild
    {

        private string dateipfad;
        private string dateiCheckSumme;


        [Column("id")]
        [Key()]
        public Int64 Id { get; set; }


        [Column("erstellt_am")]
        [ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }


        [Column("geaendert_am")]
        [ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }


        [Column("bearbeitet")]
        public int Bearbeitet { get; set; }


        [Column("id_artikel")]
        public Int64 IdArtikel { get; set; }


        [Column("datei_pfad")]
        public string DateiPfad { get => dateipfad;  set => dateipfad = value.MaxStr(250); }


        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        [Column("datei_datum")]
        public DateTime DateiDatum { get; set; }


        [Column("datei_groesse")]
        public Int64 DateiGroesse { get; set; }


        /// <summary>
        /// Cut to 32 characters.
        /// </summary>
        [Column("datei_checksumme")]
        public string DateiCheckSumme { get => dateiCheckSumme;  set => dateiCheckSumme = value.MaxStr(32); }



    }
}
