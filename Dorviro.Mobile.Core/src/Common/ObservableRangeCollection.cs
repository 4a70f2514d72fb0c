using System.Collections.Generic;

namespace Dorviro.Mobile.Core.Common
{
    /// <summary>
    /// The MvvmHelpers collection, which raises one notification for a whole AddRange.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
}
