/*
 * Holds the settings for a set of configurable form fields. Most fields have a Selected flag that
 * switches them on and a label; pick lists and the four answer questions also keep their options
 * in one Values string. Fields 9 to 11 can be marked as phone numbers with minimum and maximum
 * lengths, and fields 9 to 12 can be marked mandatory. The class only stores these settings; no
 * logic reads them here.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
	public class ConfigurableFields : BaseModel
	{
	    /// <summary>
	    /// StringLength on these text settings is a DataAnnotations check: an over-long label fails
	    /// validation with "Invalid text length" rather than being trimmed.
	    /// </summary>
	    [StringLength(200, ErrorMessage = "Invalid text length")]
	    public string LabelFieldDatePicker { get; set; } 
	    /// <summary>
	    /// Required on a non-nullable bool never fails validation, since the property always has a
	    /// value and is false when unset.
	    /// </summary>
	    [Required]
	    public bool SelectedFieldDatePicker { get; set; }

	    [Required]
	    public bool SelectedFieldPickList { get; set; }
	    [StringLength(200, ErrorMessage = "Invalid text length")]
	    public string LabelPickList { get; set; }
	    /// <summary>
	    /// All pick-list options share one string of at most 200 characters; no separator is
	    /// defined in this class.
	    /// </summary>
	    [StringLength(200, ErrorMessage = "Invalid text length")]
	    public string ValuesPickList { get; set; }

	    [Required]
	    public bool SelectedYesNo { get; set; }
	    [StringLength(100, ErrorMessage = "Invalid text length")]
	    public string LabelYesNo { get; set; }
	    
        /// <summary>
        /// Five range labels, each at most 30 characters, are kept as text rather than numbers.
        /// </summary>
        [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string FirstRange { get; set; }
	    [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string SecondRange { get; set; }
	    [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string ThirdRange { get; set; }
	    [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string FourthRange { get; set; }
	    [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string FifthRange { get; set; }
	    /// <summary>
	    /// The start and end signature fields each have a flag and a label, and neither label has a
	    /// length limit.
	    /// </summary>
	    public bool SelectedSignatureFieldStart { get; set; }
	    public bool SelectedSignatureFieldEnd { get; set; }
        public string LabelSignatureFieldStart { get; set; }
	    public string LabelSignatureFieldEnd { get; set; }

        /// <summary>
        /// Fields 6 to 12 follow one pattern: a Selected flag switches the field on, and the string
        /// of the same number holds its text.
        /// </summary>
        public bool SelectedConfigurableField6 { get; set; }
        public string ConfigurableField6 { get; set; }
        public bool SelectedConfigurableField7 { get; set; }
        public string ConfigurableField7 { get; set; }
        public bool SelectedConfigurableField8 { get; set; }
        public string ConfigurableField8 { get; set; }
        public bool SelectedConfigurableField9 { get; set; }
        public string ConfigurableField9 { get; set; }
        public bool SelectedConfigurableField10 { get; set; }
        public string ConfigurableField10 { get; set; }
        public bool SelectedConfigurableField11 { get; set; }
        public string ConfigurableField11 { get; set; }
        public bool SelectedConfigurableField12 { get; set; }
        public string ConfigurableField12 { get; set; }

        /// <summary>
        /// The maximum phone lengths start at 12 and the minimums below start at 0. A phone field
        /// with no limits set therefore gets a range of 0 to 12 characters.
        /// </summary>
        public int MaxPhoneLengthConfigurableField9 { get; set; } = 12;
        public int MaxPhoneLengthConfigurableField10 { get; set; } = 12;
        public int MaxPhoneLengthConfigurableField11 { get; set; } = 12;

        /// <summary>
        /// Field 12 can be mandatory but has no phone flag or length limits, unlike fields 9 to 11.
        /// </summary>
        public bool MandatoryConfigurableField9 { get; set; }
        public bool MandatoryConfigurableField10 { get; set; }
        public bool MandatoryConfigurableField11 { get; set; }
        public bool MandatoryConfigurableField12 { get; set; }
        public bool IsConfigurableField9PhoneNumber { get; set; } 
        public bool IsConfigurableField10PhoneNumber { get; set; }
        public bool IsConfigurableField11PhoneNumber { get; set; }
        public int MinPhoneLengthConfigurableField9 { get; set; }
        public int MinPhoneLengthConfigurableField10 { get; set; }
        public int MinPhoneLengthConfigurableField11 { get; set; }
        /// <summary>
        /// Consumer frequency, best frequency, cooperate and placement each have a flag, a label
        /// and a Values string of up to 200 characters. Activity has a string property of the same
        /// name with an Answer suffix for each of them.
        /// </summary>
        public bool SelectedConsumerFrequency { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string LabelConsumerFrequency { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string ValuesConsumerFrequency { get; set; }

        public bool SelectedBestFrequency { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string LabelBestFrequency { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string ValuesBestFrequency { get; set; }

        public bool SelectedCooperate { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string LabelCooperate { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string ValuesCooperate { get; set; }

        public bool SelectedPlacement { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string LabelPlacement { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string ValuesPlacement { get; set; }

        /// <summary>
        /// The generic comment has only a flag and one text of up to 200 characters, with no values
        /// list.
        /// </summary>
        public bool SelectedGenericComment { get; set; }
        [StringLength(200, ErrorMessage = "Invalid text length")]
        public string GenericComment { get; set; }

        /// <summary>
        /// These three contact flags carry no label or length settings of their own.
        /// </summary>
        public bool SelectedContactName{ get; set; }


        public bool SelectedContactPhone{ get; set; }
        public bool SelectedContactObservations { get; set; }
    }
}
