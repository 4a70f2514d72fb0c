/*
 * Describes one activity type: its code and name, an optional validity window, feature flags,
 * nullable links by id to a questionary, product, agency, distribution channel, page configuration
 * and switching rule, and the theme, colours and image used to show it.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class ActivityType : BaseModel
    {

        /// <summary>
        /// FrameTranslucid starts true, so it stays true when incoming JSON leaves the key out.
        /// </summary>
        public bool FrameTranslucid { get; set; } = true;

        /// <summary>
        /// StringLength is a validation check: a Code longer than 30 characters fails with the
        /// given message but is not shortened.
        /// </summary>
        [Required]
	    [Display(Name = "Code")]
	    [StringLength(30, ErrorMessage = "Invalid text length")]
	    public string Code { get; set; } 

	    [Required]
	    [Display(Name = "Name")]
	    [StringLength(50, ErrorMessage = "Invalid text length")]
	    public string Name { get; set; }

        /// <summary>
        /// Both ends of the validity window are nullable, so either end may be left open.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public bool Inactive { get; set; }
        public bool SliderFlag { get; set; }
        public bool IncentiveFlag { get; set; }
        public bool RelevantRouteFlag { get; set; }
        public string IncentiveListCode { get; set; }
        public int? DynamicQuestionaryId { get; set; }
        public string DynamicQuestionaryDynamicQuestionaryCode { get; set; } 
        public int? ProductId { get; set; }
        public string DefaultProductName { get; set; }
        public int? AgencyId { get; set; }
        public string Theme { get; set; }
        public string BackgroundColor { get; set; }
        public string AccentColor { get; set; }
        public string ActivityImage { get; set; }
        /// <summary>
        /// The flag and the nullable channel id below are stored independently; nothing in this
        /// class ties one to the other.
        /// </summary>
        public bool UseDefaultDistributionChannel { get; set; }
        public int? DefaultDistributionChannelId { get; set; }
        public bool ShowStockTab { get; set; }
        public bool ShowContentTab { get; set; }
        public bool ShowAlterntiveBrand { get; set; }
        public int? PageConfigurationId { get; set; }
        public int? SwitchingRuleId { get; set; }
    }
}
