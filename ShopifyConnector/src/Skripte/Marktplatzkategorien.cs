/*
 * HEADER and FOOTER wrap a script body into a public Script class. HEADER opens BerechneKategorien
 * and declares res as null, and FOOTER returns res and adds LogMsg and Log. Code placed between
 * them must assign res.
 */
using System;
using System.Collections.Generic;

namespace ShopifyConnector.Skripte
{
    class Marktplatzkategorien
    {
        public const string HEADER = @"
            using System;
            using System.Collections.Generic;
            using brideTor;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public List<string> BerechneKategorien(int zaehler, brideTor.Models.Std.Artikel artikel, brideTor.Models.Std.Marke marke, decimal? preis, decimal? referenzPreis, decimal? lagerBestand)
                {
                    List<string> res = null;
";

        /// <summary>
        /// The doubled quotes are verbatim-string escapes, so the generated Log appends text
        /// followed by two newlines.
        /// </summary>
        public const string FOOTER = @"
                    return res;
                }

                public string LogMsg { get; set; }

                private void Log(string text)
                {
                    /*
                    * Einfach nur den String zum Log hinzufügen
                    */
                    LogMsg += text + ""\n\n"";
                }
    }";

    }
}
