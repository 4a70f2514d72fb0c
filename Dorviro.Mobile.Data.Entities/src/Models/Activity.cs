/*
 * Records one field visit: its date and start and end times, the account, municipality, user and
 * activity type it belongs to, an optional ambassador route, a Guid, answers to four values
 * questions and a generic question, and an upload flag. Surveys and stock analyses are attached in
 * memory but are not stored in this table.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System;
using System.Collections.Generic;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Activity : BaseModel
    {
        public DateTimeOffset DateActivity{ get; set; }
        public DateTimeOffset StartTimeActivity { get; set; }
        public DateTimeOffset EndTimeActivity { get; set; }
        public int MunicipalityId { get; set; }
        public int ActivityTypeId { get; set; }
        public int UserId { get; set; }
        public int AccountId { get; set; }
        public int? AmbassadorRouteId { get; set; }
        public Guid ActivityGuid { get; set; }

        public string ValuesConsumerFrequencyAnswer { get; set; }
        public string ValuesBestFrequencyAnswer { get; set; }
        public string ValuesCooperateAnswer { get; set; }
        public string ValuesPlacementAnswer { get; set; }

        public string GenericQuestionAnswer { get; set; }
        public int UpdatedId { get; set; }

        /// <summary>
        /// IsUploaded is false on a new instance until it is set.
        /// </summary>
        public bool IsUploaded { get; set; }

        /// <summary>
        /// Ignore keeps SQLite-net from mapping these collections, so after a plain table query
        /// they stay null and must be filled separately.
        /// </summary>
        [Ignore]
        public ICollection<Survey> Surveys { get; set; }

        [Ignore]
        public ICollection<StockAnalysis> StockAnalysis { get; set; }
    }
}
