namespace com.sybevo.protocol
{
    /// <summary>
    /// The handset's free memory, screen size, profile and font metrics, sent when the setup
    /// asks for handset data. Each font table is the height, 0, the widths of characters 32 to
    /// 126, then 0.
    /// </summary>
    public class OutgoingMsgHandset : OutgoingMessage
    {
        private const sbyte T_FREEMEMORY = 1;
        private const sbyte T_SCREENWIDTH = 2;
        private const sbyte T_SCREENHEIGHT = 3;
        private const sbyte T_MIDPPROFILE = 4;
        private const sbyte T_SMALLPLAINFONT = 5;
        private const sbyte T_MEDPLAINFONT = 6;
        private const sbyte T_LARGEPLAINFONT = 7;
        private const sbyte T_SMALLBOLDFONT = 8;
        private const sbyte T_MEDBOLDFONT = 9;
        private const sbyte T_LARGEBOLDFONT = 10;

        public OutgoingMsgHandset(sbyte type) : base(type, false) { }

        /// <summary>
        /// Bytes of free memory, sent as the unsigned 32-bit varint.
        /// </summary>
        public void setFreememory(uint v)
        {
            writeInt(T_FREEMEMORY, (int)v);
        }

        public void setScreenwidth(int v)
        {
            writeInt(T_SCREENWIDTH, v);
        }

        public void setScreenheight(int v)
        {
            writeInt(T_SCREENHEIGHT, v);
        }

        public void setMidpprofile(string v)
        {
            if (v != null && !v.Equals("")) { writeString(T_MIDPPROFILE, v); }
        }

        public void setSmallplainfont(short[] v) { writeShortArray(T_SMALLPLAINFONT, v); }
        public void setMedplainfont(short[] v) { writeShortArray(T_MEDPLAINFONT, v); }
        public void setLargeplainfont(short[] v) { writeShortArray(T_LARGEPLAINFONT, v); }
        public void setSmallboldfont(short[] v) { writeShortArray(T_SMALLBOLDFONT, v); }
        public void setMedboldfont(short[] v) { writeShortArray(T_MEDBOLDFONT, v); }
        public void setLargeboldfont(short[] v) { writeShortArray(T_LARGEBOLDFONT, v); }
    }
}
