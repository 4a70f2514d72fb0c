/*
 * Stores a distribution channel that has only a required name, which validation limits to 50
 * characters.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class DistributionChannels : BaseModel
    {
	    [Required]
	    [Display(Name = "Name")]
	    [StringLength(50, ErrorMessage = "Invalid text length")]
	    public string Name { get; set; }
    }
}
