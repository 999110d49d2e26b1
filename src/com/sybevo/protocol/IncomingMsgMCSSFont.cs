using System;

namespace com.sybevo.protocol
{
	/// <summary>
	/// One font of the style sheet: its glyph data, and for each colour it is drawn in, the
	/// slot of the font table that colour variant fills.
	/// </summary>
	public class IncomingMsgMCSSFont : IncomingMessage
	{
		private const sbyte T_FONTDATA = 1;
		private const sbyte T_COLORS = 2;
		private const sbyte T_POS = 3;
		private const sbyte T_LITEFONT = 4;

		private sbyte[] _fontData;
		private int[] _colors = new int[0];
		private short[] _pos = new short[0];
		private bool _liteFont;

		public IncomingMsgMCSSFont(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
			: base(_in, type, false)
		{
		}

		override public void read() {
		    while(_length > 0) {
		        int type = readType();
		        switch(type) {
		            case T_FONTDATA:
		                _fontData = readSbyteArray();
		                break;
		            case T_COLORS:
		                _colors = readSIntArray();
		                break;
		            case T_POS:
		                _pos = readShortArray();
		                break;
		            case T_LITEFONT:
		                _liteFont = readBool();
		                break;
		            default:
		                unknownSkip();
		                break;
		        }
		    }
		}

		public sbyte[] getFontdata() {
		    return _fontData;
		}

		public int[] getColors() {
		    return _colors;
		}

		public short[] getPos() {
		    return _pos;
		}

		public bool getLitefont() {
		    return _liteFont;
		}
	}
}
