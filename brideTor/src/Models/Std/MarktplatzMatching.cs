using System;

using Dapper;



namespace brideTor.Models.Std
{
    /// <summary>
    /// Stored in schema "mpm", not "std" like the other records in this namespace.
    /// </summary>
    [Table("marktplaetze_matching", Schema = "mpm")]
    public class MarktplatzMatching
    {

        private string typ;
        private string marktplatzId;


        [Column("id")]
        [Key()]
        public Int64 Id { get; set; }


        [Column("erstellt_am")]
        [ReadOnly(true)]
        public DateTime ErstelltAm { get; set; }


        [Column("geaendert_am")]
        [ReadOnly(true)]
        public DateTime GeaendertAm { get; set; }


        /// <summary>
        /// Pairs a marketplace with a local record identified by a type and an id. MarktplatzId
        /// holds the marketplace's own key as text of up to 200 characters.
        /// </summary>
        [Column("id_marktplatz")]
        public Int64 IdMarktplatz { get; set; }


        [Column("yanis42_typ")]
        public string Yanis42Typ { get => typ;  set => typ = value.MaxStr(20); }


        [Column("yanis42_id")]
        public Int64 Yanis42Id { get; set; }


        [Column("yanis42_stand")]
        public DateTime? Yanis42Stand { get; set; }


        [Column("marktplatz_id")]
        public string MarktplatzId { get => marktplatzId;  set => marktplatzId = value.MaxStr(200); }


        [Column("im_marktplatz")]
        public int ImMarktplatz { get; set; }


        [Column("zusatzinfo_1")]
        public string ZusatzInfo1 { get; set; }


        [Column("zusatzinfo_2")]
        public string ZusatzInfo2 { get; set; }


        [Column("zusatzinfo_3")]
        public string ZusatzInfo3 { get; set; }


        [Column("zusatzinfo_4")]
        public string ZusatzInfo4 { get; set; }


        [Column("zusatzinfo_5")]
        public string ZusatzInfo5 { get; set; }


        /// <summary>
        /// FehlerAnz is non-nullable and starts at 0. FehlerAm is nullable.
        /// </summary>
        [Column("fehler_anz")]
        public int FehlerAnz { get; set; }


        [Column("fehler_am")]
        public DateTime? FehlerAm { get; set; }




    }
}
