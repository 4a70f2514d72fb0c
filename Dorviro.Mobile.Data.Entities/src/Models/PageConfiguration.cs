/*
 * Stores a named page configuration with a description, a page id and a stored page count.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class PageConfiguration :BaseModel
    {
        public string PageConfigurationName { get; set; }
        public string Description { get; set; }
        public int pageId { get; set; }
        public int PageCount { get; set; }
    }
}
