/*
 * Reads a page message made of a tagged id and a tagged list of embedded component messages, each
 * parsed from the same stream right after its type is read. Unknown tags are skipped. The id stays
 * zero and the items stay null when their tags never arrive, and a second items tag replaces the
 * first list.
 */
using System;
using System.Collections;
using System.Text;

namespace com.sybevo.protocol
{
	public class IncomingMsgMCSSPage : IncomingMessage
	{
		private const sbyte T_ID = 1;
		private const sbyte T_ITEMS = 2;

		private int _id;
		private IncomingMsgMCSSComp[] _items;

		public IncomingMsgMCSSPage(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
			: base(_in, type, false)
		{
		}

		override public void read() {
		    while(_length > 0) {
		        int type = readType();
		        switch(type) {
		            case T_ID:
		                _id = readInt();
		                break;
		            case T_ITEMS: {
		                    // A negative count, or an embedded type other than M_MCSSCOMP, stops
		                    // reading with ApplicationException; a count of zero gives an empty
		                    // array.
		                    int nb = readNbItems();
		                    if (nb < 0)
		                        throw new ApplicationException("Invalid item count: MCSSCOMP  "+nb);
		                    ArrayList items = new ArrayList();
		                    for(int i=0; i<nb; i++) {
		                        int embType =readMsgType();
		                        if (embType != M_MCSSCOMP)
                                    throw new ApplicationException("Invalid embedded type: MCSSCOMP  "+embType);
                                IncomingMsgMCSSComp item = new IncomingMsgMCSSComp(_in, M_MCSSCOMP);
                                // The embedded message's length is taken off this message's
                                // remaining _length before the item reads its own fields, so those
                                // bytes are counted as part of this message.
                                _length-=item.getLength();
                                item.read();
                                items.Add(item);
		                    }
		                    _items = (IncomingMsgMCSSComp[])items.ToArray(typeof(IncomingMsgMCSSComp));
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

		public IncomingMsgMCSSComp[] getItems() {
		    return _items;
		}

		public String toString() {
		    StringBuilder sb = new StringBuilder();
		    sb.Append("MCSSPage:{");
		    sb.Append("id=");
		    sb.Append(_id);
		    sb.Append(",");
		    sb.Append("items=");
		    // Appends the array object passed to StringBuilder.Append, not each item's toString.
		    sb.Append(_items);
		    sb.Append("} ");
		    return sb.ToString();
		}
	}
}
