/*
 * Survey session entity holding everything gathered during one survey of an activity: current and
 * proposed products, demographics, slider scores, purchases, up to five incentives, comments,
 * export state, twelve configurable answers, consent, questionnaire answers, start and end
 * coordinates and contact details. Most members are flat columns. Product, activity and incentive
 * objects are ignored by both SQLite and JSON, so only their ids are stored or sent. SurveyLogs is
 * the single member marked as a SQLiteNetExtensions relationship. The inherited Clone is shallow,
 * so a copy shares the SurveyLogs and QuestionsAnswers lists with the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
	public class Survey : BaseModel
	{
		#region ### SESSION ###

		public string SurveyCode
		{
			get;
			set;
		}

        /// <summary>
        /// Three current products are kept as ids, but only one CurrentProduct object property
        /// exists below; the second and third live as ids only.
        /// </summary>
        public int? CurrentProductId
        {
            get;
            set;
        }

        public int? CurrentProduct2Id
        {
            get;
            set;
        }

        public int? CurrentProduct3Id
        {
            get;
            set;
        }

        /// <summary>
        /// The suffix follows Id here (ProposedProductId2) but precedes it for CurrentProduct2Id
        /// and Brand2Id, which matters when matching columns or JSON keys by name.
        /// </summary>
        public int? ProposedProductId
        {
            get;
            set;
        }

        public int? ProposedProductId2
        {
            get;
            set;
        }

        public int? ProposedProductId3
        {
            get;
            set;
        }

        public int? InitialProposedProductId {
            get;
            set;
        }

        public int? IncentiveId {
            get;
            set;
        }

        public int? BrandId
        {
            get;
            set;
        }

        public int? Brand2Id
        {
            get;
            set;
        }

        public int? Brand3Id
        {
            get;
            set;
        }

        public int ActivityId {
            get;
            set;
        }

        /// <summary>
        /// Stored in the local table but never serialized, so it does not travel with the JSON form
        /// of a survey.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool Unfinished {
            get;
            set;
        }

        public Guid SurveyGuid {
            get;
            set;
        }

        /// <summary>
        /// Neither a column nor serialized: after a load or deserialization it stays null until
        /// code attaches the activity matching ActivityId.
        /// </summary>
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public virtual Activity Activity {
            get;
            set;
        }

        #endregion

        #region --- DEMOGRAPHIC ---

        /// <summary>
        /// Free-text gender, separate from the SwitchBoardGender enum below; nothing in this class
        /// keeps the two in step.
        /// </summary>
        public string Gender {
            get;
            set;
        }

        /// <summary>
        /// sqlite-net and Newtonsoft both write this enum as its integer (Man 0, Woman 1) by
        /// default, so a survey that was never assigned one reads as Man.
        /// </summary>
        public Gender SwitchBoardGender {
            get;
            set;
        }

        public int AgeGroup {
            get;
            set;
        }

        public bool Smoker {
            get;
            set;
        }

        #endregion

		#region ### SCREEN SWITCH ###

        /// <summary>
        /// The four slider scores are named after Criteria's Taste, Price, Appeareance and BoxSize;
        /// as plain ints they read 0 when unset.
        /// </summary>
        public int SliderTasteValue
        {
            get;
            set;
        }

        public int SliderPriceValue
        {
            get;
            set;
        }

        public int SliderAppearanceValue
        {
            get;
            set;
        }

        public int SliderBoxSize
        {
            get;
            set;
        }

        #endregion

		#region ### STICK PRODUCT ###


        /// <summary>
        /// Navigation objects for the product ids above, ignored by SQLite and JSON; they are null
        /// after loading until resolved from the ids, and setting one does not change its id.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Product CurrentProduct
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Product ProposedProduct
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Product ProposedProduct2
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Product ProposedProduct3
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Product InitialProposedProduct {
            get;
            set;
        }

        #endregion

        #region ### UPDATE STOCK ###

        /// <summary>
        /// ProductPurchased is its own flag, not derived from the three quantities, which are plain
        /// ints reading 0 when unset.
        /// </summary>
        public bool ProductPurchased
        {
            get;
            set;
        }

        public int ProductQuantity
        {
            get;
            set;
        }

        public int ProductQuantity2
        {
            get;
            set;
        }

        public int ProductQuantity3
        {
            get;
            set;
        }

        #endregion

        #region ### GIVEAWAY ###

        /// <summary>
        /// HasIncentive is set independently of IncentiveId and of the ignored Incentive object
        /// below.
        /// </summary>
        public bool HasIncentive
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonIgnore]
        [SQLite.Ignore]
        public virtual Incentive Incentive
        {
            get;
            set;
        }

        /// <summary>
        /// Five incentive slots are flattened into numbered columns of quantity, id, code and name
        /// each, so another slot would need four more properties in the same pattern.
        /// </summary>
        public int Incentive1Quantity {
            get;
            set;
        }

        public int? Incentive1Id {
            get;
            set;
        }

        public string Incentive1Code {
            get;
            set;
        }

        public string Incentive1Name {
            get;
            set;
        }

        public int Incentive2Quantity {
            get;
            set;
        }

        public int? Incentive2Id {
            get;
            set;
        }

        public string Incentive2Code {
            get;
            set;
        }

        public string Incentive2Name {
            get;
            set;
        }

        public int Incentive3Quantity {
            get;
            set;
        }

        public int? Incentive3Id {
            get;
            set;
        }

        public string Incentive3Code {
            get;
            set;
        }

        public string Incentive3Name {
            get;
            set;
        }

        public int Incentive4Quantity {
            get;
            set;
        }

        public int? Incentive4Id {
            get;
            set;
        }

        public string Incentive4Code {
            get;
            set;
        }

        public string Incentive4Name {
            get;
            set;
        }

        public int Incentive5Quantity {
            get;
            set;
        }

        public int? Incentive5Id {
            get;
            set;
        }

        public string Incentive5Code {
            get;
            set;
        }

        public string Incentive5Name {
            get;
            set;
        }

        /// <summary>
        /// IncentiveQuantity stands apart from the five per-slot quantities; nothing here sums them
        /// into it.
        /// </summary>
        public int IncentiveQuantity
        {
            get;
            set;
        }

        #endregion

        #region ### COMMENT ###

        public string Comment {
            get;
            set;
        }

        public DateTimeOffset RealDateTimeActivity {
			get;
			set;
		}

		#endregion

		#region ### REPORT ###

		/// <summary>
		/// DataAlreadyExported, LastExportedDate and IsUploaded are set independently.
		/// LastExportedDate is not nullable, so a never-exported survey holds
		/// default(DateTimeOffset) there.
		/// </summary>
		public bool DataAlreadyExported {
			get;
			set;
		}

        public DateTimeOffset LastExportedDate {
            get;
            set;
        }

        public string DefaultTitle {
			get;
			set;
		}

		public string LocalLangTitle {
			get;
			set;
		}

		#endregion

		#region ### CONFIGURABLE FIELD ### 

		/// <summary>
		/// Only the first configurable answer is typed, as a nullable DateTimeOffset; the other
		/// eleven are strings, so numbers or choices they hold stay as text.
		/// </summary>
		public DateTimeOffset? ConfigurableField1Answer {
			get;
			set;
		}

		public string ConfigurableField2Answer {
			get;
			set;
		}

		public string ConfigurableField3Answer {
			get;
			set;
		}

		public string ConfigurableField4Answer {
			get;
			set;
		}

		public string ConfigurableField5Answer {
			get;
			set;
		}

		public string ConfigurableField6Answer {
			get;
			set;
		}

		public string ConfigurableField7Answer {
			get;
			set;
		}

		public string ConfigurableField8Answer {
			get;
			set;
		}

		public string ConfigurableField9Answer {
			get;
			set;
		}

		public string ConfigurableField10Answer {
			get;
			set;
		}

		public string ConfigurableField11Answer {
			get;
			set;
		}

        public string ConfigurableField12Answer
        {
            get;
            set;
        }

		#endregion

		#region ### CONSENT LETTER ###

		/// <summary>
		/// ConsentLetter is a separate flag from the Consent member among the contact fields
		/// further down.
		/// </summary>
		public bool ConsentLetter {
			get;
			set;
		}

        #endregion

        #region ### QUESTIONNAIRE ###
        /// <summary>
        /// Ignored by SQLite but not by JSON: the list is serialized with the survey yet never
        /// stored as a column, while QuestionAnswer rows carry their own SurveyId.
        /// </summary>
        [SQLite.Ignore]
        public virtual List<QuestionAnswer> QuestionsAnswers
        {
            get;
            set;
        }

        #endregion


        #region ### GEOLOCALISATION ###


        /// <summary>
        /// Plain doubles, so an unrecorded position reads as 0 rather than null.
        /// </summary>
        public double Start_Latitude
        {
            get;
            set;
        }

        public double Start_Longitude
        {
            get;
            set;
        }
        public double End_Latitude
        {
            get;
            set;
        }

        public double End_Longitude
        {
            get;
            set;
        }
        #endregion

        public int? DefaultDistributionChannelId
        {
            get;
            set;
        }

        #region ### ALTERNATIVE BRAND

        public string DefaultDistributionChannelName
        {
            get;
            set;
        }

        public int ?AlternativeBrandId
        {
            get;
            set;
        }

        public string AlternativeBrandName
        {
            get;
            set;
        }

        public bool IsUploaded
        {
            get;
            set;
        }

        #endregion

        #region ### SURVEY LOG ###

        /// <summary>
        /// The relationship attribute keeps this list out of the survey's columns; rows live in the
        /// SurveyLog table, matched by SurveyLog.SurveyId. Cascade All takes effect only through
        /// the extension's WithChildren calls, such as InsertWithChildren or GetWithChildren. Plain
        /// Insert or Get leave the logs untouched.
        /// </summary>
        [SQLiteNetExtensions.Attributes.OneToMany(CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
        public List<SurveyLog> SurveyLogs
        {
            get;
            set;
        }

        #endregion
        /// <summary>
        /// The contact and address fields are ordinary string columns and are serialized with the
        /// survey.
        /// </summary>
        public string FirstName
        {
            get;
            set;
        }
        public string LastName
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }

        public string PhoneNumber
        {
            get;
            set;
        }

        public string PhoneCode
        {
            get;
            set;
        }

        public bool Consent
        {
            get;
            set;
        }

        public string AddressFirstLine
        {
            get;
            set;
        }

        public string AddressCity
        {
            get;
            set;
        }

        public string AddressZipCode
        {
            get;
            set;
        }

        public string AddressCountry
        {
            get;
            set;
        }

    }

    public enum Gender : int
    {
        Man,
        Woman
    }
}
