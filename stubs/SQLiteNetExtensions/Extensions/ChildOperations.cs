// Stand-in for SQLiteNetExtensions' relationship work (assembly SQLiteNetExtensions): OneToMany children
// read, written and cascade-deleted over sqlite-net-pcl, behind the async calls SqliteRepository makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// The children of a OneToMany list are the rows of the list's item type whose
    /// [ForeignKey(typeof(Parent))] column holds the parent's primary key.
    /// </summary>
    internal static class ChildOperations
    {
        public static void GetChildren(SQLiteConnection db, object element, bool recursive)
        {
            // Every OneToMany list is read (any flags include None).
            foreach (var relation in Relations(element.GetType(), CascadeOperation.None))
            {
                var children = (IList)Activator.CreateInstance(relation.PropertyType);
                foreach (var child in QueryChildren(db, element, relation))
                {
                    // Grandchildren are loaded only on a recursive read through a CascadeRead list.
                    if (recursive && relation.GetCustomAttribute<OneToManyAttribute>().CascadeOperations.HasFlag(CascadeOperation.CascadeRead))
                    {
                        GetChildren(db, child, true);
                    }
                    children.Add(child);
                }
                relation.SetValue(element, children);
            }
        }

        public static void InsertOrReplace(SQLiteConnection db, object element)
        {
            var primaryKey = db.GetMapping(element.GetType()).PK;
            // A new row with an AutoIncrement key of 0 gets its key from the database.
            if (primaryKey.IsAutoInc && Convert.ToInt64(primaryKey.GetValue(element)) == 0)
            {
                db.Insert(element);
            }
            else
            {
                db.InsertOrReplace(element);
            }

            foreach (var relation in Relations(element.GetType(), CascadeOperation.CascadeInsert))
            {
                // A null list was not loaded, so the stored children are left as they are.
                var children = (IEnumerable)relation.GetValue(element);
                if (children == null)
                {
                    continue;
                }

                var mapping = db.GetMapping(relation.PropertyType.GetGenericArguments()[0]);
                var foreignKey = ForeignKey(mapping, element.GetType());
                // Rows no longer in the list are unlinked from the parent, not deleted.
                db.Execute($"update \"{mapping.TableName}\" set \"{foreignKey.Name}\" = null where \"{foreignKey.Name}\" = ?", primaryKey.GetValue(element));
                foreach (var child in children)
                {
                    foreignKey.SetValue(child, primaryKey.GetValue(element));
                    InsertOrReplace(db, child);
                }
            }
        }

        public static void Delete(SQLiteConnection db, object element, bool recursive)
        {
            if (recursive)
            {
                foreach (var relation in Relations(element.GetType(), CascadeOperation.CascadeDelete))
                {
                    foreach (var child in QueryChildren(db, element, relation))
                    {
                        Delete(db, child, true);
                    }
                }
            }
            db.Delete(element);
        }

        private static IEnumerable<PropertyInfo> Relations(Type type, CascadeOperation cascade)
        {
            return type.GetProperties().Where(p => p.GetCustomAttribute<OneToManyAttribute>()?.CascadeOperations.HasFlag(cascade) == true);
        }

        private static TableMapping.Column ForeignKey(TableMapping mapping, Type parentType)
        {
            var property = mapping.MappedType.GetProperties().First(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == parentType);
            return mapping.FindColumnWithPropertyName(property.Name);
        }

        private static List<object> QueryChildren(SQLiteConnection db, object element, PropertyInfo relation)
        {
            var mapping = db.GetMapping(relation.PropertyType.GetGenericArguments()[0]);
            var foreignKey = ForeignKey(mapping, element.GetType());
            return db.Query(mapping, $"select * from \"{mapping.TableName}\" where \"{foreignKey.Name}\" = ?", db.GetMapping(element.GetType()).PK.GetValue(element));
        }
    }
}
