using System;
using System.Reflection;
using Dapper;
using brideTor.Models.Std;

namespace ShopifyConnector.SCTools
{
    /// <summary>
    /// Jeder Marktplatz hat seine eigene Matching-Tabelle, mit fünf Stellen numeriert: für den
    /// Marktplatz 42 ist das mpm.marktplaetze_matching_00042. Alle anderen Typen behalten die
    /// Tabelle ihres Table-Attributs.
    /// </summary>
    internal class SimpleCrudResolver : SimpleCRUD.ITableNameResolver
    {
        private readonly long idMarktplatz;

        public SimpleCrudResolver(long idMarktplatz)
        {
            this.idMarktplatz = idMarktplatz;
        }

        public string ResolveTableName(Type type)
        {
            if (type == typeof(MarktplatzMatching))
                return "mpm.marktplaetze_matching_" + idMarktplatz.ToString("00000");

            var table = type.GetCustomAttribute<TableAttribute>();
            return string.IsNullOrEmpty(table.Schema) ? table.Name : table.Schema + "." + table.Name;
        }
    }
}
