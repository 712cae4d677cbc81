using System;

using Dapper;


namespace brideTor.Models.Std
{
    [Table("lager", Schema = "std")]
    public class Lager
    {

        private string importKennung;
        private string importId;
        private string checkSystemdienst;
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
        /// Recomputed from the current fields on every get and never loaded by a select, so it
        /// always matches the fields it covers.
        /// </summary>
        [Column("check_daten")]
        [IgnoreSelect()]
        public string CheckDaten
        {
            get => MD5Daten();
        }


        [Column("check_systemdienst")]
        public string CheckSystemdienst { get => checkSystemdienst;  set => checkSystemdienst = value.MaxStr(32); }


        [Column("name")]
        public string Name { get => name;  set => name = value.MaxStr(200); }


        [Column("bemerkung")]
        public string Bemerkung { get; set; }


        [Column("script")]
        public string Script { get; set;  }




        // part-custom



        string MD5Daten()
        {

            // Fields are joined with "|" before hashing. A null Bemerkung or Script joins as empty
            // text, so null and "" give the same checksum. Name "A", Bemerkung null, HatAutomatik
            // 0 and Script "x" hash "A||0|x".
            return brideTor.Tools.CreateMD5(this.Name + "|"
                                       + this.Bemerkung + "|"
                                       + this.HatAutomatik.ToString() + "|"
                                       + this.Script);

        }





        /// <summary>
        /// A new instance starts at 0.
        /// </summary>
        [Column("hat_automatik")]
        public int HatAutomatik { get; set;  } = 0;




    }
}
