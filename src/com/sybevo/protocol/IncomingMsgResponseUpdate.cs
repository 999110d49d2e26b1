/*
 * Parses an update response out of a shared input stream: read() loops while _length is positive,
 * takes one tag at a time, and stores either an integer id or one embedded update message (ticker,
 * table, wordlist or canvas). Each embedded message must be announced as exactly one item of its
 * expected message type. It is then constructed on the same stream and made to read its own body.
 * Tags that are not matched are handed to unknownSkip(). After read() the getters expose the
 * parsed parts, and toString() builds a one-line summary of them.
 */
using System;

namespace com.sybevo.protocol {

	/**
	 * 
	 * 
	 * <b>Elements:</b>
	 * <p>Embedded in {@link IncomingMsgGenericResponse GENERICRESPONSE.response}</p>
	 * <table border="1">
	 *   <tr>
	 *     <td><b>Type</b></td>
	 *     <td><b>Presence</b></td>
	 * 	 <td><b>Field</b></td>
	 * 	 <td><b>Description</b></td>
	 *   </tr>
	 *   <tr>
	 *     <td>{@link #T_ID}</td>
	 *     <td>Optional</td>
	 * 	 <td>INT32</td>
	 * 	 <td></td>
	 *   </tr>
	 *   <tr>
	 * 	 <td>{@link #T_TICKER}</td>
	 * 	 <td>Optional</td>
	 * 	 <td>{@link IncomingMsgUpdateTicker}</td>
	 * 	    <td></td>
	 *   </tr>
	 *   <tr>
	 *     <td>{@link #T_TABLE}</td>
	 * 	 <td>Optional</td>
	 * 	 <td>{@link IncomingMsgUpdateTable}</td>
	 * 	    <td></td>
	 *   </tr>
	 *   <tr>
	 * 	 <td>{@link #T_WORDLIST}</td>
	 * 	 <td>Optional</td>
	 * 	 <td>{@link IncomingMsgUpdateWordlist}</td>
	 * 	    <td></td>
	 *   </tr>
	 *   <tr>
	 * 	 <td>{@link #T_CANVAS}</td>
	 * 	 <td>Optional</td>
	 * 	 <td>{@link IncomingMsgUpdateCanvas}</td>
	 * 	    <td></td>
	 *   </tr>
	 * </table>
	 */
	public class IncomingMsgResponseUpdate : IncomingMessage {

		// All fields should be optional!
		private const sbyte T_ID = 1;
		/// <summary>
		/// Tag values compared against readType() in read(); a tag outside 1 to 5 falls to the
		/// default branch.
		/// </summary>
		private const sbyte T_TICKER = 2;
		private const sbyte T_TABLE = 3;
		private const sbyte T_WORDLIST = 4;
		private const sbyte T_CANVAS = 5;

		/// <summary>
		/// Fields that never appear in the stream keep their defaults: 0 for _id and null for the
		/// embedded messages.
		/// </summary>
		private int _id;
		private IncomingMsgUpdateTicker _ticker;
		private IncomingMsgUpdateTable _table;
		private IncomingMsgUpdateWordlist _wordlist;
		private IncomingMsgUpdateCanvas _canvas;

		/// <summary>
		/// Only passes the stream and type to the base class; nothing is parsed until read() is
		/// called.
		/// </summary>
		public IncomingMsgResponseUpdate( Sybevo.EVLADEX.Jci.DataInputStream _in, int type ) : base( _in, type, false ) {
		}

		public override void read() {

			// If _length is 0 at the start, the loop never runs and every field keeps its default.
			while ( _length > 0 ) {
				int t = readType();
				switch ( t ) {
					// A repeated tag overwrites the earlier value, so the last occurrence wins.
					case T_ID:
						_id = readInt();
						break;
					case T_TICKER:
						// The item count must be exactly 1; for example, a count of 0 or 2 throws
						// ApplicationException before any embedded data is read.
						int tickerItems = readNbItems();
						if ( tickerItems != 1 ) {
							throw new ApplicationException( "(T_TICKER):Invalid number of items (" + tickerItems + ")" );
						}
						int tickerType = readMsgType();
						if ( tickerType != M_UPDATETICKER )
						{
							throw new ApplicationException( "Invalid embedded type: UPDATETICKER  " + tickerType );
						}
						_ticker = new IncomingMsgUpdateTicker( this._in, M_UPDATETICKER );
						// The embedded message's length is subtracted from this message's
						// remaining _length before that message reads its body, and the order is
						// the same in every embedded case.
						this._length -= _ticker.getLength();
						_ticker.read();
						break;
					case T_TABLE:
						int tableItems = readNbItems();
						if ( tableItems != 1 ) {
							throw new ApplicationException( "(T_TABLE):Invalid number of items (" + tableItems + ")" );
						}
						int tableType = readMsgType();
						if ( tableType != M_UPDATETABLE )
						{
							throw new ApplicationException( "Invalid embedded type: UPDATETABLE  " + tableType );
						}
						_table = new IncomingMsgUpdateTable( this._in, M_UPDATETABLE );
						this._length -= _table.getLength();
						_table.read();
						break;
					case T_WORDLIST:
						int wordlistItems = readNbItems();
						if ( wordlistItems != 1 ) {
							throw new ApplicationException( "(T_WORDLIST):Invalid number of items (" + wordlistItems + ")" );
						}
						int wordlistType = readMsgType();
						if ( wordlistType != M_UPDATEWORDLIST )
						{
							throw new ApplicationException( "Invalid embedded type: UPDATEWORDLIST  " + wordlistType );
						}
						_wordlist = new IncomingMsgUpdateWordlist( this._in, M_UPDATEWORDLIST );
						this._length -= _wordlist.getLength();
						_wordlist.read();
						break;
					case T_CANVAS:
						int canvasItems = readNbItems();
						if ( canvasItems != 1 ) {
							throw new ApplicationException( "(T_CANVAS):Invalid number of items (" + canvasItems + ")" );
						}
						int canvasType = readMsgType();
						if ( canvasType != M_UPDATECANVAS )
						{
							throw new ApplicationException( "Invalid embedded type: UPDATECANVAS  " + canvasType );
						}
						_canvas = new IncomingMsgUpdateCanvas( this._in, M_UPDATECANVAS );
						this._length -= _canvas.getLength();
						_canvas.read();
						break;
					default:
						// Unmatched tags are passed to unknownSkip() so the loop can continue with
						// the next tag.
						unknownSkip();
						break;
				}
			}

		}

		/// <summary>
		/// These getters return 0 or null for any part that was absent or not yet read.
		/// </summary>
		public int getId() {
			return _id;
		}

		public IncomingMsgUpdateTicker getTicker() {
			return _ticker;
		}

		public IncomingMsgUpdateTable getTable() {
			return _table;
		}

		public IncomingMsgUpdateWordlist getWordlist() {
			return _wordlist;
		}

		public IncomingMsgUpdateCanvas getCanvas() {
			return _canvas;
		}

		public string toString() {
			System.Text.StringBuilder strB = new System.Text.StringBuilder();
			strB.Append( "ResponseUpdate:{" );

			strB.Append( "id=" );
			strB.Append( _id );
			strB.Append( "," );

			strB.Append( "ticker=" );
			// A null part appends nothing, so an absent ticker shows as "ticker=,".
			strB.Append( _ticker );
			strB.Append( "," );

			strB.Append( "table=" );
			strB.Append( _table );
			strB.Append( "," );

			strB.Append( "wordlist=" );
			strB.Append( _wordlist );
			strB.Append( "," );

			strB.Append( "canvas=" );
			strB.Append( _canvas );
			strB.Append( "} " );

			return strB.ToString();
		}
	}
}
