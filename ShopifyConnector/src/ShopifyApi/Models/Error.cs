using System.Collections.Generic;

namespace ShopifyConnector.ShopifyApi.Models
{
    /// <summary>
    /// Shopify meldet Fehler im Feld "errors": als Text, zum Beispiel beim Throttling, oder als
    /// Objekt mit Listen je Feld.
    /// </summary>
    public class BaseWithError
    {
        public object errors { get; set; }
    }

    public class Error : BaseWithError
    {
    }

    public class ErrorObject
    {
        public Fehlerlisten errors { get; set; }

        public class Fehlerlisten
        {
            public List<string> image { get; set; }
        }
    }
}
