/*
 * Parses an image map composition message into sbyte and short fields read by tag, plus an
 * optional embedded request under tag 9. read keeps going while _length is positive, and each case
 * reads one value. A later duplicate tag overwrites an earlier one, and unknown tags go to
 * unknownSkip. Fields absent from the message keep their defaults: zero for the numbers, -1 for
 * the group id and null for the embedded request.
 */
namespace com.sybevo.protocol
{

	
	/// <summary> SVG: Message describing Image map composition
	/// 
	/// </summary>
	public class IncomingMsgImageMapComp:IncomingMessage
	{
		public IncomingMsgImageMapComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false)
		{
		}
		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					
					case T_VISIBLEROWS: 
						_visibleRows = readSbyte();
						break;
					
					case T_VISIBLECOLUMNS: 
						_visibleColumns = readSbyte();
						break;
					
					case T_XMIN: 
						_xMin = readSbyte();
						break;
					
					case T_XMAX: 
						_xMax = readSbyte();
						break;
					
					case T_YMIN: 
						_yMin = readSbyte();
						break;
					
					case T_YMAX: 
						_yMax = readSbyte();
						break;
					
					case T_PIECEDIM: 
						_pieceDim = readShort();
						break;
					
					case T_GROUPID: 
						_groupId = readSbyte();
						break;
						
					case T_SELECT: 
					{
						// The select field must wrap exactly one embedded message of type
						// M_REQUEST. Anything else throws ApplicationException and aborts the
						// whole parse.
						int nbItems = readNbItems();
						if (nbItems != 1)
							throw new System.ApplicationException("(T_SELECT):Invalid number of items (" + nbItems + ")");
						
						int embType = readMsgType();
						if (embType != M_REQUEST)
							throw new System.ApplicationException("Invalid embedded type: REQUEST  " + embType);
						
						// The embedded request reads from the same stream as this message. Its
						// length is taken off this message's remaining length before its own read
						// consumes its fields, so the outer count stays in step with the stream.
						_select = new IncomingMsgRequest(_in, M_REQUEST);
						_length -= _select.getLength();
						_select.read();
						break;
					}
					
					default: 
						unknownSkip();
						break;
					
				}
			}
		}
		
		public sbyte getVisiblerows()
		{
			return _visibleRows;
		}
		
		public sbyte getVisiblecolumns()
		{
			return _visibleColumns;
		}
		
		public sbyte getXmin()
		{
			return _xMin;
		}
		
		public sbyte getXmax()
		{
			return _xMax;
		}
		
		public sbyte getYmin()
		{
			return _yMin;
		}
		
		public sbyte getYmax()
		{
			return _yMax;
		}
		
		public short getPiecedim()
		{
			return _pieceDim;
		}
		
		public sbyte getGroupid()
		{
			return _groupId;
		}
		
		public IncomingMsgRequest getSelect()
		{
			return _select;
		}
		
		public string toString()
		{
			System.Text.StringBuilder buff = new System.Text.StringBuilder();
			buff.Append("ImageMapComp:{");
			buff.Append("visibleRows=");
			buff.Append(_visibleRows);
			buff.Append(",");
			buff.Append("visibleColumns=");
			buff.Append(_visibleColumns);
			buff.Append(",");
			buff.Append("xMin=");
			buff.Append(_xMin);
			buff.Append(",");
			buff.Append("xMax=");
			buff.Append(_xMax);
			buff.Append(",");
			buff.Append("yMin=");
			buff.Append(_yMin);
			buff.Append(",");
			buff.Append("yMax=");
			buff.Append(_yMax);
			buff.Append(",");
			buff.Append("pieceDim=");
			buff.Append(_pieceDim);
			buff.Append(",");
			buff.Append("groupId=");
			buff.Append(_groupId);
			buff.Append(",");
			buff.Append("select=");
			buff.Append(_select);
			buff.Append("} ");
			
			return buff.ToString();
		}
		private const sbyte T_VISIBLEROWS = 1;

		private const sbyte T_VISIBLECOLUMNS = 2;

		private const sbyte T_XMIN = 3;

		private const sbyte T_XMAX = 4;

		private const sbyte T_YMIN = 5;

		private const sbyte T_YMAX = 6;

		private const sbyte T_PIECEDIM = 7;

		private const sbyte T_GROUPID = 8;

		private const sbyte T_SELECT = 9;

		private sbyte _visibleRows;

		private sbyte _visibleColumns;

		private sbyte _xMin;

		private sbyte _xMax;

		private sbyte _yMin;

		private sbyte _yMax;

		private short _pieceDim;

		/// <summary>
		/// -1 marks that no group id tag was received.
		/// </summary>
		private sbyte _groupId = -1;
		private IncomingMsgRequest _select;
	}
}
