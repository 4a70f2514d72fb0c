/*
 * Question of a dynamic questionnaire: type, screen number, order within it and an optional
 * response-result flag, plus its list of values.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.Collections.Generic;
using SQLite;

namespace Dorviro.Mobile.Data.Entities.Models
{
  public class Question :BaseModel
    {
        public int DynamicQuestionaryId
        {
            get;
            set;
        }
        public int QuestionTypeId
        {
            get;
            set;
        }
        public string QuestionTypeName
        {
            get;
            set;
        }

        public int ScreenNo
        {
            get;
            set;
        }
        public int QuestionOrder
        {
            get;
            set;
        }
        public bool? IsResponseResult
        {
            get;
            set;
        }
      /// <summary>
      /// [Ignore] keeps this collection out of the SQLite table, so it is neither saved nor loaded
      /// with the question; its QuestionsValues rows link back through their QuestionId and must be
      /// filled in separately.
      /// </summary>
      [Ignore]
      public ICollection<QuestionsValues> QuestionsValues
        {
            get;
            set;
        }
    }
}
