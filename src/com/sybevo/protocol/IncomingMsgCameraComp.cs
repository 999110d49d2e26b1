using System;

using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// A camera component: its form group and the request followed once the picture is sent.
	/// </summary>
	public class IncomingMsgCameraComp : IncomingMessage
	{
		private const sbyte T_GROUPID = 1;
		private const sbyte T_SELECTED = 2;

		/// <summary>
		/// Stays -1 when no group id item arrives.
		/// </summary>
		private sbyte _groupId = -1;
		private IncomingMsgRequest _selected;

		public IncomingMsgCameraComp(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					case T_GROUPID:
						_groupId = readSbyte();
						break;
					case T_SELECTED:
						int nb = readNbItems();
						// Exactly one embedded request; any other count throws.
						if (nb != 1)
							throw new ApplicationException("(T_SELECTED):Invalid number of items (" + nb + ")");
						int embType = readMsgType();
						if (embType != M_REQUEST)
							throw new ApplicationException("Invalid embedded type: REQUEST  " + embType);
						_selected = new IncomingMsgRequest(_in, M_REQUEST);
						// Same rule as the other embedded items: subtract the nested size before
						// read() so the outer loop skips its body.
						_length -= _selected.getLength();
						_selected.read();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}

		public sbyte getGroupid() { return _groupId; }
		/// <summary>
		/// Null when the packet had no selected item.
		/// </summary>
		public IncomingMsgRequest getSelected() { return _selected; }
	}
}
