/*
 * Binds the helpers to the "shop" path; Get reads the single shop record from shop.json, which
 * needs no id.
 */
using ShopifyConnector.ShopifyApi.Models.Store;

namespace ShopifyConnector.ShopifyApi.Resources.Store
{
    public class Shop : BaseResource<Models.Store.Shop>
    {
        public Shop(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "shop";
        }

        public Models.Store.Shop Get()
        {
            return this.GetWithoutId();
        }
    }
}
