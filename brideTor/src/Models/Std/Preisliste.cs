using System;

using Dapper;


namespace brideTor.Models.Std
{
    [Table("preislisten", Schema = "std")]
    public class Preisliste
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
        /// Recomputed on every get and never loaded by a select.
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




        // part-custom



        string MD5Daten()
        {

            // The hash covers Name, Bemerkung, HatAutomatik, Script and IstBrutto in this order.
            // With the defaults, a list named "P" with a null Bemerkung hashes "P||0|preis =
            // null;\nreferenzPreis = null;|1".
            return brideTor.Tools.CreateMD5(this.Name + "|"
                                       + this.Bemerkung + "|"
                                       + this.HatAutomatik.ToString() + "|"
                                       + this.Script + "|"
                                       + this.IstBrutto.ToString());

        }





        [Column("hat_automatik")]
        public int HatAutomatik { get; set;  } = 0;


        /// <summary>
        /// New price lists start with a script that sets preis and referenzPreis to null.
        /// </summary>
        [Column("script")]
        public string Script { get; set;  } = "preis = null;\nreferenzPreis = null;";


        /// <summary>
        /// New price lists default to 1.
        /// </summary>
        [Column("ist_brutto")]
        public int IstBrutto { get; set;  } = 1;




    }
}
