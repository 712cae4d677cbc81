/*
 * Generic base for resources of the Shopify REST API. Each derived class sets a relative path, and
 * the public methods build URLs from it, serialize models to JSON and parse replies into the model
 * type. JSON calls go through Execute, which retries while the reply reports the per-second call
 * limit. Execute relies on RunExecute, which adds headers, turns a GET body into query parameters
 * and throws on transport errors or non-JSON replies. ExecuteUpload sends a file as raw bytes
 * without retries. Each public method logs through SimpleLog (AddImage as an error, the rest as
 * warnings) and rethrows.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using ShopifyConnector.ShopifyApi.Models;
using ShopifyConnector.ShopifyApi.Models.Order;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Exception = System.Exception;

namespace ShopifyConnector.ShopifyApi.Resources
{
    public abstract class BaseResource<TModel>
    {
        /// <summary>
        /// Relative path appended to the RestClient's base address, for example "orders" for Order
        /// and "shop" for Shop. Derived constructors must set it before any call, since most URLs
        /// here are built from it.
        /// </summary>
        protected string resourceUrl;
        /// <summary>
        /// Supplies the Token for the Authorization header and the RestClient that sends each
        /// request.
        /// </summary>
        protected ApiClient Client { get; set; }


        /// <summary>
        /// Only stores the client; resourceUrl is left for the derived constructor to assign.
        /// </summary>
        public BaseResource(ApiClient client)
        {
            Client = client;
        }

        /// <summary>
        /// Returns the filtered data for the given url
        /// </summary>
        /// <param name="id">Resource ID</param>
        /// <param name="jsonBody">filter/params as JSON</param>
        /// <returns></returns>
        public TModel Get(ulong id, string jsonBody = null)
        {
            try
            {
                var url = this.resourceUrl;
                // For id 42 on "orders" the URL becomes orders/42.json. A jsonBody, if given, is
                // sent as query parameters because the method is GET.
                var v = id.ToString();
                if (!string.IsNullOrWhiteSpace(v))
                    url += "/" + v + ".json";

                var responseString = this.Execute(url, Method.GET, jsonBody);
                return ConvertResponseStringToObject<TModel>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Get(): " + ex.Message);            
                throw ex;
            }
        }

        /// <summary>
        /// Returns the filtered data for the given url
        /// </summary>
        /// <param name="jsonBody"></param>
        /// <returns></returns>
        public TModel GetWithoutId(string jsonBody = null)
        {
            try
            {
                // Suits resources without an id: for example "shop" becomes shop.json.
                var url = this.resourceUrl + ".json";

                var responseString = this.Execute(url, Method.GET, jsonBody);
                return ConvertResponseStringToObject<TModel>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Get(): " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns filtered data for the given url.
        /// </summary>
        /// <param name="jsonBody">filter/params as JSON</param>
        /// <param name="alternativeUrl">sets an alternative url</param>
        /// <returns></returns>
        public TModel GetAll(string jsonBody = null, string alternativeUrl = null)
        {
            try
            {
                // alternativeUrl replaces resourceUrl instead of extending it, and .json is
                // appended in both cases, so pass the path without an extension.
                var url = alternativeUrl ?? resourceUrl;

                var responseString = this.Execute(url + ".json", Method.GET, jsonBody);
                return ConvertResponseStringToObject<TModel>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("GetAll(): " + ex.Message);
                throw ex;
            }
        }

        public Models.MetaField.MetaField GetMetaFields(string id, string jsonBody = null)
        {
            try
            {
                // Builds for example orders/42/metafields.json and parses the reply as MetaField
                // rather than TModel, so it serves any resource type.
                var responseString = this.Execute(resourceUrl + "/" + id + "/metafields.json", Method.GET, jsonBody);
                return this.ConvertResponseStringToObject<ShopifyConnector.ShopifyApi.Models.MetaField.MetaField>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("GetMetaFields(): " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns a single item within a search
        /// </summary>
        /// <param name="jsonBody">filter/params as JSON</param>
        /// <returns></returns>
        public TModel Search(string jsonBody = null)
        {
            try
            {
                // Unlike the other calls, this POSTs to search/<resourceUrl> with no .json suffix,
                // sends jsonBody as the body, and expects a wrapper holding a data list.
                var responseString = this.Execute("search/" + resourceUrl, Method.POST, jsonBody);
                var result = this.ConvertResponseStringToObject<BaseArrayResponse<TModel>>(responseString);
                // Only the first match is returned; with no matches the result is default(TModel),
                // which is null for a reference type.
                if (result.data.Count > 0)
                {
                    return result.data[0];
                }
                else
                {
                    return default(TModel);
                }
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Search(): " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Creates a new resource
        /// </summary>
        /// <param name="data">The base model within a single anonymous object, e.g. new { product = new Product{} }</param>
        /// <returns></returns>
        public TModel Add(TModel data)
        {
            try
            {
                // Null properties are left out, so only fields that were set reach the POST body.
                var json = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var responseString = this.Execute(resourceUrl + ".json", Method.POST, json);
                return ConvertResponseStringToObject<TModel>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Add(): " + ex.Message);
                throw ex;
            }
        }

        public ShopifyConnector.ShopifyApi.Models.Product.Image DeleteImage(string productId, string imageId)
        {
            try
            {
                // URL shape is <resourceUrl>/<productId>/images/<imageId>.json; no body is sent
                // and the reply is parsed as an Image.
                var responseString = this.Execute(resourceUrl + "/" + productId + "/images/" + imageId + ".json", Method.DELETE, null);
                return this.ConvertResponseStringToObject<ShopifyConnector.ShopifyApi.Models.Product.Image>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Add(): " + ex.Message);
                throw ex;
            }
        }


        public ShopifyConnector.ShopifyApi.Models.Product.Image AddImage(string productid, ShopifyConnector.ShopifyApi.Models.Product.Image data)
        {
            try
            {
                var json = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // Posts the image JSON to <resourceUrl>/<productid>/images.json. Execute may throw
                // with the API's first image error message, which is then logged here.
                var responseString = this.Execute(resourceUrl + "/" + productid + "/images.json", Method.POST, json);
                return ConvertResponseStringToObject<ShopifyConnector.ShopifyApi.Models.Product.Image>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Error("Bilder Upload: " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Update a resource by its ID
        /// </summary>
        /// <param name="id">Resource ID</param>
        /// <param name="data">The base model within a single anonymous object, e.g. new { product = new Product{} }</param>
        public void Update(string id, TModel data)
        {
            try
            {                
                string json = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // PUT to <resourceUrl>/<id>.json; fields left null stay out of the update body.
                var responseString = this.Execute(resourceUrl + "/" + id + ".json", Method.PUT, json);
                // The parsed result is discarded, but parsing still runs, so a malformed reply
                // raises an exception.
                this.ConvertResponseStringToObject<TModel>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Update(): " + ex.Message);
                throw ex;
            }
        }

        /// <summary>        
        /// Delete a resource by its ID
        /// </summary>
        /// <param name="id">Resource ID</param>
        public ShopifyConnector.ShopifyApi.Models.BaseWithError Delete(string id)
        {
            try
            {
                // DELETE with no body. RunExecute rejects an empty reply only for GET, so an empty
                // reply here passes through.
                var responseString = this.Execute(resourceUrl + "/" + id + ".json", Method.DELETE);
                return this.ConvertResponseStringToObject<Models.BaseWithError>(responseString);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Delete(): " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Sends the request up to 50 times. A reply whose errors value is a string naming the
        /// exceeded calls-per-second limit causes a random sleep and another attempt; any other
        /// reply's content is returned at once. If all 50 attempts are throttled, it throws.
        /// </summary>
        public string Execute(string resourceUrl, Method method, string jsonBody = null)
        {
            try
            {
                // throttle handling (see: https://help.shopify.com/en/api/getting-started/rate-limits)
                const int NUM_RETRIES = 50;
                for (int retryCount = 1; retryCount <= NUM_RETRIES; retryCount++)
                {
                    IRestResponse response = RunExecute(resourceUrl, method, jsonBody);

                    // API calls per second reached, thus wait and retry
                    var errors = ConvertResponseStringToObject<Error>(response.Content);
                    // Both substrings must appear and errors must be a plain string; every other
                    // error shape falls through to the branch below.
                    if (errors?.errors != null && errors.errors.GetType() == typeof(string) && ((string)errors.errors).Contains("Exceeded") && ((string)errors.errors).Contains("calls per second for api client"))
                    {
                        // Random wait in milliseconds, from 200 + 10 × attempt up to 1499. Attempt
                        // 1 waits 210 to 1499, and attempt 50 waits 700 to 1499, so the lower
                        // bound never passes the upper one.
                        Thread.Sleep(new Random().Next(200 + retryCount * 10, 1500));
                        continue;
                    }
                    else
                    {
                        // try to determine situations where specific error information are available
                        if (errors?.errors != null && errors.errors.GetType() == typeof(object))
                        {
                            // When the errors value's runtime type is exactly object, the content
                            // is parsed again as ErrorObject so that the image error list can be
                            // read.
                            ErrorObject errorObject = JsonConvert.DeserializeObject<ErrorObject>(response.Content);
                            if (errorObject.errors != null)
                            {
                                if (errorObject.errors.image.Count > 0)
                                {
                                    // there might be more than on error message so get one satisfactory message out of array
                                    string errorMessage = errorObject.errors.image[0];                                    
                                    throw new Exception("Das angegebene Bild konnte nicht hochgeladen werden. Folgende Fehlermeldung wurde gelierfert: \n" + errorMessage);
                                }
                            }
                        }
                    }
                    // Reached on the first reply that is not throttled, which may still describe
                    // an API error; the caller's deserialization decides what survives.
                    return response.Content;
                }
                // Reached only after all 50 attempts were throttled.
                throw new Exception("Der ApiCall konnte aufgrund des Throttling der Shopify API nicht ausgeführt werden");
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Execute(string resource, Method method, List<KeyValuePair<string, string>> parameters, string body): " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Builds and sends one JSON request with Basic authorization from Client.Token, then
        /// rejects replies that cannot be JSON.
        /// </summary>
        private IRestResponse RunExecute(string resourceUrl, Method method, string jsonBody = null)
        {
            try
            {
                var request = new RestRequest(resourceUrl, method)
                {
                    RequestFormat = DataFormat.Json
                };     
                request.AddHeader("Authorization", "Basic " + Client.Token);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("Content-Type", "application/json");
                
                if (jsonBody != null)
                {
                    // For GET, the body must be a flat JSON object, and each property becomes a
                    // query parameter: for example {"fields":"id"} becomes ?fields=id.
                    if (method == Method.GET)
                    {
                        // this is for a simpler use of extending url with parameters for instance to support the "mode" parameter.
                        var dico = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonBody);
                        foreach (KeyValuePair<string, string> element in dico)
                        {
                            request.AddParameter(element.Key, element.Value, ParameterType.QueryString);
                        }
                    }
                    else
                    {
                        // Other methods send jsonBody unchanged as the request body.
                        request.AddParameter("application/json; charset=utf-8", jsonBody, ParameterType.RequestBody);
                    }
                }
                IRestResponse response = Client.RestClient.Execute(request);
                var content = response.Content.Trim();

                // Fails on a transport error, on an empty GET reply, or on content starting with
                // "<", such as an HTML page. Empty replies to POST, PUT or DELETE pass. The
                // exception text includes the raw server output.
                if (response.ErrorException != null || (string.IsNullOrWhiteSpace(content) && method == Method.GET) || content.StartsWith("<"))
                {
                    throw new Exception("Fehler in der Shopware API aufgetreten:\n" + response.ErrorMessage + "\n\n----- Ausgabe des Servers -----\n" + response.Content + "\n-----\n");
                }

                return response;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Execute to upload an image via binary
        /// </summary>
        /// <param name="resourceUrl"></param>
        /// <param name="uploadFilename"></param>
        /// <param name="uploadExtension"></param>
        /// <param name="method"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected string ExecuteUpload(string resourceUrl, string uploadFilename, string uploadExtension, Method method, string filePath)
        {
            try
            {
                // Unlike RunExecute, this uses Bearer authorization, sets no Content-Type header
                // and makes a single attempt with no throttle retry.
                var request = new RestRequest(resourceUrl, method)
                {
                    RequestFormat = DataFormat.None
                };
                request.AddHeader("Authorization", "Bearer " + Client.Token);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("cache-control", "no-cache");
                string contentType = "";

                // Only jpg and png map to a MIME type, case-insensitively; any other extension
                // leaves contentType empty.
                switch(uploadExtension.ToLower())
                {
                    case "jpg":
                        contentType = "image/jpeg";
                        break;
                    case "png":
                        contentType = "image/png";
                        break;
                }
                // adds the parameter that handles mime type (without '.')
                request.AddParameter("extension", uploadExtension, ParameterType.QueryString);

                // adds filename
                request.AddParameter("fileName", uploadFilename, ParameterType.QueryString);

                // adds binary image
                request.AddParameter(contentType, System.IO.File.ReadAllBytes(filePath), ParameterType.RequestBody);             
                 
                // The file is read whole into memory and sent as the raw body, and the reply
                // checks match those in RunExecute.
                IRestResponse response = Client.RestClient.Execute(request);
                var content = response.Content.Trim();

                if (response.ErrorException != null || (string.IsNullOrWhiteSpace(content) && method == Method.GET) || content.StartsWith("<"))
                {
                    throw new Exception("Fehler in der Shopware API aufgetreten:\n" + response.ErrorMessage + "\n\n----- Ausgabe des Servers -----\n" + response.Content + "\n-----\n");
                }

                // Returns the raw reply text; callers parse it themselves.
                return response.Content;
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("Execute(string resource, Method method, List<KeyValuePair<string, string>> parameters, string body): " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// The type parameter is named Type, which hides System.Type inside this method. Settings
        /// are built fresh on each call. JSON nulls are skipped so properties keep their initial
        /// values, and IgnoreUnexpectedArraysConverter is registered with the same contract
        /// resolver.
        /// </summary>
        protected Type ConvertResponseStringToObject<Type>(string responseString)
        {
            try
            {
                var contractResolver = new DefaultContractResolver();
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    ContractResolver = contractResolver,
                    Converters = { new IgnoreUnexpectedArraysConverter(contractResolver) }
                };

                return JsonConvert.DeserializeObject<Type>(responseString, settings);
            }
            catch (Exception ex)
            {
                brideTor.SimpleLog.Warning("ConvertResponseStringToObject<A>(string responseString): " + ex.Message);
                throw ex;
            }
        }
    }
}
