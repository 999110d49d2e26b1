using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsMobile.Samples.Location
{
    /// <summary>
    /// A position read from the GPS device, laid out as the device fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class GpsPosition
    {
        internal const int SIZE = 48;
        private const int VALID_LATITUDE = 0x02;
        private const int VALID_LONGITUDE = 0x04;

        internal int dwVersion = 1;
        internal int dwSize = SIZE;
        internal int dwValidFields;
        internal float flAltitude;
        internal SystemTime stUTCTime;
        internal double dblLatitude;
        internal double dblLongitude;

        public bool LatitudeValid { get { return (dwValidFields & VALID_LATITUDE) != 0; } }
        public bool LongitudeValid { get { return (dwValidFields & VALID_LONGITUDE) != 0; } }
        public double Latitude { get { return dblLatitude; } }
        public double Longitude { get { return dblLongitude; } }
    }
}
