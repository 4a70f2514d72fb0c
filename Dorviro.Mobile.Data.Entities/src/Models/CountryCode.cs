/*
 * Holds a country entry; each JsonProperty ties a property to the camelCase key Newtonsoft.Json
 * reads and writes, such as idCountry for IdCountry.
 */
using System;
using Dorviro.Mobile.Data.Entities.Models.Base;
using Newtonsoft.Json;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class CountryCode : BaseModel
    {
       
        [JsonProperty("idCountry")]
        public String IdCountry { get; set; }

        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("code")]
        public String Code { get; set; }

        [JsonProperty("countryName")]
        public String CountryName { get; set; }
    }
}
