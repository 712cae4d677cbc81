/*
 * Holds a resource's metafields, each one kept as loose name-value pairs.
 */
using System.Collections.Generic;

namespace ShopifyConnector.ShopifyApi.Models.MetaField
{
    /// <summary>
    /// Antwort von {resource}/{id}/metafields.json.
    /// </summary>
    public class MetaField
    {
        public List<Dictionary<string, object>> metafields { get; set; }
    }
}
