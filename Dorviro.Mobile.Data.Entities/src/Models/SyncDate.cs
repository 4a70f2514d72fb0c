/*
 * One row per entity name holding a last-update timestamp. The name string is the primary key, so
 * each entity has at most one row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SQLite;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class SyncDate
    {
        [Key]
        [PrimaryKey]
        public string Entity
        {
            get;
            set;
        } 

        public DateTimeOffset LastUpdate 
        {
            get;
            set;
        } 
    }
}
