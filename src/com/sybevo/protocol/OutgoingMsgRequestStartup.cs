/*
 * Builds the startup request. Each flag is written only when it is false, so passing true leaves
 * its tag out of the message.
 */
namespace com.sybevo.protocol
{
	using Sybevo.EVLADEX.Jci;
	
	public class OutgoingMsgRequestStartup : OutgoingMessage 
	{
	
		private const sbyte T_NEEDMCSS = 1;
		private const sbyte T_NEEDLOADING = 2;
		
		public OutgoingMsgRequestStartup(sbyte type) : base(type, false)
		{
		}
	
		public void setNeedmcss( bool v){
			
			if (!v)	{
				writeBool(T_NEEDMCSS, v);
			}
		}
		
		public void setNeedloading( bool v){
			
			if (!v)	{
				writeBool(T_NEEDLOADING, v);
			}
		}
	}
}
