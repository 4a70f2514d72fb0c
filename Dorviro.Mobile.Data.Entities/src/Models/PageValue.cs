/*
 * Stores one page with its name, order, description, page id and a flag for whether it is a
 * dynamic questionary.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class PageValue : BaseModel
    {
        public string Name { get; set; }
        public int Order { get; set; }
        public bool isDynamicQuestionary { get; set; }
        public string Description { get; set; }
        public int PageId { get; set; }
    }
}
