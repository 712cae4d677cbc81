/*
 * Holds C# source fragments that wrap a script body in a public class named Script; text placed
 * between a header and its matching footer becomes the class's content. The export pair makes that
 * text the body of a method that takes a counter, an article and a Shopify product and returns the
 * product.
 */
using System;

namespace ShopifyConnector.Skripte
{
    static class ExportArtikel
    {
        /// <summary>
        /// This pair opens and closes only the class, so the inserted text must be whole members.
        /// </summary>
        private const string HEADER = @"
            using System;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {";

        /// <summary>
        /// In verbatim strings a doubled quote yields one quote, so the generated Log appends an
        /// escaped double newline.
        /// </summary>
        private const string FOOTER = @"
                public string LogMsg {get;set;}
                private void Log(string text)
                {
                    /*
                     * Einfach nur den String zum Log hinzufügen
                     */     
                    LogMsg += text + ""\n\n"";
                }
            }";

        /// <summary>
        /// The inserted statements run inside BearbeiteShopifyArtikel and may change siArtikel,
        /// because the footer returns that parameter.
        /// </summary>
        public const string HEADER_ARTIKEL_EXPORT = @"
            using System;
            // Die Klasse MUSS public sein, sonst kann unsere Script-Enginge nicht darauf zugreifen!
            public class Script
            {
                public ShopifyConnector.ShopifyApi.Models.Product.Product BearbeiteShopifyArtikel(int zaehler, brideTor.Models.Std.Artikel y42Artikel, ShopifyConnector.ShopifyApi.Models.Product.Product siArtikel)
                {
";
        public const string FOOTER_ARTIKEL_EXPORT = @"
                    return siArtikel;
                }
                
                public string LogMsg {get;set;}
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
