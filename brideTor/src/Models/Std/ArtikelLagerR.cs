using Dapper;
using System;

namespace brideTor.Models.Std
{
    /// <summary>
    /// Stock of one article in one warehouse, joined through IdArtikel and IdLager.
    /// </summary>
    [Table("artikel_lager_r", Schema = "std")]
    public class ArtikelLagerR
    {

        private string importKennung;
        private string importId;


        [Column("id")]
        [Key()]
        public Int64 Id { get; set; }


        /// <summary>
        /// ReadOnly keeps Dapper from writing this column on insert and update, so the value only
        /// comes from the database.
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


        [Column("id_lager")]
        public Int64 IdLager { get; set; }


        /// <summary>
        /// Decimal, so stock need not be a whole number.
        /// </summary>
        [Column("bestand")]
        public decimal Bestand { get; set; }



    }
}
