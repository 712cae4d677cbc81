/*
 * Sets resourceUrl to products for its BaseResource, with the data typed as the Product model.
 */
namespace ShopifyConnector.ShopifyApi.Resources.Product
{
    public class Product : BaseResource<Models.Product.Product>
    {
        public Product(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "products";
        }
    }
}
