/*
 * Declares the Criteria enum in the global namespace, outside the models namespace, with members
 * numbered from 0 in declared order. Declares the ProductCriteria entity, which ties a proposed
 * product and an activity type to a highest criterion and three texts.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

public enum Criteria
{
    Taste,
    Price,
    Appeareance,
    BoxSize
}

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class ProductCriteria : BaseModel
    {
        public int ProposedProductId {
            get;
            set;
        }

        public string ProposedProductName {
            get;
            set;
        }

        public int? ActivityTypeId {
            get;
            set;
        }

        public string ActivityTypeCode {
            get;
            set;
        }

        /// <summary>
        /// Kept as free text rather than as the Criteria enum, so nothing here limits it to that
        /// enum's member names.
        /// </summary>
        public string HighestCriteria {
            get;
            set;
        }

        public string TextAboveCriteria {
            get;
            set;
        }

        public string TextMiddleCriteria {
            get;
            set;
        }

        public string TextDownCriteria {
            get;
            set;
        }
    }
}
