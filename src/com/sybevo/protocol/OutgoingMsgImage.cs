/*
 * Builds an image request with an image id and two parameters. Each setter writes its tagged int
 * only when it is nonzero, so a zero leaves that field out.
 */
namespace com.sybevo.protocol
{
	using Sybevo.EVLADEX.Jci;
	
	public class OutgoingMsgImage : OutgoingMessage 
	{
	
		private const sbyte T_IMAGEID = 1;
		private const sbyte T_PARAM1 = 2;
		private const sbyte T_PARAM2 = 3;
		
		public OutgoingMsgImage(sbyte type) : base(type, false)
		{
		}
	
		public void setImageid( int v){
			
			if (v != 0)	{
				writeInt(T_IMAGEID, v);
			}
		}
		
		public void setParam1( int v){
			
			if (v != 0)	{
				writeInt(T_PARAM1, v);
			}
		}
		
		public void setParam2( int v){
			
			if (v != 0)	{
				writeInt(T_PARAM2, v);
			}
		}
	}
}
