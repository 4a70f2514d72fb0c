/*
 * Stores a brand with a code, a name and two flags, and compares brands by id.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Brand : BaseModel, IEquatable<Brand>
	{
        [Required]
        [Display(Name = "Code")]
        [StringLength(30, ErrorMessage = "Invalid text length")]
        public string Code { get; set; }

	    [Required]
	    [Display(Name = "Name")]
	    [StringLength(50, ErrorMessage = "Invalid text length")]
	    public string Name { get; set; }

        public bool Inactive { get; set; }
        public bool IsSOLVATIABrand { get; set; }
        /// <summary>
        /// Two brands are equal when their Id values match, whatever their code or name differ in;
        /// a null argument returns false rather than throwing.
        /// </summary>
        public bool Equals(Brand other)
        {
            if (other == null) return false;
            return (other.Id == this.Id);
        }
    }
}
