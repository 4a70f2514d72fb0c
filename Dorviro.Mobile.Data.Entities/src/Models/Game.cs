/*
 * Describes a game entry, extending BaseModel, with a name, launch and install URIs, an icon id
 * and an integer kind.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using MaxLength = SQLite.MaxLengthAttribute;
using System.ComponentModel.DataAnnotations;

namespace Dorviro.Mobile.Data.Entities.Models
{
	public class Game : BaseModel
	{      
        /// <summary>
        /// Name is Required; each URI is limited to 127 characters.
        /// </summary>
        [MaxLength(127)]
		[Required]
		public string Name { get; set; }

        [MaxLength(127)]
		public string LaunchUri { get; set; }

        [MaxLength(127)]
		public string InstallUri { get; set; }

		/// <summary>
		/// Required on this non-nullable int, and on Kind, never fails validation, since an unset
		/// value is zero rather than null.
		/// </summary>
		[Required]
		public int IconId { get; set; }

		[Required]
		public int Kind { get; set; }
	}

}
