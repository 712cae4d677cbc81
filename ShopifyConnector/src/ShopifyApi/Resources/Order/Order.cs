/*
 * Binds the shared REST helpers to the "orders" path and adds two order queries: orders updated
 * since a given time, and the transactions of one order.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using ShopifyConnector.ShopifyApi.Models.Order;

namespace ShopifyConnector.ShopifyApi.Resources.Order
{
    public class Order : BaseResource<Models.Order.Order>
    {
        public Order(ApiClient client)
            : base(client)
        {
            this.resourceUrl = "orders";
        }
        public Models.Order.Order GetAllAfterOrderDateTime(DateTime date)
        {
            // The anonymous object serializes to {"updated_at_min": "..."}, which RunExecute turns
            // into a query parameter on the GET.
            var json = JsonConvert.SerializeObject(new { updated_at_min = date });
            
            return this.GetAll(json);
        }
        public Transaction GetTransactionsByOrderId(string orderId, string jsonBody = null)
        {
            try
            {
                var responseString = this.Execute(resourceUrl + "/" + orderId + "/transactions.json", Method.GET, jsonBody);
                return this.ConvertResponseStringToObject<ShopifyConnector.ShopifyApi.Models.Order.Transaction>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("GetTransactionsByOrderId(): " + ex.Message);
                throw ex;
            }
        }
    }
}
