/*
 * Decodes a calendar component from a stream of tagged attributes, filling in a date, a group id,
 * a calendar id and an optional embedded launch request. read() loops over attribute tags until
 * the inherited _length count is used up and sends each tag to a typed read. The getters and
 * toString then report whatever was decoded. Call read() before the getters; any attribute missing
 * from the stream keeps the field's initial value below.
 */
using System;
using System.Text;

namespace com.sybevo.protocol
{
	
	public class IncomingMsgCalendarComp:IncomingMessage
	{

        //---------------------------------------------
        // Attributes from protocol header file
        //---------------------------------------------
		private const sbyte T_YEAR = 1;
		private const sbyte T_MONTH = 2;
		private const sbyte T_DAY = 3;
		private const sbyte T_LAUNCHREQUEST = 4;
		private const sbyte T_GROUPID = 5;
		private const sbyte T_CALENDARID = 6;

		/// <summary>
		/// Stays null unless a T_LAUNCHREQUEST attribute arrives; when it does, it holds exactly
		/// one embedded request.
		/// </summary>
		IncomingMsgRequest _launchRequest;
        sbyte _calendarId;

        /// <summary>
        /// Defaults when the stream leaves out a tag: year 2008, month 1, day 1 and group -1, while
        /// _calendarId above falls back to 0.
        /// </summary>
        short _year = 2008;
        sbyte _month = 1;
        sbyte _day = 1;
        sbyte _groupId = -1;
		
		public IncomingMsgCalendarComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false){ }

        public override void read()
		{
			
			// Each tag overwrites its own field, so if a tag appears twice the later value wins.
			while (_length > 0)
			{
				int attrType = readType();
				
				switch (attrType)
				{
					
					case T_YEAR: 
						_year = readShort();
						break;
					
					
					case T_MONTH: 
						_month = readSbyte();
						break;
					
					
					case T_DAY: 
						_day = readSbyte();
						break;
					
					
					case T_LAUNCHREQUEST: 
						{
							// The launch request must arrive as a single item of type M_REQUEST;
							// any other count or type stops decoding with an ApplicationException
							// and leaves _launchRequest null.
							int nbItems = readNbItems();
							
							if (nbItems != 1)
							{
								throw new System.ApplicationException("(T_LAUNCHREQUEST):Invalid number of items (" + nbItems + ")");
							}
							
							int innerType = readMsgType();
							
							if (innerType != M_REQUEST)
							{
								throw new System.ApplicationException("Invalid embedded type: REQUEST  " + innerType);
							}
							
							_launchRequest = new IncomingMsgRequest(_in, M_REQUEST);
							// The nested message's length comes off this message's remaining count
							// before the nested read uses up its bytes, so the outer loop does not
							// also count them as its own attributes.
							_length -= _launchRequest.getLength();
							_launchRequest.read();
							
							break;
						}
					
					
					case T_GROUPID: 
						_groupId = readSbyte();
						break;

					case T_CALENDARID:
                        _calendarId = readSbyte();
						break;

					default:
						// Tags this class does not define go to unknownSkip instead of raising an
						// error.
						unknownSkip();
						break;
					
				}
			}
	
		}
		
		
		//---------------------------------------------
		// public access routines
		//---------------------------------------------
		
		
		/// <summary >Getter method corresponding to attribute Year</summary>
		public short getYear()
		{
			return _year;
		}
		
		
		/// <summary >Getter method corresponding to attribute Month</summary>
		public sbyte getMonth()
		{
			return _month;
		}
		
		
		/// <summary >Getter method corresponding to attribute Day</summary>
		public sbyte getDay()
		{
			return _day;
		}
		
		
		/// <summary >Getter method corresponding to attribute Launchrequest</summary>
		public IncomingMsgRequest getLaunchrequest()
		{
			return _launchRequest;
		}
		
		
		/// <summary >Getter method corresponding to attribute Groupid</summary>
		public sbyte getGroupid()
		{
			return _groupId;
		}
		
		
		/// <summary >Getter method corresponding to attribute Calendarid</summary>
		public sbyte getCalendarid()
		{
			return _calendarId;
		}

		/// <summary>
		/// Builds a one-line summary; for a message with no attributes it yields
		/// CalendarComp:{year=2008,month=1,day=1,launchRequest=,groupId=-1,calendarId=0}, because a
		/// null request appends nothing. It is a separate method, not an override of ToString.
		/// </summary>
		public string toString()
		{
			StringBuilder b = new StringBuilder();
			
			
			b.Append("CalendarComp:{");
			b.Append("year=");
			b.Append(_year);
			b.Append(",");
			b.Append("month=");
			b.Append(_month);
			b.Append(",");
			b.Append("day=");
			b.Append(_day);
			b.Append(",");
			b.Append("launchRequest=");
			b.Append(_launchRequest);
			b.Append(",");
			b.Append("groupId=");
			b.Append(_groupId);
			b.Append(",");
			b.Append("calendarId=");
			b.Append(_calendarId);
			b.Append("} ");
			
			return b.ToString();
		}

	}
}
