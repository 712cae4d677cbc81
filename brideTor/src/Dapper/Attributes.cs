/*
 * Declares the attributes that mark entity classes with a table name and optional schema, and mark
 * properties with a column name, key, required, editable, read-only, not-mapped or per-operation
 * ignore flags. They only carry data, and the mapping code reads them by reflection.
 * AttributeUsage limits TableAttribute to classes and all the others to properties.
 */
#region NameSpaces
using System;
#endregion
namespace Dapper
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        /// <summary>
        /// The table name is required. Schema is set through a named argument, e.g.
        /// [Table("benutzer", Schema = "y42")], and stays null otherwise.
        /// </summary>
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; private set; }
        public string Schema { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string columnName)
        {
            Name = columnName;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Carries no data; the attribute being present is the whole signal, as with the other
    /// parameterless markers below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotMappedAttribute : Attribute
    {
        public NotMappedAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
        public RequiredAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EditableAttribute : Attribute
    {
        /// <summary>
        /// Both [Editable(true)] and [Editable(false)] are possible, so a reader must check
        /// AllowEdit, not just whether the attribute is present.
        /// </summary>
        public EditableAttribute(bool iseditable)
        {
            AllowEdit = iseditable;
        }

        public bool AllowEdit { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ReadOnlyAttribute : Attribute
    {
        /// <summary>
        /// As with EditableAttribute, the flag value and not the attribute's presence decides
        /// read-only status.
        /// </summary>
        public ReadOnlyAttribute(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreSelectAttribute : Attribute
    {
        public IgnoreSelectAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreInsertAttribute : Attribute
    {
        public IgnoreInsertAttribute() { }
    }
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreUpdateAttribute : Attribute
    {
        public IgnoreUpdateAttribute() { }
    }
}
