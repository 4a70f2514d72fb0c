// Stand-in for Xamarin.Forms.Maps' Map: a plain Xamarin.Forms view holding its pins, options and the last
// region moved to; VisibleRegion raises PropertyChanged as a laid-out native map does.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        private MapSpan _visibleRegion;

        public IList<Pin> Pins { get; } = new List<Pin>();

        public bool IsShowingUser { get; set; }

        public MapType MapType { get; set; }

        public MapSpan VisibleRegion
        {
            get { return _visibleRegion; }
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
