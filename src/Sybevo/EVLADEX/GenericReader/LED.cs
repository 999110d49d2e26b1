using System.Runtime.InteropServices;
using System.Threading;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// The phone's vibrator, driven as notification LED 1 through NLedSetDevice.
    /// </summary>
    public class LED
    {
        private const int NLED_SETTINGS_INFO_ID = 2;
        private const int VIBRATOR = 1;
        private const int OFF = 0;
        private const int ON = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct NLED_SETTINGS_INFO
        {
            public uint LedNum;
            public uint OffOnBlink;
            public int TotalCycleTime;
            public int OnTime;
            public int OffTime;
            public int MetaCycleOn;
            public int MetaCycleOff;
        }

        [DllImport("coredll.dll")]
        private static extern bool NLedSetDevice(int nDeviceId, ref NLED_SETTINGS_INFO info);

        /// <summary>
        /// Turns the vibrator on and, after ms milliseconds, off again; the caller does not wait.
        /// </summary>
        public void Vibrate(int ms)
        {
            set(ON);
            new Thread(delegate() { Thread.Sleep(ms); set(OFF); }) { IsBackground = true }.Start();
        }

        private static void set(uint state)
        {
            NLED_SETTINGS_INFO info = new NLED_SETTINGS_INFO();
            info.LedNum = VIBRATOR;
            info.OffOnBlink = state;
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref info);
        }
    }
}
