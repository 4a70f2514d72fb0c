/*
 * Links an account to an ambassador route as a stop with a sequence number, optional proposed
 * time, municipality and visited flag.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class AmbassadorAccount : BaseModel
	{
		public int AmbassadorRouteId { get; set; }
		public int AccountId { get; set; }
		public int Sequence { get; set; }
        public TimeSpan? ProposedTime { get; set; }
        public int MunicipalityId { get; set; }

        public bool Visited { get; set; }
	}
}
