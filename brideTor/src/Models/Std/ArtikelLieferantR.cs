using Dapper;
using System;

namespace brideTor.Models.Std
{
    /// <summary>
    /// Links an article to a supplier and carries the supplier's own article number.
    /// </summary>
    [Table("artikel_lieferanten_r", Schema = "std")]
    public class ArtikelLieferantR
    {

        private string importKennung;
        private string importId;
        private string artikelNummerLieferant;


        [Column("id")]
        [Key()]
        public Int64 Id { get; set; }


        /// <summary>
        /// ReadOnly keeps this column out of inserts and updates. Its value only comes back on
        /// reads.
        /// </summary>
        [Column("erstellt_am")]
        [ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }


        [Column("geaendert_am")]
        [ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }


        [Column("import_kennung")]
        public string ImportKennung { get => importKennung;  set => importKennung = value.MaxStr(50); }


        [Column("import_id")]
        public string ImportId { get => importId;  set => importId = value.MaxStr(50); }


        [Column("import_stand")]
        public DateTime? ImportStand { get; set; }


        [Column("id_artikel")]
        public Int64 IdArtikel { get; set; }


        [Column("id_lieferant")]
        public Int64 IdLieferant { get; set; }


        /// <summary>
        /// Cut to 40 characters, shorter than the 50 of the import fields.
        /// </summary>
        [Column("artikelnummer_lieferant")]
        public string ArtikelNummerLieferant { get => artikelNummerLieferant;  set => artikelNummerLieferant = value.MaxStr(40); }



    }
}
