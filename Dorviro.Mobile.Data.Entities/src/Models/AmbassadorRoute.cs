/*
 * Assigns a user and an activity type to a route on a visit date, with names stored beside the
 * ids. The Accounts list is not a column and is filled separately.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System;
using System.Collections.Generic;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class AmbassadorRoute : BaseModel
	{
		public int UserId { get; set; }
	    public string UserName { get; set; }
	    public int ActivityTypeId { get; set; }
	    public string ActivityTypeName { get; set; }
		public DateTimeOffset VisitDate { get; set; }
	    public int? AgencyId { get; set; }
        [Ignore]
        public virtual ICollection<AmbassadorAccount> Accounts { get; set; }
	}
}
