/*
 * Stores one interface text, identified by a screen name and key and a field key, with a text
 * type, a description and the value. Validation limits the keys and type to 60 characters and the
 * description and value to 100.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class InterfaceField : BaseModel
    {
	    [StringLength(60, ErrorMessage = "Invalid text length")]
	    public string ScreenName { get; set; }
	    [StringLength(60, ErrorMessage = "Invalid text length")]
	    public string ScreenKey { get; set; }
	    [StringLength(60, ErrorMessage = "Invalid text length")]
	    public string FieldKey { get; set; }
	    [StringLength(60, ErrorMessage = "Invalid text length")]
	    public string TextType { get; set; }
	    [StringLength(100, ErrorMessage = "Invalid text length")]
	    public string TextDescription { get; set; }
	    [StringLength(100, ErrorMessage = "Invalid text length")]
	    public string TextValue { get; set; }
    }
}
