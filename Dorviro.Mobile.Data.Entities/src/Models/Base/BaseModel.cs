/*
 * Common base for the stored models: an integer Id marked as primary key for both SQLite and data
 * annotations, plus an update time and a delete flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SQLite;

namespace Dorviro.Mobile.Data.Entities.Models.Base
{
	public class BaseModel : IMetadataModel, ICloneable
	{
		#region ### PROPERTIES ###

        [PrimaryKey]
        [Key]
        public int Id {
			get;
			set;
		}

		[Required]
		public DateTime LastUpdate {
			get;
			set;
		}

		[Required]
		public bool Delete {
			get;
			set;
		}

		#endregion

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the copy shares every reference-type member
        /// (strings, lists, objects) of a derived class with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
	}
}
