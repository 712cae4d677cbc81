using System;

using Dapper;


namespace brideTor.Models.Std
{
    /// <summary>
    /// Brand record with only a name and a remark beyond the shared import columns. It has no
    /// checksum.
    /// </summary>
    [Table("marken", Schema = "std")]
    public class Marke
    {

        private string importKennung;
        private string importId;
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
        /// Cut to 200 characters. Bemerkung has no length cap in its setter.
        /// </summary>
        [Column("name")]
        public string Name { get => name;  set => name = value.MaxStr(200); }


        [Column("bemerkung")]
        public string Bemerkung { get; set; }



    }
}
