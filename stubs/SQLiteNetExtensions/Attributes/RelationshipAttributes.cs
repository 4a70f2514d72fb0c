// Stand-in for SQLiteNetExtensions' relationship attributes (assembly SQLiteNetExtensions): only what the
// entities of this app use. The extension methods that follow these attributes live beside them.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>
    /// Marks a list property whose items are rows of another table pointing back with a ForeignKey.
    /// The property itself is not a column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// Marks the column that holds the primary key of the parent row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public Type ForeignType { get; }

        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }
    }
}
