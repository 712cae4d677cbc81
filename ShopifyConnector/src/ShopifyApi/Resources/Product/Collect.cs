/*
 * Sets resourceUrl to collects for the BaseResource it extends, with the data typed as raw
 * JObject.
 */
using Newtonsoft.Json.Linq;

namespace ShopifyConnector.ShopifyApi.Resources.Product
{
    public class Collect : BaseResource<JObject>
    {
        public Collect(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "collects";
        }
    }
}
