/*
 * Stores an incentive with a required code of at most 60 characters, a name whose SQLite column
 * length is 127, and an integer Kind.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using MaxLength = SQLite.MaxLengthAttribute;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Incentive : BaseModel
	{
        [Required]
        [Display(Name = "Code")]
        [StringLength(60, ErrorMessage = "Invalid text length")]
        public string Code { get; set; }

        [Required]
        [MaxLength(127)]
        public string IncentiveName { get; set; }

        [Required]
        public int Kind { get; set; }
	}
}
