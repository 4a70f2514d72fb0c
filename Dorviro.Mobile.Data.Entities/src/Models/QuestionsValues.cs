/*
 * One value row of a question, linked by QuestionId, with text for the value, a text field, two
 * answers and options, plus a slider number and two optional response links.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
  public class QuestionsValues : BaseModel
    {
        public int QuestionId
        {
            get; set;
        }
        public string QuestionValue
        {
            get;
            set;

        }
        public string TextFieldValue
        {
            get;
            set;
        }
        public string Answer1
        {
            get;
            set;
        }
        public string Answer2
        {
            get;
            set;
        }
        public string Options
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the nullable ResponseQuestion fields, SliderValue is a plain int, so an unset
        /// slider reads as 0 and can't be told apart from a real 0.
        /// </summary>
        public int SliderValue
        {
            get;
            set;
        }
        public int ? ResponseQuestion1
        {
            get;
            set;
        }
        public int? ResponseQuestion2
        {
            get;
            set;
        }
    }
}
