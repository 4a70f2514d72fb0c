/*
 * Describes one question on a configured page: the page value and configuration it belongs to, its
 * order, text and type id, its mandatory and read-only flags with their messages, and a visibility
 * condition. It also holds the answer values, slider value, options and phone settings.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class PageQuestion : BaseModel
    {
        public int PageValueId { get; set; }
        public int PageConfigurationId { get; set; }
        public string QuestionName { get; set; }
        public int QuestionOrder { get; set; }
        public string QuestionMandatoryMsgs { get; set; }
        public bool isMandatory { get; set; }
        public bool IsReadOnly { get; set; }
        public string QuestionVisibilityCondition { get; set; }
        public string QuestionText { get; set; }
        /// <summary>
        /// QuestionTypeId is nullable, so a question can exist without a type.
        /// </summary>
        public int? QuestionTypeId { get; set; }
        public string QuestionValue { get; set; }
        public string TextFieldValue { get; set; }
        public string Answer1 { get; set; }
        public string Answer2 { get; set; }
        public string Options { get; set; }
        /// <summary>
        /// SliderValue and both phone length limits start at 0 when not given.
        /// </summary>
        public int SliderValue { get; set; }
        public string CountryPhoneCode{get;set;}
        public int PhoneNumberMaxLength { get; set; }
        public int PhoneNumberMinLength { get; set; }
        public string Country { get; set; }
    }
}
