/*
 * Sets resourceUrl to custom_collections for the BaseResource it extends, with the data typed as
 * raw JObject.
 */
using Newtonsoft.Json.Linq;

namespace ShopifyConnector.ShopifyApi.Resources.Product
{
    public class CustomCollection : BaseResource<JObject>
    {
        public CustomCollection(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "custom_collections";
        }
    }
}
