/*
 * Stores one answer as text against a survey, pointing at a question or a page question; both
 * links are nullable, and SurveyId is a plain integer.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class QuestionAnswer : BaseModel
    {
        public int ?QuestionId
        {
            get;
            set;
        }

        public int ?PageQuestionId
        {
            get;
            set;
        }

        public string AnswerValue
        {
            get;
            set;
        }

        public int SurveyId
        {
            get;
            set;
        }
    }
}
