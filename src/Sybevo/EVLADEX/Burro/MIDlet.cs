/*
 * Abstract base for Windows Mobile applications: subclasses supply startApp and destroyApp, and
 * inherit helpers that read application properties, return a device ID and an OEM model string,
 * and place phone calls. The ID and model are fetched through native coredll calls on first use,
 * then cached in static fields shared by every instance.
 */
namespace Sybevo.EVLADEX.Burro
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.WindowsMobile.Forms;
    using GenericReader;

    using OpenNETCF.Phone;

    public abstract class MIDlet : IDisposable
    {

#region DeviceConstants
        const uint  SPI_GETOEMINFO = 258;
#endregion
        /// <summary>
        /// Static, so the model read by one instance is reused by all later instances.
        /// </summary>
        private static string _deviceModel = null;
        private static string s_UniqueDeviceID = null;

        #region DeviceAPI
        [DllImport("coredll.dll")]
        static extern int GetDeviceUniqueID(
            [In, Out] byte[] appdata,
            int cbApplictionData,
            int dwDeviceIDVersion,
            [In, Out] byte[] deviceIDOuput,
            ref uint pcbDeviceIDOutput
            );

        [DllImport("coredll.dll")]
        static extern bool SystemParametersInfo(
                        uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni
                        );
        #endregion
        protected MIDlet()
        {
		}


		public abstract void startApp();
		public abstract void destroyApp(bool unconditional);
	    public virtual void Dispose() 
		{
		}

#region JavaMEAPIs
        public string getAppProperty(string key)
		{
			// A Property instance is fetched per lookup and disposed once the value is read.
			using (Property properties = Property.getInstance()) 
			{
				return properties.getValue(key);
			}
		}
#endregion
        #region DeviceFunctions
        public static string getUniqueDeviceID()
        {
            // An empty or null cache triggers a fresh native query, so a failed query is retried
            // on the next call.
            if (String.IsNullOrEmpty(s_UniqueDeviceID))
            {
                string appdata = "MyAppString";
                System.Text.ASCIIEncoding encoder = new System.Text.ASCIIEncoding();
                int appDataSize = encoder.GetByteCount(appdata);
                // In: buffer size; out: bytes written, checked below.
                uint outbuffsize = 20;
                byte[] deviceData = new byte[outbuffsize];
                GetDeviceUniqueID(encoder.GetBytes(appdata), appDataSize, 1, deviceData, ref outbuffsize);
                if (outbuffsize > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // All 20 buffer bytes are hex-encoded, giving 40 characters; for example byte
                    // 10 becomes "0a".
                    for (int i = 0; i < deviceData.Length; i++)
                    {
                        sb.Append(String.Format("{0:x2}", deviceData[i]));
                    }
                    s_UniqueDeviceID = sb.ToString();
                }
            }
            return s_UniqueDeviceID;
        }
        public string getDeviceModel()
        {
            if (null != _deviceModel)
                return _deviceModel;

            StringBuilder oemString = new StringBuilder(100);
            SystemParametersInfo(SPI_GETOEMINFO, (uint)oemString.Capacity,  oemString, 0);
            // The suffix is appended after the OEM text, so "X" yields "X_h2".
            oemString.Append("_h2");
            _deviceModel = oemString.ToString();
            return _deviceModel;
        }
        public void call(string number)
		{
            OpenNETCF.Phone.Phone.MakeCall(number, true);
		}
		#endregion

    }
}
