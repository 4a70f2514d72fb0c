/*
 * Product entity stored in SQLite and validated through data annotations. The first region holds
 * its own columns: links to a sub-brand and a category, nullable ids of nine content items, code
 * and names, three float readings, a price string and an ordering number. The second region holds
 * display names for most of those links. Identity is the inherited Id alone: both Equals overloads
 * and GetHashCode use it, so two instances with the same Id act as one item in sets and
 * dictionaries.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Product : BaseModel, IEquatable<Product>
    {
        #region ### TABLES ###

        public string ProductId
        {
            get;
            set;
        }

        [Required]
        public int SubBrandId
        {
            get;
            set;
        }

        [Required]
        public int ProductCategoryId
        {
            get;
            set;
        }

        /// <summary>
        /// Each Content*Id is nullable, so "no content of this kind attached" is null and stays
        /// distinct from an id of 0.
        /// </summary>
        public int? ContentStockScreenId
        {
            get;
            set;
        }

        public int? ContentProductScreenId
        {
            get;
            set;
        }

        public int? ContentScreen3dId
        {
            get;
            set;
        }

        public int? ContentTextureImageId
        {
            get;
            set;
        }

        public int? ContentCigaretteAnimationId
        {
            get;
            set;
        }

        public int? ContentModel3dId
        {
            get;
            set;
        }

        public int? ContentKeyVisualId
        {
            get;
            set;
        }

        public int? ContentBrandHistoryId
        {
            get;
            set;
        }

        public int? ContentProductVideoId
        {
            get;
            set;
        }

        /// <summary>
        /// Required, Display and StringLength are data-annotation checks for a validator;
        /// sqlite-net does not read them, so the column itself accepts text of any length.
        /// </summary>
        [Required]
        [Display(Name = "Code")]
        [StringLength(30, ErrorMessage = "Invalid text length")]
        public string Code
        {
            get;
            set;
        }

        [Required]
        [Display(Name = "Name")]
        [StringLength(60, ErrorMessage = "Invalid text length")]
        public string Name
        {
            get;
            set;
        }

        public bool IsSOLVATIAProduct
        {
            get;
            set;
        }

        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string SecondProductName
        {
            get;
            set;
        }

        public float Tar
        {
            get;
            set;
        }

        public float Nicotine
        {
            get;
            set;
        }

        public float CarbonMonoxide
        {
            get;
            set;
        }

        /// <summary>
        /// RegularExpressionAttribute requires the match to span the whole string. "4", "4.6" and
        /// "4.65" pass, while "4.655" and "4,65" fail. Null or empty passes, since the pattern
        /// check skips those.
        /// </summary>
        [StringLength(30, ErrorMessage = "Invalid text length")]
        [RegularExpression("[0-9]+(\\.[0-9][0-9]?)?", ErrorMessage = "Price format value (like 4.65, 5.05…)")]
        public string Price
        {
            get;
            set;
        }

        /// <summary>
        /// The attribute tests the number's text, so null passes and -3 fails because of its minus
        /// sign.
        /// </summary>
        [RegularExpression("^[0-9]+$", ErrorMessage = "Value should be Number")]
        public int? StockOrderNumber
        {
            get;
            set;
        }

        public bool Inactive
        {
            get;
            set;
        }

        #endregion

        #region ### EXTENDED FIELDS ###

        /// <summary>
        /// These name fields carry no [Ignore], so sqlite-net maps them as ordinary columns
        /// alongside the ids they describe; nothing here keeps a name in step with its id.
        /// </summary>
        [StringLength(60, ErrorMessage = "Invalid text length")]
        public string SubBrandName
        {
            get;
            set;
        }

        public string ProductCategoryName
        {
            get;
            set;
        }

        public string StockScreenName
        {
            get;
            set;
        }

        public string ProductScreenName
        {
            get;
            set;
        }

        public string TextureImageName
        {
            get;
            set;
        }

        public string Model3DName
        {
            get;
            set;
        }

        public string CigaretteAnimationName
        {
            get;
            set;
        }

        public string KeyVisualName
        {
            get;
            set;
        }

        public string BrandHistoryName
        {
            get;
            set;
        }

        public string ProductVideoName
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// A non-Product argument falls back to object's reference equality, so comparing with null
        /// or another type gives false. Two products compare equal whenever their Ids match,
        /// including two unsaved ones that both still hold 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            var p = obj as Product;
            if (p == null)
            {
                return base.Equals(obj);
            }
            return p.Id == Id;
        }

        /// <summary>
        /// Returning Id keeps hashing consistent with Equals. Id must not change while the product
        /// sits in a hash-based collection, or lookups will miss it.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }

        /// <summary>
        /// Typed overload used by IEquatable-aware collections; it gives the same Id-based answer
        /// as Equals(object).
        /// </summary>
        public bool Equals(Product other)
        {
            return other != null && (Id == other.Id);
        }
    }
}
