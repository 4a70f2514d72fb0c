/*
 * Stores a rule that ties an incentive to an optional sub-brand, brand or product, with a minimum
 * purchase and three quantities. ForceQty is a flag that forces the quantity.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class IncentiveRule : BaseModel
	{
		[Required]
		public int IncentiveId { get; set; }
	    public string IncentiveType { get; set; }

        public int? SubBrandId { get; set; }
        public virtual string SubBrandName { get; set; }

        public int? BrandId { get; set; }
        public virtual string BrandName { get; set; }

        public int? ProductId { get; set; }
        public virtual string ProductName { get; set; }

		/// <summary>
		/// Required on these non-nullable ints and on the bool below never fails validation,
		/// because an unset value is 0 or false.
		/// </summary>
		[Required]
		public int MinPurchasedQty { get; set; }

		[Required]
		public int TotalQty { get; set; }

		[Required]
		public int ExistingQty { get; set; }

		[Required]
		public int ProposedQty { get; set; }

		[Required]
		public bool ForceQty { get; set; }
	}
}
