/*
 * Stores a currency as a code and a symbol, with neither field marked required.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System.ComponentModel.DataAnnotations;


namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Currency : BaseModel
        {
       
        public string Code { get; set; }

        public string Symbol { get; set; }
    }
}
