/*
 * Parses a rating component description: rating bounds, an enabled flag, a group id, a rate id and
 * one embedded request fired on selection. read loops over tagged fields until _length is spent
 * and skips unknown tags. The embedded request is read from the same stream by its own message
 * object.
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgRateItComp : IncomingMessage 
	{
	
		private const sbyte T_MINRATING = 1;
		private const sbyte T_MAXRATING = 2;
		private const sbyte T_ENABLED = 3;
		private const sbyte T_GROUPID = 4;
		private const sbyte T_SELECT = 5;
		private const sbyte T_RATEID = 6;
		
		/// <summary>
		/// Defaults when a tag is missing: min 0, max 5, enabled, group -1, rate id 0, and no
		/// select request.
		/// </summary>
		private sbyte _minRating;
		private sbyte _maxRating = 5;
		private bool _enabled = true;
		private sbyte _groupId = -1;
		private IncomingMsgRequest _select;
		private sbyte _rateId;
		
		
		public IncomingMsgRateItComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false) 
		{
		}
	
		public override void read() 
		{
			while (_length > 0) 
			{
				int t = readType();
				switch (t) 
				{
					case T_MINRATING:
						_minRating =  readSbyte();
						break;
		
					case T_MAXRATING:
						_maxRating =  readSbyte();
						break;
					
					case T_ENABLED:
						_enabled =  readBool();
						break;
					
					case T_GROUPID:
						_groupId =  readSbyte();
						break;
					
					case T_SELECT:
						// The select tag must hold exactly one item of type M_REQUEST. Anything
						// else throws and stops the parse.
						int nbItems = readNbItems();
						if ( nbItems != 1) {
							throw new System.ApplicationException("(T_SELECT):Invalid number of items (" + nbItems + ")");
						}
						int embeddedType = readMsgType();
						if (embeddedType != M_REQUEST){
							throw new System.ApplicationException("Invalid embedded type: REQUEST  " + embeddedType);
						}
						_select = new IncomingMsgRequest(_in, M_REQUEST);
						// The nested message's length is taken off here because the nested object
						// reads those bytes itself, which keeps the outer loop's remaining count
						// in step with the stream.
						_length -= _select.getLength();
						_select.read();
						break;
					
					case T_RATEID:
						_rateId =  readSbyte();
						break;
					
					default:
						unknownSkip();
						break;
				}
			}
		}
	
		public sbyte getMinrating() {
			return _minRating;
		}
		public sbyte getMaxrating() {
			return _maxRating;
		}
		public bool getEnabled() {
			return _enabled;
		}
		public sbyte getGroupid() {
			return _groupId;
		}
		public IncomingMsgRequest getSelect() {
			return _select;
		}
		public sbyte getRateid() {
			return _rateId;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("RateItComp:{");
			sb.Append("minRating=");
			sb.Append(_minRating);
			sb.Append(",");
			sb.Append("maxRating=");
			sb.Append(_maxRating);
			sb.Append(",");
			sb.Append("enabled=");
			sb.Append(_enabled);
			sb.Append(",");
			sb.Append("groupId=");
			sb.Append(_groupId);
			sb.Append(",");
			sb.Append("select=");
			sb.Append(_select);
			sb.Append(",");
			sb.Append("rateId=");
			sb.Append(_rateId);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
