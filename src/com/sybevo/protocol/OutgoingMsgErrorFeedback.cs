using System;

namespace com.sybevo.protocol {

	   public class OutgoingMsgErrorFeedback : OutgoingMessage {

	    	private const sbyte T_ERRORMSG = 1;
	    	private const sbyte T_WHERE = 2;

	    	public OutgoingMsgErrorFeedback( sbyte type ) : base( type, false ) {}

		   /// <summary>
		   /// Null or empty text is left out of the message entirely.
		   /// </summary>
		   public void setErrormsg( String v ) {
		   	if( v != null && !v.Equals( "" ) ) {
		   		writeString( T_ERRORMSG, v );
		   	}
		   }
	   	public void setWhere ( sbyte v ) {
	    		// Zero is treated as unset and not written.
	    		if( v != 0 ) {
	    			writeSbyte( T_WHERE, v );
	    		}
	   	}
		}

}
