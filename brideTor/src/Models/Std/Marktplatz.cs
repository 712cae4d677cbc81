using System;

using Dapper;


namespace brideTor.Models.Std
{
    /// <summary>
    /// Marketplace settings with five price-list slots and five warehouse slots, each an id plus a
    /// display name.
    /// </summary>
    [Table("marktplaetze", Schema = "std")]
    public class Marktplatz
    {

        private string importKennung;
        private string importId;
        private string checkConnector;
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


        [Column("check_connector")]
        public string CheckConnector { get => checkConnector;  set => checkConnector = value.MaxStr(32); }


        [Column("name")]
        public string Name { get => name;  set => name = value.MaxStr(200); }


        [Column("bemerkung")]
        public string Bemerkung { get; set; }


        /// <summary>
        /// The property name differs from the column edit_info.
        /// </summary>
        [Column("edit_info")]
        public string InfoBeimBearbeiten { get; set; }


        [Column("preisliste_bezeichnung")]
        public string PreislisteBezeichnung { get; set; }


        /// <summary>
        /// The slot ids are non-nullable, so an unused slot holds 0 and hashes as "0".
        /// </summary>
        [Column("preisliste_id")]
        public Int64 PreislisteId { get; set; }


        [Column("preisliste_2_bezeichnung")]
        public string Preisliste2Bezeichnung { get; set; }


        [Column("preisliste_2_id")]
        public Int64 Preisliste2Id { get; set; }


        [Column("preisliste_3_bezeichnung")]
        public string Preisliste3Bezeichnung { get; set; }


        [Column("preisliste_3_id")]
        public Int64 Preisliste3Id { get; set; }


        [Column("preisliste_4_bezeichnung")]
        public string Preisliste4Bezeichnung { get; set; }


        [Column("preisliste_4_id")]
        public Int64 Preisliste4Id { get; set; }


        [Column("preisliste_5_bezeichnung")]
        public string Preisliste5Bezeichnung { get; set; }


        [Column("preisliste_5_id")]
        public Int64 Preisliste5Id { get; set; }


        [Column("lager_bezeichnung")]
        public string LagerBezeichnung { get; set; }


        [Column("lager_id")]
        public Int64 LagerId { get; set; }


        [Column("lager_2_bezeichnung")]
        public string Lager2Bezeichnung { get; set; }


        [Column("lager_2_id")]
        public Int64 Lager2Id { get; set; }


        [Column("lager_3_bezeichnung")]
        public string Lager3Bezeichnung { get; set; }


        [Column("lager_3_id")]
        public Int64 Lager3Id { get; set; }


        [Column("lager_4_bezeichnung")]
        public string Lager4Bezeichnung { get; set; }


        [Column("lager_4_id")]
        public Int64 Lager4Id { get; set; }


        [Column("lager_5_bezeichnung")]
        public string Lager5Bezeichnung { get; set; }


        [Column("lager_5_id")]
        public Int64 Lager5Id { get; set; }


        [Column("script_kategorien")]
        public string ScriptKategorien { get; set; }




        // part-custom



        string MD5Daten()
        {

            // Only the ids enter the hash. The Bezeichnung names, InfoBeimBearbeiten and
            // CheckConnector do not, so renaming a slot leaves the checksum unchanged. Order
            // matters: swapping PreislisteId 3 and Preisliste2Id 7 turns "|3|7|" into "|7|3|" and
            // changes the hash. A null Name, Bemerkung or ScriptKategorien joins as empty text.
            return brideTor.Tools.CreateMD5(this.Name + "|"
                                       + this.Bemerkung + "|"
                                       + this.PreislisteId.ToString() + "|"
                                       + this.Preisliste2Id.ToString() + "|"
                                       + this.Preisliste3Id.ToString() + "|"
                                       + this.Preisliste4Id.ToString() + "|"
                                       + this.Preisliste5Id.ToString() + "|"
                                       + this.LagerId.ToString() + "|"
                                       + this.Lager2Id.ToString() + "|"
                                       + this.Lager3Id.ToString() + "|"
                                       + this.Lager4Id.ToString() + "|"
                                       + this.Lager5Id.ToString() + "|"
                                       + this.ScriptKategorien);

        }



        // end part-custom




    }
}
