/*
 * Shape of a Shopify product with its text fields and its list of images, used for sending
 * products and reading them back.
 */
using System.Collections.Generic;

namespace ShopifyConnector.ShopifyApi.Models.Product
{
    /// <summary>
    /// Ein Shopify-Artikel, wie das Artikelexport-Skript ihn als siArtikel bearbeitet.
    /// </summary>
    public class Product
    {
        public string id { get; set; }
        public string title { get; set; }
        public string body_html { get; set; }
        public string vendor { get; set; }
        public string product_type { get; set; }
        public string tags { get; set; }
        public List<Image> images { get; set; }
    }

    /// <summary>
    /// An image either points to its picture by src or carries it inline in attachment, named by
    /// filename.
    /// </summary>
    public class Image
    {
        public string id { get; set; }
        public string src { get; set; }
        public string attachment { get; set; }
        public string filename { get; set; }
    }
}
