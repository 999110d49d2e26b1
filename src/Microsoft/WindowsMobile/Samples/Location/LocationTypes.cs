/*
 * Declares handler delegates for device-state and location-change events, internal enums whose
 * Unknown member is zero, and two structs with the field layout of a split 64-bit file time and an
 * eight-part date and time.
 */
namespace Microsoft.WindowsMobile.Samples.Location
{
    public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);

    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);

    internal struct FileTime
    {
        private int dwLowDateTime;
        private int dwHighDateTime;
    }

    internal enum FixQuality : int
    {
        Unknown = 0,
        Gps = 1,
        DGps = 2,
    }

    internal enum FixSelection : int
    {
        Unknown = 0,
        Auto = 1,
        Manual = 2,
    }

    internal enum FixType : int
    {
        Unknown = 0,
        XyD = 1,
        XyzD = 2,
    }

    internal struct SystemTime
    {
        /// <summary>
        /// Fields are all 16-bit, with dayOfWeek placed between month and day.
        /// </summary>
        internal short year;
        internal short month;
        internal short dayOfWeek;
        internal short day;
        internal short hour;
        internal short minute;
        internal short second;
        internal short millisecond;
    }
}
