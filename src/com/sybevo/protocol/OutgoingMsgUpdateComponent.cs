namespace com.sybevo.protocol {

	   public class OutgoingMsgUpdateComponent : OutgoingMessage {

	    	private const sbyte T_TICKER = 1;
	    	private const sbyte T_TABLE = 2;
	    	private const sbyte T_CANVAS = 3;
	    	private const sbyte T_WORDLIST = 4;

	    	/// <summary>
	    	/// The false is the flag SiteMessage calls large, so this message goes out in the form
	    	/// without the four-byte length.
	    	/// </summary>
	    	public OutgoingMsgUpdateComponent( sbyte type ) : base( type, false ) {}

		   	/// <summary>
		   	/// A null item writes nothing; otherwise a one-item list with the given tag is followed
		   	/// by the embedded message.
		   	/// </summary>
		   	public void setTicker( OutgoingMsgUpdateTicker item ) {
		   		// A null component writes no tag at all, so the receiver sees that kind of update
		   		// as absent.
		   		if( item != null ) {
		   			writeList( T_TICKER, 1 );
		   			writeMessageType( item );
		   		}
		   	}

		   	public void setTable( OutgoingMsgUpdateTable item ) {
		   		if( item != null ) {
		   			writeList( T_TABLE, 1 );
		   			writeMessageType( item );
		   		}
		   	}
		   	
		   	public void setCanvas( OutgoingMsgUpdateCanvas item ) {
		   		if( item != null ) {
		   			writeList( T_CANVAS, 1 );
		   			writeMessageType( item );
		   		}
		   	}
		   	
		   	public void setWordlist( OutgoingMsgUpdateWordlist item ) {
		   		if( item != null ) {
		   			writeList( T_WORDLIST, 1 );
		   			writeMessageType( item );
		   		}
		   	}
		}

}
