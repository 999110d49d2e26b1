/*
 * Carries one GpsPosition to location-change handlers; it is set once in the constructor and read
 * back through the Position property.
 */
namespace Microsoft.WindowsMobile.Samples.Location
{
    public class LocationChangedEventArgs : System.EventArgs
    {
        private GpsPosition position;

        public LocationChangedEventArgs(GpsPosition position)
        {
            this.position = position;
        }

        public GpsPosition Position
        {
            get
            {
                return position;
            }
        }
    }
}
