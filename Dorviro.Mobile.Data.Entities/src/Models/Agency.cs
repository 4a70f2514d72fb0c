/*
 * Stores an agency with a required name and free-text observations.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Agency : BaseModel
    {        
        [Required]
        public string Name { get; set; }
        public string Observations { get; set; }
    }
}
