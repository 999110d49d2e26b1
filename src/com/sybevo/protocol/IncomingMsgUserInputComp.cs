/*
 * Parses a user-input component from a tagged message stream and exposes the values through
 * getters. read loops while _length is positive: it reads a tag, stores the matching field and
 * skips unknown tags through unknownSkip. Fields that never appear keep their defaults: empty
 * default text, a maximum length of 99, group id -1 and null for the word list and selection. The
 * T_SELECTED tag carries one embedded request, which IncomingMsgRequest parses from the same
 * stream.
 */
using System;
using System.Text;

using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol {

	#region UserInputComponent
		public class IncomingMsgUserInputComp : IncomingMessage {

 		   private const sbyte T_DEFAULTTEXT = 1;
		   private const sbyte T_MAXLENGTH = 2;
		   private const sbyte T_CONFIG = 3;
		   private const sbyte T_GROUPID = 4;
		   private const sbyte T_WORDLIST = 5;
		   private const sbyte T_SELECTED = 6;

		   private string _defaultText = "";
		   private short _maxLength = 99;
		   private sbyte _config;
		   private sbyte _groupId = -1;
		   private sbyte[] _wordList;
		   private IncomingMsgRequest _selected;

		   public IncomingMsgUserInputComp(DataInputStream _in, int type) : base( _in, type, false ) {}

		   public override void read() {
		   	while (_length > 0) {
		    	int type = readType();
		     	switch (type) {
		    	case T_DEFAULTTEXT:
		    			    	_defaultText = readString();
		    			    	break;
		    	case T_MAXLENGTH:
		    			    	_maxLength = readShort();
		    			    	break;
		    	case T_CONFIG:
		    			    	_config = readSbyte();
		    			    	break;
		    	case T_GROUPID:
		    			    	_groupId = readSbyte();
		    			    	break;
		    	case T_WORDLIST:
		    			    	_wordList = readSbyteArray();
		    			    	break;
		    	case T_SELECTED:
		    			    	int nbItems = readNbItems();
		    			    	// Any item count other than exactly one, or an embedded type other
		    			    	// than M_REQUEST, stops parsing with an ApplicationException.
		    			    	if( nbItems != 1 ) {
		    			    		throw new ApplicationException( "(T_SELECTED):Invalid number of items ("+nbItems+")");
		    			    	}
		    			    	int embType = readMsgType();
		    			    	if( embType != M_REQUEST ) {
		    			    		throw new ApplicationException( "Invalid embedded type: REQUEST  "+ embType);
		    			    	}
		    			    	_selected = new IncomingMsgRequest( _in, M_REQUEST );
		    			    	// The embedded request's length is taken off _length here, because
		    			    	// its bytes are read by _selected.read() rather than by this
		    			    	// object's own read calls.
		    			    	_length -= _selected.getLength();
		    			    	_selected.read();

		    			    	break;
		    	default:
		    			    	unknownSkip();
		    			    	break;
		    	}
		    }
		}
		   
		   public string getDefaulttext() {
		      return _defaultText;
		   }
		   public short getMaxlength() {
		      return _maxLength;
		   }
		   public sbyte getConfig() {
		      return _config;
		   }
	   	public sbyte getGroupid() {
	    	return _groupId;
	   	}
		   public sbyte[] getWordlist() {
		      return _wordList;
		   }
	   	public IncomingMsgRequest getSelected() {
	    	return _selected;
		   }
		   /// <summary>
		   /// The lowercase name means this does not override object.ToString, so it has to be
		   /// called explicitly to get this summary.
		   /// </summary>
		   public string toString() {
		   	StringBuilder sb = new StringBuilder();
		      sb.Append( "UserInputComp:{" );
		      sb.Append( "defaultText=" );
		      sb.Append( _defaultText );
		      sb.Append( "," );
		      sb.Append( "maxLength=" );
		      sb.Append( _maxLength );
		      sb.Append( "," );
		      sb.Append( "config=" );
		      sb.Append( _config );
		      sb.Append( "," );
		      sb.Append( "groupId=" );
		      sb.Append( _groupId );
		      sb.Append( "," );
		      sb.Append( "wordList=" );
		      sb.Append( _wordList );
		      sb.Append( "," );
		      sb.Append( "selected=" );
		      sb.Append( _selected );
		      sb.Append( "} " );
		      return "" + sb;
		   }
		   
		}
	#endregion UserInputComponent
	    

}
