namespace ShopStandIn { class Program { static void Main() {} } }
