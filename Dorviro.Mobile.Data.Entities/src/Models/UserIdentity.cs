/*
 * Local record of the signed-in user, implementing IUserIdentity: id, username, hashed password,
 * access token with its expiry time, name parts, photo and role. Id is the SQLite primary key
 * without auto-increment, so its value comes from outside rather than being generated on insert.
 */
using System;
using Dorviro.Mobile.Core.Models;
using Newtonsoft.Json;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class UserIdentity : IUserIdentity
	{
        [SQLite.PrimaryKey]
        public int Id
		{
			get;
			set;
		}

		public string Username
        {
            get;
            set;
        }

        public string HashedPassword
        {
            get;
            set;
        }

        public string AccessToken
        {
            get;
            set;
        }


        public string Name {
            get;
            set;
        }

        public string Surname {
            get;
            set;
        }

        public string ProfilePhoto {
            get;
            set;
        }


        /// <summary>
        /// Computed on each read by joining Name and Surname with a space. string.Join treats a
        /// null part as empty, so Name "X" with a null Surname gives "X " with a trailing space.
        /// JsonIgnore keeps it out of serialized JSON.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(Required = Required.Default)]
        public string DisplayName {
            get {
                return string.Join(" ", Name, Surname);
            }
        }

        public RoleType Role {
            get;
            set;
        }
        

        public DateTimeOffset ExpiresIn
        {
            get;
            set;
        }


    }
}
