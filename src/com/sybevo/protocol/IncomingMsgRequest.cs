/*
 * Decodes a request message made of tagged fields. read loops while the inherited _length stays
 * positive, takes a tag from readType and stores the typed value that tag selects. Unknown tags
 * are skipped, and the getters and toString expose the decoded values.
 */
using System;

using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgRequest : IncomingMessage
	{
	    /// <summary>
	    /// Tag values matched in read; each one picks the field that the following value fills.
	    /// </summary>
	    private const sbyte T_PAGENUM = 1;
		private const sbyte T_NUMPARAM = 2;
		private const sbyte T_PARAM = 3;
		private const sbyte T_SHORTCUT = 4;
		private const sbyte T_CONFIRM = 5;
		private const sbyte T_EXTRA = 6;

		private int _pageNum;
		private int _numParam;
		private string _param;
		private String _confirm;
		/// <summary>
		/// Stays -1 when no shortcut tag arrives, just as _extra keeps 4.
		/// </summary>
		private sbyte _shortcut = -1;
		private sbyte _extra = 4;

		public IncomingMsgRequest(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			// Ends only once _length is no longer positive; a tag seen twice overwrites the
			// earlier value.
			while(_length > 0) 
			{
				int t = readType();
				switch(t)
				{
					case T_PAGENUM:
						_pageNum = readSInt();
						break;
					case T_NUMPARAM:
						_numParam = readSInt();
						break;
					case T_PARAM:
						_param = readString();
						break;
					case T_SHORTCUT:
						_shortcut = readSbyte();
						break;
					case T_CONFIRM:
						_confirm = readString();
						break;
					case T_EXTRA:
						_extra = readSbyte();
						break;
					default:
						// Unrecognised tags go to unknownSkip so the loop can go on to later
						// fields.
						unknownSkip();
						break;
				}
			}
		}

		public int getPagenum()
		{
			return _pageNum;
		}

		public int getNumparam()
		{
			return _numParam;
		}

		public string getParam()
		{
			return _param;
		}

		public sbyte getShortcut()
		{
			return _shortcut;
		}

		public String getConfirm()
		{
			return _confirm;
		}

		public sbyte getExtra()
		{
			return _extra;
		}

		/// <summary>
		/// Fields never received print as their defaults: 0 for the integers and nothing for null
		/// strings.
		/// </summary>
		public String toString()
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append("Request:{");
			str.Append("pageNum=");
			str.Append(_pageNum);
			str.Append(",");
			str.Append("numParam=");
			str.Append(_numParam);
			str.Append(",");
			str.Append("param=");
			str.Append(_param);
			str.Append(",");
			str.Append("shortcut=");
			str.Append(_shortcut);
			str.Append(",");
			str.Append("confirm=");
			str.Append(_confirm);
			str.Append(",");
			str.Append("extra=");
			str.Append(_extra);
			str.Append("} ");
			return str.ToString();
		}
	}
}
