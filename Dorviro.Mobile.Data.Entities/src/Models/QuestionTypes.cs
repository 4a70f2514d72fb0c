/*
 * Question type entity with a name, default text and description, plus three nullable flags; for
 * each flag null is a third state distinct from false.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
   public class QuestionTypes : BaseModel
    {
        public string Name
        {
            get;
            set;
        }
        public bool? IsDq
        {
            get;
            set;
        }
        public string DefaultText
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        public bool ? IsDuplicable
        {
            get;
            set;
        }
        public bool? IsNumeric
        {
            get;
            set;
        }
    }
}
