/*
 * Maps one row of std.artikel_rabatte, which pairs a price list id with an article id and holds
 * three decimals: Prozent, Wert and Anzahl. All three are non-nullable, so an unset one reads as 0
 * and looks the same as an explicit zero. Timestamps are ReadOnly, and the import keys go through
 * MaxStr.
 */
using Dapper;
using System;


namespace brideTor.Models.Std
{
    [Table("artikel_rabatte", Schema = "std")]
    public class ArtikelRabatt
    {

        [Column("id")]
        [Key]
        public long Id { get; set; }

        [Column("erstellt_am"), ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }

        [Column("geaendert_am"), ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }

        /// <summary>
        /// ImportKennung and ImportId pass through MaxStr with a limit of 50.
        /// </summary>
        [Column("import_kennung")]
        public string ImportKennung { get => importKennung; set => importKennung = StringExtensions.MaxStr(value, 50); }
        private string importKennung;

        [Column("import_id")]
        public string ImportId { get => importId; set => importId = StringExtensions.MaxStr(value, 50); }
        private string importId;

        [Column("import_stand")]
        public DateTime? ImportStand { get; set; }

        [Column("id_preisliste")]
        public long IdPreisliste { get; set; }

        [Column("id_artikel")]
        public long IdArtikel { get; set; }

        [Column("prozent")]
        public decimal Prozent { get; set; }

        [Column("wert")]
        public decimal Wert { get; set; }

        [Column("anzahl")]
        public decimal Anzahl { get; set; }


    }


}
