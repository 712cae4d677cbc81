/*
 * Sets resourceUrl to variants for the BaseResource it extends, with the data typed as raw
 * JObject.
 */
using Newtonsoft.Json.Linq;

namespace ShopifyConnector.ShopifyApi.Resources.Product
{
    public class ProductVariant : BaseResource<JObject>
    {
        public ProductVariant(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "variants";
        }
    }
}
