// Stand-in for a Shopify shop, which cannot be reached from here. A small HTTP server on 127.0.0.1
// that answers the calls the connector makes (the shop page, shop.json, orders.json with
// updated_at_min and orders/{id}/transactions.json of API version 2021-01) from a JSON file of
// orders, each with its "transactions". Like Shopify it answers 401 to wrong Basic credentials and,
// with a limit of calls per second given, 429 to faster calls.
//
//   mono ShopStandIn.exe <port> <client-id> <client-secret> <orders.json> [calls-per-second]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopStandIn
{
    internal static class Program
    {
        private const string API = "/admin/api/2021-01/";

        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Aufruf: ShopStandIn.exe <port> <client-id> <client-secret> <orders.json> [calls-per-second]");
                return 1;
            }
            int port = int.Parse(args[0]);
            string zugang = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
            int limit = args.Length > 4 ? int.Parse(args[4]) : 0;
            JArray orders;
            using (var reader = new JsonTextReader(new StreamReader(args[3])) { DateParseHandling = DateParseHandling.None })
            {
                orders = (JArray)JObject.Load(reader)["orders"];
            }
            var aufrufe = new Queue<DateTime>();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Shop läuft auf http://127.0.0.1:" + port + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string pfad = context.Request.Url.AbsolutePath;
                try
                {
                    if (pfad == "/")
                    {
                        Antworte(context, 200, "text/html", "<html><body><h1>Shop</h1></body></html>");
                        continue;
                    }
                    if (!pfad.StartsWith(API))
                    {
                        Antworte(context, 404, "{\"errors\":\"Not Found\"}");
                        continue;
                    }
                    if (context.Request.Headers["Authorization"] != zugang)
                    {
                        Antworte(context, 401, "{\"errors\":\"[API] Invalid API key or access token (unrecognized login or wrong password)\"}");
                        continue;
                    }
                    if (limit > 0)
                    {
                        while (aufrufe.Count > 0 && aufrufe.Peek() < DateTime.UtcNow.AddSeconds(-1))
                            aufrufe.Dequeue();
                        if (aufrufe.Count >= limit)
                        {
                            // This stub sends no Retry-After header with its 429, unlike Shopify.
                            Antworte(context, 429, "{\"errors\":\"Exceeded " + limit + " calls per second for api client. Reduce request rates to resume uninterrupted service.\"}");
                            continue;
                        }
                        aufrufe.Enqueue(DateTime.UtcNow);
                    }
                    Antworte(context, 200, Api(pfad.Substring(API.Length), context.Request.QueryString["updated_at_min"], orders, port));
                }
                catch (KeyNotFoundException)
                {
                    Antworte(context, 404, "{\"errors\":\"Not Found\"}");
                }
                catch (Exception ex)
                {
                    Antworte(context, 500, JsonConvert.SerializeObject(new { errors = ex.Message }));
                }
            }
        }

        private static string Api(string pfad, string updatedAtMin, JArray orders, int port)
        {
            if (pfad == "shop.json")
            {
                return JsonConvert.SerializeObject(new { shop = new { id = 1, name = "Stand-in-Shop", domain = "127.0.0.1:" + port } });
            }
            if (pfad == "orders.json")
            {
                var ab = updatedAtMin == null ? DateTimeOffset.MinValue : DateTimeOffset.Parse(updatedAtMin, CultureInfo.InvariantCulture);
                var liste = new JArray();
                // Returns every order from updated_at_min on in one answer. By default Shopify
                // gives only open orders, in pages of 50.
                foreach (JObject order in orders.Where(o => DateTimeOffset.Parse((string)o["updated_at"], CultureInfo.InvariantCulture) >= ab))
                {
                    var kopie = (JObject)order.DeepClone();
                    kopie.Remove("transactions");
                    liste.Add(kopie);
                }
                return new JObject { ["orders"] = liste }.ToString();
            }
            string[] teile = pfad.Split('/');
            if (teile.Length == 3 && teile[0] == "orders" && teile[2] == "transactions.json")
            {
                var order = orders.FirstOrDefault(o => (string)o["id"] == teile[1]) ?? throw new KeyNotFoundException();
                return new JObject { ["transactions"] = order["transactions"] ?? new JArray() }.ToString();
            }
            throw new KeyNotFoundException();
        }

        private static void Antworte(HttpListenerContext context, int status, string json)
        {
            Antworte(context, status, "application/json; charset=utf-8", json);
        }

        private static void Antworte(HttpListenerContext context, int status, string typ, string inhalt)
        {
            byte[] daten = Encoding.UTF8.GetBytes(inhalt);
            context.Response.StatusCode = status;
            context.Response.ContentType = typ;
            context.Response.ContentLength64 = daten.Length;
            context.Response.OutputStream.Write(daten, 0, daten.Length);
            context.Response.Close();
        }
    }
}
