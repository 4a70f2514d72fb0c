/*
 * Stores a content item with a required name, its category id and name, and the URLs of the item
 * and its thumbnail.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Content : BaseModel
    {
	    [Required]
	    public string Name { get; set; }

	    public int CategoryId { get; set; }
	    public string CategoryName { get; set; }
	    public string Url { get; set; }
	    public string ThumbnailUrl { get; set; }
    }
}
