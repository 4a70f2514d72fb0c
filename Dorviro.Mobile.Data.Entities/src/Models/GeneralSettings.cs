/*
 * Holds the app-wide settings: currency, template and date format, renamed labels, feature flags,
 * theme values, consent letter texts, phone number limits and a list of country phone codes stored
 * as child rows. ValidateFields checks only the date format and returns either an error message or
 * an empty string. AutoUpdate and FrameTranslucid start true, and keep that value when incoming
 * JSON leaves them out.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class GeneralSettings : BaseModel
	{
        public int CurrencyId { get; set; }
        public int TemplateId { get; set; }
        public int DateFormat { get; set; }
        public string RenameTasteTo { get; set; }
        public string RenameAppearanceTo { get; set; }
        public string RenamePriceTo { get; set; }
        public string RenameBoxSizeTo { get; set; }
        public bool AmbassadorFlag { get; set; }
        public bool PlannedRouteFlag { get; set; }
        public bool BlockActivityDate { get; set; }
        public bool AgeVerification { get; set; }
        public string HealthWarningMessage { get; set; }
        public string TemplateCode { get; set; }
        public string CurrencyCode { get; set; }
        public int? TobaccoWarningImage { get; set; }
        public int TobaccoWarningPercent { get; set; }
        public bool AutoUpdate { get; set; } = true;
        public bool EnablePosInfoGather { get; set; }
        public bool IgnoreKeyVisual { get; set; }
        public bool Is3dEnabled { get; set; }
        public bool EnableFreeProducts { get; set; }
	    public string Theme { get; set; }
	    public string BackgroundColor { get; set; }
	    public string AccentColor { get; set; }
	    public string BackgroundImage { get; set; }

		public bool EnableConsentLetter { get; set; }
        public string RenameConsentLetterQuestion { get; set; } = null;

        public string CommentConsentLetterQuestion{ get; set; } = null;
        public string RenameMandatoryFieldTextTo { get; set; } = null;

        public bool EnableConsentLetterTermsCheck { get; set; }
        public string ConsentLetterTermsText { get; set; } = null;

        public bool FrameTranslucid { get; set; } = true;
        public bool EnableWarningTemplate { get; set; } = false;

        /// <summary>
        /// UseDropdownNumericIncetives is nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? UseDropdownNumericIncetives { get; set; }

        public string DropdownNumericIncetivesQuantities { get; set; }

        /// <summary>
        /// Both phone length limits are 0 when not given.
        /// </summary>
        public int PhoneNumberMaxLength { get; set; }
        public int PhoneNumberMinLength { get; set; }

        public string CountryPhoneCode { get; set; }

        /// <summary>
        /// With OneToMany and CascadeOperation.All, the WithChildren calls of SQLiteNetExtensions
        /// insert, read and delete the CountryPhoneCode rows along with the settings. The
        /// relationship attribute also makes plain SQLite-net calls skip this list, so it stays
        /// null after an ordinary read.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<CountryPhoneCode> CountryPhoneCodes { get; set; }

        /// <summary>
        /// Returns an empty string when DateFormat equals the US, UK or SO constant of
        /// Core.Models.DateFormat, and "Invalid Date Format" for any other value. An empty result
        /// therefore means the settings passed.
        /// </summary>
        public string ValidateFields()
        {
            string msg = string.Empty;

            if (DateFormat != Core.Models.DateFormat.US && DateFormat != Core.Models.DateFormat.UK && DateFormat != Core.Models.DateFormat.SO)
                msg += "Invalid Date Format";
                
            return msg;
        }
    }

    /// <summary>
    /// A child row of GeneralSettings with its own auto-increment key; it does not derive from
    /// BaseModel.
    /// </summary>
    public class CountryPhoneCode {

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        
        /// <summary>
        /// SettingsId holds the key of the owning GeneralSettings, which SQLiteNetExtensions sets
        /// when saving with children. It is nullable, so a code row can exist without an owner.
        /// </summary>
        [ForeignKey(typeof(GeneralSettings))]
        public int? SettingsId{ set; get; }
        
        public string CountryName { get; set; }

        public string CountryCode { get; set; }
    }
}
