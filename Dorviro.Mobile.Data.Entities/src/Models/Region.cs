/*
 * Region entity adding only a name to the shared base fields.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class Region : BaseModel
    {
        public string Name
        {
            get;
            set;
        }
    }
}
