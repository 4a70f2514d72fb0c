/*
 * Holds one customer account as a SQLite-net row: a number, code, name and address, optional
 * contact details, coordinates, and display names stored beside the agency, classification,
 * municipality and region ids.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using MaxLength = SQLite.MaxLengthAttribute;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Account : BaseModel
    {
        public int Number { get; set; }
        /// <summary>
        /// SQLite-net maps columns only from its own attributes, so Required is a DataAnnotations
        /// rule for a validator, not a NOT NULL column.
        /// </summary>
        [Required]
        public string Code { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string Address { get; set; }
        /// <summary>
        /// MaxLength is aliased to SQLite's attribute because DataAnnotations has a class of the
        /// same name; here it sets the declared column length in the table mapping.
        /// </summary>
        [MaxLength(10)]
        public string PostalCode { get; set; }
        public int? AgencyId { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public string ContactObservations { get; set; }
        public int? ClassificationId { get; set; }
        public string ClassificationName { get; set; }
        public bool Inactive { get; set; }

        /// <summary>
        /// Both coordinates are non-nullable, so an account without a position holds 0 for each.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int MunicipalityId { get; set; }
        public string MunicipalityName { get; set; }
        public string AgencyName { get; set; }
        public int? RegionId { get; set; }
        public string RegionName { get; set; }
    }
}
