/*
 * Exercises ApiClient against local servers. ShopStandIn covers authentication, the connectivity
 * check and throttled calls, and the nested Antwort gives fixed status-and-body replies. Each
 * server sits in a using block, so its process or listener ends with the test.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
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
                // A wrong secret must yield false rather than an exception.
                Assert.False(new ApiClient(shop.Url, ShopStandIn.ClientId, "falsch").TesteAuth());

                Assert.True(Internet.TesteInternetVerbindung(shop.Url));
                // This is a freshly freed port with nothing listening on it, so the connection
                // check must fail.
                Assert.False(Internet.TesteInternetVerbindung("http://127.0.0.1:" + ShopStandIn.FreierPort()));
            }
        }

        [Fact]
        public void GedrosselterAufrufWirdWiederholtBisErDurchgeht()
        {
            using (var shop = new ShopStandIn(new object[0], 1))
            {
                var api = new ApiClient(shop.Url, ShopStandIn.ClientId, ShopStandIn.ClientSecret);
                // At one call a second, three calls need two waits of about a second each, so
                // roughly 2 s elapse; the 1.9 s bound leaves slack for timing.
                var uhr = Stopwatch.StartNew();
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal("Stand-in-Shop", api.ShopResource.Get().shop.name);
                }
                // One call a second: the second and third call only went through after a 429.
                Assert.True(uhr.Elapsed > TimeSpan.FromSeconds(1.9));
            }
        }
    
        [Fact]
        public void FehlerobjektIstFehlerUndLeereAntwortErfolg()
        {
            // Shopify rejects an image upload with an error object per field.
            using (var shop = new Antwort(422, "{\"errors\":{\"image\":[\"Bild zu groß\"]}}"))
            {
                var api = new ApiClient(shop.Url, ShopStandIn.ClientId, ShopStandIn.ClientSecret);
                // Assert.Throws requires exactly the type Exception, so a subclass thrown by
                // AddImage would fail the test; the message must carry the field's error text.
                var fehler = Assert.Throws<Exception>(() => api.ProductResource.AddImage("1", new ShopifyApi.Models.Product.Image { src = "http://127.0.0.1/a.jpg" }));
                Assert.Contains("Bild zu groß", fehler.Message);
            }
            // A DELETE may answer with an empty body.
            using (var shop = new Antwort(200, ""))
            {
                // Status 200 with an empty body must give null rather than a parse error.
                Assert.Null(new ApiClient(shop.Url, ShopStandIn.ClientId, ShopStandIn.ClientSecret).ProductResource.DeleteImage("1", "2"));
            }
        }

        /// <summary>
        /// Answers every request on a free port of 127.0.0.1 with the given status and body.
        /// </summary>
        private sealed class Antwort : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            /// <summary>
            /// Because this is a property initializer, the URL exists before the constructor adds
            /// it as a prefix; HttpListener prefixes must end in a slash.
            /// </summary>
            public string Url { get; } = "http://127.0.0.1:" + ShopStandIn.FreierPort() + "/";

            public Antwort(int status, string inhalt)
            {
                listener.Prefixes.Add(Url);
                listener.Start();
                // It runs as a background thread, so it does not keep the test process alive.
                new Thread(() =>
                {
                    byte[] daten = Encoding.UTF8.GetBytes(inhalt);
                    try
                    {
                        while (true)
                        {
                            // GetContext blocks until a request arrives; once Dispose closes the
                            // listener it throws, which ends the loop and the thread.
                            HttpListenerContext context = listener.GetContext();
                            context.Response.StatusCode = status;
                            context.Response.ContentLength64 = daten.Length;
                            context.Response.OutputStream.Write(daten, 0, daten.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // the listener was closed
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
