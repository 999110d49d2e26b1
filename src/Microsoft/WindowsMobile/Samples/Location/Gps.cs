using System;
using System.Runtime.InteropServices;
using System.Threading;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;

namespace Microsoft.WindowsMobile.Samples.Location
{
    /// <summary>
    /// Opens the phone's GPS device, asks it for a position until it has a fix (or gives up), and
    /// answers the reader's location event with it.
    /// </summary>
    public class Gps
    {
        private const int TRIES = 30;
        private const int WAIT = 1000;
        private const int MAXIMUM_AGE = 10000;

        private IntPtr gpsHandle;
        private GenericReader reader;

        [DllImport("gpsapi.dll")]
        private static extern IntPtr GPSOpenDevice(IntPtr hNewLocationData, IntPtr hDeviceStateChange, string szDeviceName, int dwFlags);

        [DllImport("gpsapi.dll")]
        private static extern int GPSCloseDevice(IntPtr hGPSDevice);

        [DllImport("gpsapi.dll")]
        private static extern int GPSGetPosition(IntPtr hGPSDevice, IntPtr pGPSPosition, int dwMaximumAge, int dwFlags);

        public Gps(GenericReader reader)
        {
            this.reader = reader;
            gpsHandle = GPSOpenDevice(IntPtr.Zero, IntPtr.Zero, null, 0);
            new Thread(answer) { IsBackground = true }.Start();
        }

        public bool Opened
        {
            get { return gpsHandle != IntPtr.Zero; }
        }

        public void Close()
        {
            lock (this)
            {
                if (Opened)
                    GPSCloseDevice(gpsHandle);
                gpsHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The device's current position, or null when it cannot be read.
        /// </summary>
        private GpsPosition GetPosition()
        {
            lock (this)
            {
                if (!Opened)
                    return null;
                IntPtr buffer = Utils.LocalAlloc(GpsPosition.SIZE);
                try
                {
                    Marshal.StructureToPtr(new GpsPosition(), buffer, false);
                    if (GPSGetPosition(gpsHandle, buffer, MAXIMUM_AGE, 0) != 0)
                        return null;
                    GpsPosition position = new GpsPosition();
                    Marshal.PtrToStructure(buffer, position);
                    return position;
                }
                finally
                {
                    Utils.LocalFree(buffer);
                }
            }
        }

        private void answer()
        {
            OutgoingMsgLocation loc = OutgoingMessageFactory.mk_Location();
            for (int i = 0; i < TRIES && Opened; i++)
            {
                GpsPosition position = GetPosition();
                if (position != null && position.LatitudeValid && position.LongitudeValid)
                {
                    loc.setLatitude(position.Latitude);
                    loc.setLongitude(position.Longitude);
                    reader.locationCallBack(loc);
                    Close();
                    return;
                }
                Thread.Sleep(WAIT);
            }
            if (!Opened)
                return;
            loc.setMessage("Location Not Available");
            reader.locationCallBack(loc);
            Close();
        }
    }
}
