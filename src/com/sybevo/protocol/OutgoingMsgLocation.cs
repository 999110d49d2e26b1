using System;

namespace com.sybevo.protocol
{
    /// <summary>
    /// The answer to a location event.
    /// </summary>
    public class OutgoingMsgLocation : OutgoingMessage
    {
        private const sbyte T_MESSAGE = 1;
        private const sbyte T_LATITUDE = 2;
        private const sbyte T_LONGITUDE = 3;

        public OutgoingMsgLocation(sbyte type) : base(type, false) { }

        public void setMessage(string v)
        {
            if (v != null && !v.Equals("")) { writeString(T_MESSAGE, v); }
        }

        /// <summary>
        /// Degrees, north positive, sent in millionths of a degree.
        /// </summary>
        public void setLatitude(double v)
        {
            writeSInt(T_LATITUDE, (int)Math.Round(v * 1000000));
        }

        /// <summary>
        /// Degrees, east positive, sent in millionths of a degree.
        /// </summary>
        public void setLongitude(double v)
        {
            writeSInt(T_LONGITUDE, (int)Math.Round(v * 1000000));
        }
    }
}
