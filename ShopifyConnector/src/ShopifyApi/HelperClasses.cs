/*
 * Provides generic envelopes for list and single-item responses, plus Json.NET converters that
 * skip an array found where an object is expected. The generic converter applies to T and its
 * subtypes. The non-generic one applies to any non-primitive, non-string type that the given
 * resolver maps to an object contract. Both share the read-only logic of the abstract base.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopifyConnector.ShopifyApi
{
    public class BaseArrayResponse<TModel>
    {
        public List<TModel> data;
        public string errors;
        public int total;
    }

    public class BaseSingleResponse<TModel>
    {
        public TModel data;
        public string errors;
        public int total;
    }

    public class IgnoreUnexpectedArraysConverter<T> : IgnoreUnexpectedArraysConverterBase
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }
    }

    public class IgnoreUnexpectedArraysConverter : IgnoreUnexpectedArraysConverterBase
    {
        readonly IContractResolver resolver;

        public IgnoreUnexpectedArraysConverter(IContractResolver resolver)
        {
            // A resolver is required because CanConvert relies on it for every type check.
            this.resolver = resolver ?? throw new ArgumentNullException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Primitives and strings are rejected without asking the resolver.
            if (objectType.IsPrimitive || objectType == typeof(string))
                return false;
            return resolver.ResolveContract(objectType) is JsonObjectContract;
        }
    }

    /// <summary>
    /// Reads an object normally. An array found where an object is expected, as Shopify sends
    /// "[]" for an empty object, is skipped and leaves the existing value.
    /// </summary>
    public abstract class IgnoreUnexpectedArraysConverterBase : JsonConverter
    {
        /// <summary>
        /// Returning false makes the serializer write values normally, so WriteJson is never
        /// reached.
        /// </summary>
        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                reader.Skip();
                return existingValue;
            }
            // Scalar tokens, null included, are converted with a default serializer, so the
            // calling serializer's settings are not applied to them.
            if (reader.TokenType != JsonToken.StartObject)
                return JToken.Load(reader).ToObject(objectType);

            // Reusing existingValue lets Populate merge the JSON into an instance that already
            // exists; a new instance is created only when there is none.
            var value = existingValue ?? serializer.ContractResolver.ResolveContract(objectType).DefaultCreator();
            serializer.Populate(reader, value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
