namespace ShopifyConnector.ShopifyApi.Models.Store
{
    /// <summary>
    /// Antwort von shop.json. Eine Fehlerantwort hat kein "shop", dann bleibt shop null.
    /// </summary>
    public class Shop
    {
        public ShopAttributes shop { get; set; }
    }

    public class ShopAttributes
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
