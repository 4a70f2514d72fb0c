/*
 * Stores a municipality with only a required name beyond the base model.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Municipality : BaseModel
    {
        [Required]
        public string Name { get; set; }
    }
}
