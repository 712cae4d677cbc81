// Stand-in for the Dapper.SimpleCRUD package, which no registry here serves. It holds only the
// members this project calls and writes PostgreSQL SQL for them: tables and columns come from the
// attributes in brideTor/src/Dapper/Attributes.cs, read by their type names, and the SQL with
// its parameters is handed on to Dapper.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    public static class SimpleCRUD
    {
        public interface ITableNameResolver
        {
            string ResolveTableName(Type type);
        }

        private static ITableNameResolver tableNameResolver;

        public static void SetTableNameResolver(ITableNameResolver resolver)
        {
            tableNameResolver = resolver;
        }

        public static T Get<T>(this IDbConnection connection, object id)
        {
            var parameter = new DynamicParameters();
            parameter.Add("id", id);
            return connection.Query<T>(Select(typeof(T)) + " where " + Spalte(Schluessel(typeof(T))) + " = @id", parameter).FirstOrDefault();
        }

        /// <summary>
        /// Every property of whereConditions becomes "column = @property", joined with and. The
        /// column is that of the entity's property of the same name.
        /// </summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, object whereConditions)
        {
            var bedingungen = whereConditions.GetType().GetProperties()
                .Select(p => Spalte(typeof(T).GetProperty(p.Name) ?? p) + " = @" + p.Name).ToList();
            string where = bedingungen.Count > 0 ? " where " + string.Join(" and ", bedingungen) : "";
            return connection.Query<T>(Select(typeof(T)) + where, whereConditions);
        }

        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions, object parameters)
        {
            return connection.Query<T>(Select(typeof(T)) + " " + conditions, parameters);
        }

        /// <summary>
        /// Leaves out the key, ReadOnly(true), IgnoreInsert and NotMapped properties and returns the
        /// new key.
        /// </summary>
        public static int? Insert<TEntity>(this IDbConnection connection, TEntity entityToInsert, IDbTransaction transaction = null)
        {
            var key = Schluessel(typeof(TEntity));
            var eigenschaften = Gemappt(typeof(TEntity)).Where(p => p != key && !Hat(p, "IgnoreInsertAttribute")).ToList();
            string sql = "insert into " + Tabelle(typeof(TEntity)) + " (" + string.Join(", ", eigenschaften.Select(Spalte)) + ") values ("
                + string.Join(", ", eigenschaften.Select(p => "@" + p.Name)) + ") returning " + Spalte(key);
            object id = connection.ExecuteScalar(sql, entityToInsert, transaction);
            return id == null ? (int?)null : Convert.ToInt32(id);
        }

        public static int Update<TEntity>(this IDbConnection connection, TEntity entityToUpdate)
        {
            var key = Schluessel(typeof(TEntity));
            var eigenschaften = Gemappt(typeof(TEntity)).Where(p => p != key && !Hat(p, "IgnoreUpdateAttribute"));
            string sql = "update " + Tabelle(typeof(TEntity)) + " set " + string.Join(", ", eigenschaften.Select(p => Spalte(p) + " = @" + p.Name))
                + " where " + Spalte(key) + " = @" + key.Name;
            return connection.Execute(sql, entityToUpdate);
        }

        private static string Select(Type type)
        {
            var eigenschaften = type.GetProperties().Where(p => p.CanWrite && !Hat(p, "NotMappedAttribute") && !Hat(p, "IgnoreSelectAttribute"));
            return "select " + string.Join(", ", eigenschaften.Select(p => Spalte(p) + " as \"" + p.Name + "\"")) + " from " + Tabelle(type);
        }

        private static string Tabelle(Type type)
        {
            if (tableNameResolver != null) return tableNameResolver.ResolveTableName(type);
            var table = Attribut(type.GetCustomAttributes(true), "TableAttribute");
            if (table == null) return type.Name;
            var schema = Wert(table, "Schema");
            return (string.IsNullOrEmpty(schema as string) ? "" : schema + ".") + Wert(table, "Name");
        }

        private static string Spalte(PropertyInfo p)
        {
            var column = Attribut(p.GetCustomAttributes(true), "ColumnAttribute");
            return "\"" + (column != null ? Wert(column, "Name") : p.Name) + "\"";
        }

        private static PropertyInfo Schluessel(Type type)
        {
            return type.GetProperties().FirstOrDefault(p => Hat(p, "KeyAttribute")) ?? type.GetProperty("Id");
        }

        /// <summary>
        /// The properties written by insert and update before their own Ignore attributes apply.
        /// </summary>
        private static IEnumerable<PropertyInfo> Gemappt(Type type)
        {
            return type.GetProperties().Where(p => !Hat(p, "NotMappedAttribute")
                && !(Attribut(p.GetCustomAttributes(true), "ReadOnlyAttribute") is object r && (bool)Wert(r, "IsReadOnly")));
        }

        private static bool Hat(PropertyInfo p, string attributName)
        {
            return Attribut(p.GetCustomAttributes(true), attributName) != null;
        }

        private static object Attribut(object[] attribute, string name)
        {
            return attribute.FirstOrDefault(a => a.GetType().Name == name);
        }

        private static object Wert(object attribut, string eigenschaft)
        {
            return attribut.GetType().GetProperty(eigenschaft).GetValue(attribut);
        }
    }
}
