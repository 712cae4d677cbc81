using System;

using Dapper;


namespace brideTor.Models.Std
{
    /// <summary>
    /// Supplier record. Unlike Lager, Preisliste and Marktplatz, it builds no checksum.
    /// </summary>
    [Table("lieferanten", Schema = "std")]
    public class Lieferant
    {

        private string importKennung;
        private string importId;
        private string kennung;
        private string name;


        [Column("id")]
        [Key()]
        public Int64 Id { get; set; }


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


        /// <summary>
        /// Text here, cut to 50 characters. Steuersatz.Kennung is an int instead.
        /// </summary>
        [Column("kennung")]
        public string Kennung { get => kennung;  set => kennung = value.MaxStr(50); }


        [Column("name")]
        public string Name { get => name;  set => name = value.MaxStr(200); }


        [Column("bemerkung")]
        public string Bemerkung { get; set; }


        /// <summary>
        /// Nullable, so a supplier may have no main brand. The other id columns here are
        /// non-nullable.
        /// </summary>
        [Column("hauptmarke_id")]
        public Int64? HauptmarkeId { get; set; }




    }
}
