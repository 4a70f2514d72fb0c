/*
 * Records whether a product was out of stock in an activity; unlike BaseModel it has no update
 * time or delete flag.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class StockAnalysis
    {
        /// <summary>
        /// Without AutoIncrement the caller supplies Id, and a repeated value violates the
        /// primary-key and unique constraints.
        /// </summary>
        [PrimaryKey, Unique]
        [Key]
        public int Id { get; set; }

        public int ActivityId { get; set; }

        public int ProductId { get; set; }

        public bool OutOfStock { get; set; }
    }
}
