/*
 * Sets resourceUrl to inventory_levels for the BaseResource it extends, with the data typed as raw
 * JObject.
 */
using Newtonsoft.Json.Linq;

namespace ShopifyConnector.ShopifyApi.Resources.Inventory
{
    public class InventoryLevel : BaseResource<JObject>
    {
        public InventoryLevel(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "inventory_levels";
        }
    }
}
