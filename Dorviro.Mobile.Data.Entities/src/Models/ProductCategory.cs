/*
 * Product category entity with a required name, a description and a Selected flag. Its length
 * limits use SQLite's MaxLength through an alias, so they size the table columns rather than drive
 * annotation validation.
 */
using System.ComponentModel.DataAnnotations;
using SQLite;
using MaxLength = SQLite.MaxLengthAttribute;
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class ProductCategory : BaseModel
    {
        [Required]
        [MaxLength(60)]
        public string Name {
            get;
            set;
        }

        public bool Selected {
            get;
            set;
        }

        [MaxLength(100)]
        public string Description {
            get;
            set;
        }
    }
}
