/*
 * Shapes for Shopify order and transaction replies, filled from JSON. An Order wraps the list of
 * orders, and each order carries its customer, both addresses, its shipping price set and its line
 * items. A Transaction wraps the list of one order's transactions.
 */
using System.Collections.Generic;

namespace ShopifyConnector.ShopifyApi.Models.Order
{
    /// <summary>
    /// Antwort von orders.json. Ids kommen als Zahlen und werden als Text gelesen; Beträge kommen
    /// als Text wie "19.90" und werden unabhängig von der Kultur als decimal gelesen.
    /// </summary>
    public class Order
    {
        public List<OrderAttributes> orders { get; set; }
    }

    public class OrderAttributes
    {
        public string id { get; set; }
        public string name { get; set; }
        public long order_number { get; set; }
        public long number { get; set; }
        /// <summary>
        /// created_at stays text and is not parsed into a date here.
        /// </summary>
        public string created_at { get; set; }
        public string currency { get; set; }
        /// <summary>
        /// This is a list, so an order paid through several gateways can name more than one.
        /// </summary>
        public List<string> payment_gateway_names { get; set; }
        /// <summary>
        /// Only shop_money is read from the price set, and its amount is the shipping price.
        /// </summary>
        public PriceSet total_shipping_price_set { get; set; }
        public Customer customer { get; set; }
        /// <summary>
        /// Billing and shipping share the Address shape, and either stays null when the JSON lacks
        /// it.
        /// </summary>
        public Address billing_address { get; set; }
        public Address shipping_address { get; set; }
        public List<LineItem> line_items { get; set; }
    }

    public class LineItem
    {
        public string name { get; set; }
        public string product_id { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// This is the unit price, so the line total is quantity times price, for example 3 × 19.90
        /// = 59.70.
        /// </summary>
        public decimal price { get; set; }
    }

    public class Customer
    {
        public string id { get; set; }
        public string email { get; set; }
    }

    public class Address
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string phone { get; set; }
        public string company { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string zip { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string country_code { get; set; }
    }

    public class PriceSet
    {
        public Money shop_money { get; set; }
    }

    public class Money
    {
        public decimal amount { get; set; }
    }

    /// <summary>
    /// Antwort von orders/{id}/transactions.json.
    /// </summary>
    public class Transaction
    {
        public List<TransactionAttributes> transactions { get; set; }
    }

    public class TransactionAttributes
    {
        public string id { get; set; }
        public string message { get; set; }
    }
}
