/*
 * One timestamped action text for a survey. The key auto-increments on insert, and SurveyId is the
 * foreign key SQLiteNetExtensions uses to fill Survey.SurveyLogs; a null SurveyId ties the row to
 * no survey.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class SurveyLog
    { 
        [PrimaryKey, AutoIncrement]
        [Key]
        public int Id
        {
            get;
            set;
        }

        [ForeignKey(typeof(Survey))]
        public int? SurveyId
        {
            get;
            set;
        }

        public DateTime LogDateTime
        {
            get;
            set;
        }

        public string Action
        {
            get;
            set;
        }
    }
}
