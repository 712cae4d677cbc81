/*
 * Holds a shop's base URL and client credentials, and builds one RestClient rooted at the shop's
 * admin API path. Each resource wrapper (collections, collects, products, inventory levels,
 * variants, orders, shop) is constructed with this client the first time its property is read, and
 * the same instance is returned after that. TesteAuth checks the credentials by fetching the shop
 * record.
 */
using RestSharp;

using ShopifyConnector.ShopifyApi.Resources.Inventory;
using ShopifyConnector.ShopifyApi.Resources.Order;
using ShopifyConnector.ShopifyApi.Resources.Product;
using ShopifyConnector.ShopifyApi.Resources.Store;

using brideTor;

namespace ShopifyConnector.ShopifyApi
{
    public class ApiClient
    {
        private CustomCollection collectionResource;
        private Collect collectResource;
        private Product productResource;
        private InventoryLevel inventoryLevelResource;
        private ProductVariant productVariantResource;
        private Order orderResource;
        private Shop shopResource;
        string Url { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }

        /// <summary>
        /// Recomputed on every read from the current ClientId and ClientSecret, joined as
        /// "id:secret" before encoding.
        /// </summary>
        public string Token { get => (ClientId + ":" + ClientSecret).Base64Encode(); }
        public RestClient RestClient { get; private set; }

        public ApiClient(string url, string clientId, string clientSecret)
        {
            Url = url.TrimEnd('/');
            RestClient = new RestClient(Url + "/admin/api/2021-01")
            {
                UserAgent = "zaltetix",
            };
            // The credentials can be set after the RestClient is built because Token reads them
            // only when it is accessed.
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        /// <summary>
        /// Any exception, including network or auth failures, and a missing shop both report false.
        /// </summary>
        public bool TesteAuth()
        {
            try
            {
                // An exception thrown by the request is caught below, and a null response also
                // ends in false through the null-conditional check.
                var res = ShopResource.Get();
                // A 401 answer carries only "errors", so its shop stays null.
                if (res?.shop == null) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public CustomCollection CollectionResource
        {
            get
            {
                // Lazy creation: one wrapper per ApiClient, created on the first read and cached
                // in the backing field.
                if (collectionResource == null) { collectionResource = new CustomCollection(this); }
                return collectionResource;
            }
        }

        public Collect CollectResource
        {
            get
            {
                if (collectResource == null) { collectResource = new Collect(this); }
                return collectResource;
            }
        }

        public Product ProductResource
        {
            get
            {
                if (productResource == null) { productResource = new Product(this); }
                return productResource;
            }
        }

        public InventoryLevel InventoryLevelResource
        {
            get
            {
                if (inventoryLevelResource == null) { inventoryLevelResource = new InventoryLevel(this); }
                return inventoryLevelResource;
            }
        }

        public ProductVariant ProductVariantResource
        {
            get
            {
                if (productVariantResource == null) { productVariantResource = new ProductVariant(this); }
                return productVariantResource;
            }
        }

        public Order OrderResource
        {
            get
            {
                if (orderResource == null) { orderResource = new Order(this); }
                return orderResource;
            }
        }

        public Shop ShopResource
        {
            get
            {
                if (shopResource == null) { shopResource = new Shop(this); }
                return shopResource;
            }
        }
    }
}
