/*
 * Decodes a composite canvas message from a tagged stream. read loops while _length stays
 * positive, reading a tag each pass and storing a delay, two ratio shorts, a config byte or a list
 * of embedded canvas items, and skipping unknown tags. Each embedded item is checked for the
 * canvas-item type, built over the same stream and read in turn. The getters return the decoded
 * values once read has run.
 */
using System;
namespace com.sybevo.protocol
{
	
	public class IncomingMsgCanvasComp:IncomingMessage
	{
		private const sbyte T_DELAY = 1;
		private const sbyte T_RATIOX = 2;
		private const sbyte T_RATIOY = 3;
		private const sbyte T_CONFIG = 4;
		private const sbyte T_ITEMS = 5;
		
		private short _delay;
		private short _ratioX;
		private short _ratioY;
		private sbyte _config;
		private IncomingMsgCanvasItem[] _items;
		
		public IncomingMsgCanvasComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false)
		{
		}
		public override void  read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					
					case T_DELAY: 
						_delay = readShort();
						break;
					
					case T_RATIOX: 
						_ratioX = readShort();
						break;
					
					case T_RATIOY: 
						_ratioY = readShort();
						break;
					
					case T_CONFIG: 
						_config = readSbyte();
						break;
					
					case T_ITEMS: 
						
						// A negative count aborts the read, while zero yields an empty array.
						int count = readNbItems();
						if (count < 0)
						{
							throw new System.ApplicationException("Invalid item count: CANVASITEM  " + count);
						}
						System.Collections.Generic.List<IncomingMsgCanvasItem> items = new System.Collections.Generic.List<IncomingMsgCanvasItem>();
						for (int i = 0; i < count; i++)
						{
							int type = readMsgType();
							// Any other embedded type throws, so a stray message cannot be parsed
							// as an item.
							if (type != M_CANVASITEM)
							{
								throw new System.ApplicationException("Invalid embedded type: CANVASITEM  " + type);
							}
							IncomingMsgCanvasItem item = new IncomingMsgCanvasItem(_in, type);
							// The item's length is taken off this message's remaining length
							// before the item reads itself, so the outer loop does not count those
							// bytes again.
							_length -= item.getLength();
							item.read();
							items.Add(item);
						}
						// If no items tag arrives, _items stays null, and a repeated tag replaces
						// the earlier array.
						_items = items.ToArray();
						break;
					
					
					default: 
						unknownSkip();
						break;
					
				}
			}
		}
		public short getDelay()
		{
			return _delay;
		}
		public short getRatiox()
		{
			return _ratioX;
		}
		public short getRatioy()
		{
			return _ratioY;
		}
		public sbyte getConfig()
		{
			return _config;
		}
		public IncomingMsgCanvasItem[] getItems()
		{
			return _items;
		}
		public string toString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("CanvasComp:{");
			sb.Append("delay=");
			sb.Append(_delay);
			sb.Append(",");
			sb.Append("ratioX=");
			sb.Append(_ratioX);
			sb.Append(",");
			sb.Append("ratioY=");
			sb.Append(_ratioY);
			sb.Append(",");
			sb.Append("config=");
			sb.Append(_config);
			sb.Append(",");
			sb.Append("items=");
			sb.Append(_items);
			sb.Append("} ");
			return sb.ToString();
		}
	}
}
