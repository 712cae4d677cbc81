using System;
using System.Diagnostics;
using brideTor;
using ShopifyConnector.ShopifyApi;
using Xunit;

namespace ShopifyConnector.Tests
{
    public class ShopifyApiTests
    {
        [Fact]
        public void TesteAuthUndInternetverbindung()
        {
            using (var shop = new ShopStandIn(new object[0]))
            {
                Assert.True(new ApiClient(shop.Url, ShopStandIn.ClientId, ShopStandIn.ClientSecret).TesteAuth());
                Assert.False(new ApiClient(shop.Url, ShopStandIn.ClientId, "falsch").TesteAuth());

                Assert.True(Internet.TesteInternetVerbindung(shop.Url));
                Assert.False(Internet.TesteInternetVerbindung("http://127.0.0.1:" + ShopStandIn.FreierPort()));
            }
        }

        [Fact]
        public void GedrosselterAufrufWirdWiederholtBisErDurchgeht()
        {
            using (var shop = new ShopStandIn(new object[0], 1))
            {
                var api = new ApiClient(shop.Url, ShopStandIn.ClientId, ShopStandIn.ClientSecret);
                var uhr = Stopwatch.StartNew();
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal("Stand-in-Shop", api.ShopResource.Get().shop.name);
                }
                // One call a second: the second and third call only went through after a 429.
                Assert.True(uhr.Elapsed > TimeSpan.FromSeconds(1.9));
            }
        }
    }
}
