using System;

using Dapper;


namespace brideTor.Models.Std
{
    /// <summary>
    /// Each tax rate carries the date from which it holds, in GueltigAb.
    /// </summary>
    [Table("steuersaetze", Schema = "std")]
    public class Steuersatz
    {

        private string importKennung;
        private string importId;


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
        /// An int here, unlike the text Kennung fields elsewhere.
        /// </summary>
        [Column("kennung")]
        public int Kennung { get; set; }


        [Column("gueltig_ab")]
        public DateTime GueltigAb { get; set; }


        /// <summary>
        /// The property Satz maps to the column steuersatz.
        /// </summary>
        [Column("steuersatz")]
        public decimal Satz { get; set; }



    }
}
