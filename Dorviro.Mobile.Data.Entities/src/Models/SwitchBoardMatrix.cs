/*
 * One switching-rule row. For a current product it gives the proposed product and, optionally,
 * per-criterion products for appearance, taste, price and box size, plus an alternative. The rule
 * is narrowed by activity type, gender, age and region. Current and proposed ids are plain ints;
 * the other ids and filters are nullable, so null marks an unset value.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class SwitchBoardMatrix : BaseModel
    {
        public int? SwitchingRuleId {
            get;
            set;
        }

        /// <summary>
        /// As non-nullable ints these read 0 when unset, unlike the nullable criterion products
        /// below.
        /// </summary>
        public int CurrentProductId {
            get;
            set;
        }

        public int ProposedProductId {
            get;
            set;
        }

        public int? AppearanceProductId {
            get;
            set;
        }

        public int? TasteProductId {
            get;
            set;
        }

        public int? PriceProductId {
            get;
            set;
        }

        public int? BoxSizeProductId {
            get;
            set;
        }

        public int? ActivityTypeId {
            get;
            set;
        }

        public int? AlternativeProductId {
            get;
            set;
        }

        public string ActivityTypeCode {
            get;
            set;
        }

        /// <summary>
        /// Names are copied beside the ids only for current, proposed, appearance and alternative
        /// products; taste, price and box-size choices carry ids without names.
        /// </summary>
        public string CurrentProductName {
            get;
            set;
        }

        public string ProposedProductName {
            get;
            set;
        }

        public string AppearanceProductName {
            get;
            set;
        }

        public string AlternativeProductName {
            get;
            set;
        }

        /// <summary>
        /// Gender is text here while Survey also has a Gender enum, so comparing the two needs a
        /// conversion on one side.
        /// </summary>
        public string Gender {
            get;
            set;
        }

        public int? Age {
            get;
            set;
        }

        public int? RegionId {
            get;
            set;
        }

        public string RegionName {
            get;
            set;
        }
    }
}
