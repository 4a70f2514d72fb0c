/*
 * Defines an account classification entry, extending BaseModel, with a required Name and an
 * optional Description.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using MaxLength = SQLite.MaxLengthAttribute;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class AccountClassification : BaseModel
    {
        /// <summary>
        /// Name is Required and limited to 127 characters.
        /// </summary>
        [Required]
        [MaxLength(127)]
        public string Name { get; set; }
        /// <summary>
        /// Description has neither Required nor MaxLength, unlike Name.
        /// </summary>
        public string Description { get; set; }
    }
}
