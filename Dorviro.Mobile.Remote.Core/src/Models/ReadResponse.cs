/*
 * Result shape that pairs an integer total with an enumerable of view models.
 */
using System.Collections.Generic;

namespace Dorviro.Mobile.Remote.Core.Models
{
    public class ReadResponse<TViewModel> where TViewModel : class
    {
        public int Total { get; set; }
        public IEnumerable<TViewModel> Data { get; set; }
    }
}
