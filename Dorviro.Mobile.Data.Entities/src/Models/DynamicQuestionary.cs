/*
 * Stores a questionary under a required code of at most 60 characters. QuestionsCount is a stored
 * number kept apart from the Questions list, which SQLite-net does not map.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class DynamicQuestionary : BaseModel
    {
	    [Required]
	    [StringLength(60, ErrorMessage = "Invalid text length")]
	    public string DynamicQuestionaryCode { get; set; }

	    public int QuestionsCount { get; set; } 

        [Ignore]
	    public ICollection<Question> Questions { get; set; }

    }
}
