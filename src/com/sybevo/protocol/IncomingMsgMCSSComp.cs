using System;
using System.Collections;

namespace com.sybevo.protocol
{
	/// <summary>
	/// The style of one component: its id plus a list of embedded MCSSItem messages.
	/// </summary>
	public class IncomingMsgMCSSComp : IncomingMessage
	{
		private const sbyte T_ID = 1;
		private const sbyte T_ITEMS = 2;

		private int _id;
		private IncomingMsgMCSSItem[] _items = new IncomingMsgMCSSItem[0];

		public IncomingMsgMCSSComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
			: base(_in, type, false)
		{
		}

		override public void read() {
		    // Tagged fields come in any order until the message's length is used up. A tag sent
		    // twice keeps its last value, and a second items tag replaces the list.
		    while(_length > 0) {
		        int type = readType();
		        switch(type) {
		            case T_ID:
		                _id = readInt();
		                break;
		            case T_ITEMS: {
		                    int nb = readNbItems();
		                    ArrayList items = new ArrayList();
		                    for(int i=0; i<nb; i++) {
		                        int embType = readMsgType();
		                        if (embType != M_MCSSITEM)
		                            throw new ApplicationException("Invalid embedded type: MCSSITEM  "+embType);
		                        IncomingMsgMCSSItem item = new IncomingMsgMCSSItem(_in, M_MCSSITEM);
		                        // The item reads its own bytes from the shared stream, so its
		                        // length is taken off this message's remainder before it reads.
		                        _length-=item.getLength();
		                        item.read();
		                        items.Add(item);
		                    }
		                    _items = (IncomingMsgMCSSItem[])items.ToArray(typeof(IncomingMsgMCSSItem));
		                }
		                break;
		            default:
		                unknownSkip();
		                break;
		        }
		    }
		}

		public int getId() {
		    return _id;
		}

		public IncomingMsgMCSSItem[] getItems() {
		    return _items;
		}
	}
}
