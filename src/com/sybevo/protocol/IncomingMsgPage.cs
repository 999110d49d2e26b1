using System;
using System.Collections;

using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// A page: its ids and size, options, scroll position, the timer request, the footer and the
	/// list of embedded components.
	/// </summary>
	public class IncomingMsgPage : IncomingMessage
	{
		private const sbyte T_ID = 1;
		private const sbyte T_UNIQUEID = 2;
		private const sbyte T_VERSION = 3;
		private const sbyte T_WIDTH = 4;
		private const sbyte T_HEIGHT = 5;
		private const sbyte T_OPTIONS = 6;
		private const sbyte T_SCROLLVAL = 7;
		private const sbyte T_TIMERTIME = 8;
		private const sbyte T_TIMERPAGE = 9;
		private const sbyte T_FOOTER = 10;
		private const sbyte T_COMPONENTS = 11;
		private const sbyte T_DEFAULTLINK = 12;

		private int _id;
		private int _uniqueId;
		private sbyte _version;
		private short _width;
		private short _height;
		private sbyte _options;
		private short _scrollVal;
		private int _timerTime;
		/// <summary>
		/// Both stay null when the page carries no timer page or footer tag.
		/// </summary>
		private IncomingMsgRequest _timerPage;
		private IncomingMsgPageFooter _footer;
		/// <summary>
		/// Empty rather than null when no components tag comes. A second components tag replaces
		/// the first list.
		/// </summary>
		private IncomingMsgComponent[] _components = new IncomingMsgComponent[0];
		private sbyte _defaultLink;

		public IncomingMsgPage(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			// Fields come tagged in any order until the length is used up. Unknown tags are
			// skipped, and a repeated tag keeps its last value.
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					case T_ID:
						_id = readInt();
						break;
					case T_UNIQUEID:
						_uniqueId = readInt();
						break;
					case T_VERSION:
						_version = readSbyte();
						break;
					case T_WIDTH:
						_width = readShort();
						break;
					case T_HEIGHT:
						_height = readShort();
						break;
					case T_OPTIONS:
						_options = readSbyte();
						break;
					case T_SCROLLVAL:
						_scrollVal = readShort();
						break;
					case T_TIMERTIME:
						_timerTime = readInt();
						break;
					case T_TIMERPAGE:
						// readOne leaves the stream at the request's body. The request's length is
						// counted off the page before the request reads its bytes from the shared
						// stream.
						readOne(M_REQUEST, "TIMERPAGE");
						_timerPage = new IncomingMsgRequest(_in, M_REQUEST);
						_length -= _timerPage.getLength();
						_timerPage.read();
						break;
					case T_FOOTER:
						readOne(M_PAGEFOOTER, "FOOTER");
						_footer = new IncomingMsgPageFooter(_in, M_PAGEFOOTER);
						_length -= _footer.getLength();
						_footer.read();
						break;
					case T_COMPONENTS:
						{
							int nb = readNbItems();
							ArrayList items = new ArrayList();
							for (int i = 0; i < nb; i++)
							{
								int embType = readMsgType();
								if (embType != M_COMPONENT)
									throw new ApplicationException("Invalid embedded type: COMPONENT  " + embType);
								IncomingMsgComponent item = new IncomingMsgComponent(_in, M_COMPONENT);
								_length -= item.getLength();
								item.read();
								items.Add(item);
							}
							_components = (IncomingMsgComponent[])items.ToArray(typeof(IncomingMsgComponent));
						}
						break;
					case T_DEFAULTLINK:
						_defaultLink = readSbyte();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}

		/// <summary>
		/// A single embedded message is sent as a list of exactly one, of the given type.
		/// </summary>
		private void readOne(int embedded, string name)
		{
			int nb = readNbItems();
			if (nb != 1)
				throw new ApplicationException("(T_" + name + "):Invalid number of items (" + nb + ")");
			// A count other than one, or another embedded type, aborts the whole page with an
			// exception.
			int embType = readMsgType();
			if (embType != embedded)
				throw new ApplicationException("Invalid embedded type: " + name + "  " + embType);
		}

		public int getId() { return _id; }
		public int getUniqueid() { return _uniqueId; }
		public sbyte getVersion() { return _version; }
		public short getWidth() { return _width; }
		public short getHeight() { return _height; }
		public sbyte getOptions() { return _options; }
		public short getScrollval() { return _scrollVal; }
		public int getTimertime() { return _timerTime; }
		public IncomingMsgRequest getTimerpage() { return _timerPage; }
		public IncomingMsgPageFooter getFooter() { return _footer; }
		public IncomingMsgComponent[] getComponents() { return _components; }
		public sbyte getDefaultlink() { return _defaultLink; }
	}
}
