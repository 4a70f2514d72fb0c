/*
 * Sub-brand entity with code, name, ordering number, parent brand id and name, an inactive flag
 * and two optional content ids. It declares IEquatable comparison by Id, which differs from
 * Product: only the typed overload is provided here, and Equals(object) and GetHashCode keep their
 * object defaults.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SQLite;
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLiteNetExtensions.Attributes;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class SubBrand : BaseModel,IEquatable<SubBrand>
    {
        #region ### TABLES ###

        public string Code {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public int StockOrderNumber {
            get;
            set;
        }

        public int BrandId {
            get;
            set;
        }

        public string BrandName {
            get;
            set;
        }

        public bool Inactive {
            get;
            set;
        }

        #endregion
        public int? ContentTobaccoId {
            get;
            set;
        }

        public int? ContentImageGalleryId {
            get;
            set;
        }
        /// <summary>
        /// Two sub-brands with the same Id compare equal only through this overload. A call through
        /// object, or a hash lookup, still goes by reference, so a HashSet can hold two instances
        /// with the same Id.
        /// </summary>
        public bool Equals(SubBrand other)
        {
            if (other == null)
                return false;
            else
                return (other.Id == this.Id);
        }
    }
}
