/*
 * Maps one row of std.artikel_preislisten_r, which pairs an article id with a price list id and
 * holds a price, a reference price and an Anzahl. Both prices are nullable, while Anzahl is not
 * and defaults to 0. The import fields have MaxStr limits of 50, and the timestamps are ReadOnly.
 */
using Dapper;
using System;

namespace brideTor.Models.Std
{
    [Table("artikel_preislisten_r", Schema = "std")]
    public class ArtikelPreislisteR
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
        public string ImportId { get => importId ; set => importId = StringExtensions.MaxStr(value, 50); }
        private string importId ;

        [Column("import_stand")]
        public DateTime? ImportStand { get; set; }

        /// <summary>
        /// IdArtikel and IdPreisliste are plain longs, so an unset value is 0 rather than null.
        /// </summary>
        [Column("id_artikel")]
        public long IdArtikel { get; set; }

        [Column("id_preisliste")]
        public long IdPreisliste { get; set; }

        [Column("preis")]
        public decimal? Preis { get; set; }

        [Column("referenzpreis")]
        public decimal? ReferenzPreis { get; set; }

        [Column("anzahl")]
        public decimal Anzahl { get; set; }

    }
}
