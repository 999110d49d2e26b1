/*
 * Decodes a canvas update message whose TLV body holds an id and a list of embedded update-item
 * messages. Each embedded item is its own message read from the same stream, so the parent steps
 * down its remaining length as it hands each child to its own read().
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{

	public class IncomingMsgUpdateCanvas : IncomingMessage
	{
		// TLV Types
		private const sbyte T_ITEMS = 1;
		private const sbyte T_ID = 2;

		// Data members
		private IncomingMsgUpdateCanvasItem[] _items;
		private int _id;

		public IncomingMsgUpdateCanvas(DataInputStream _in, int type) : base(_in,type,false)
		{
		}

		public override void read()
		{
			while (_length > 0)
			{
				int type = readType();
				switch (type)
				{
					case T_ITEMS:
						int nbItems = readNbItems();
						// A count above the remaining length cannot fit, since each item takes at
						// least one unit; with _length 3, a count of 5 throws.
						if (nbItems < 0 || nbItems > _length)
						{
							throw new System.ApplicationException("Invalid number of items: UPDATECANVASITEM  " + nbItems);
						}
						_items = new IncomingMsgUpdateCanvasItem[nbItems];
						for (int i = 0; i < nbItems; i++)
						{
							int embeddedType = readMsgType();
							switch (embeddedType)
							{
								// Only update-item messages may appear in the list; any other
								// embedded type aborts the whole decode.
								case M_UPDATECANVASITEM:
									_items[i] = new IncomingMsgUpdateCanvasItem(_in, M_UPDATECANVASITEM);
									// The child's bytes come off the shared stream inside its own
									// read(), so the parent deducts the child's length here to
									// keep its loop bound correct.
									_length -= _items[i].getLength();
									_items[i].read();
									break;
								default :
									throw new System.ApplicationException("Invalid embedded type: UPDATECANVASITEM  " + embeddedType);
							}
						}
						break;
					case T_ID:
						_id = readInt();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}



		/// <summary>
		/// This is null if no items field arrived, and a second items field replaces the first
		/// array.
		/// </summary>
		public IncomingMsgUpdateCanvasItem[] getItems()
		{
			return _items;
		}

		public int getId()
		{
			return _id;
		}
		

		public string toString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("UpdateCanvas:{");
			s.Append("items=");
			// Appending the array uses its default ToString, which shows the array type rather
			// than the items.
			s.Append(_items);
			s.Append(",");
			s.Append("id=");
			s.Append(_id);
			s.Append("} ");
			return s.ToString();
		}

	}
}
