/*
 * Builds one parsed message from a binary stream that every message class shares. The leading byte
 * selects an IncomingMessage subclass, which is constructed over that same stream along with the
 * type value. Its read method then consumes the tagged fields of its body. Because each message
 * reads straight from the shared stream, a message must be fully read before the next type byte is
 * taken, and each case here keeps that order by calling read before returning.
 */
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Turns the stream into a typed message using its first byte, then reads the body before
	/// returning it.
	/// </summary>
	public class IncomingMessageFactory 
	{	
		/// <summary>
		/// Whatever read throws, such as the item-count and embedded-type exceptions in the rate-it
		/// select field, passes straight out of this method with the stream partly consumed, so the
		/// caller cannot resume at a message boundary.
		/// </summary>
		public static IncomingMessage parseMessage(Sybevo.EVLADEX.Jci.DataInputStream in_)
		{
			IncomingMessage im = null;
			// The type byte is consumed here, so the constructors start reading just after it.
			int type = in_.readByte();
			// Types outside 1 to 48 fall through every case. The method then returns null without
			// reading the body, and the stream stays positioned at that body.
			switch(type) 
			{
				// Each case pairs one type constant with one subclass. C# rejects duplicate case
				// labels, so each type byte maps to at most one class.
				case IncomingMessage.M_RESPONSESETUP: 
					im = new IncomingMsgResponseSetup(in_, type);
					im.read();
					break;
				case IncomingMessage.M_RESPONSELOADING: 
					im = new IncomingMsgResponseLoading(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_RESPONSEMCSS: 
					im = new IncomingMsgResponseMCSS(in_, type);
					im.read();
					break;
				case IncomingMessage.M_MCSSITEM: 
					im = new IncomingMsgMCSSItem(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_MCSSCOMP: 
					im = new IncomingMsgMCSSComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_MCSSPAGE: 
					im = new IncomingMsgMCSSPage(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_MCSSFONT: 
					im = new IncomingMsgMCSSFont(in_, type);
					im.read();
					break;
				case IncomingMessage.M_PAGE: 
					im = new IncomingMsgPage(in_, type);
					im.read();
					break;	
				// Requests also appear embedded inside other messages, such as the rate-it select
				// field. There the owning message constructs IncomingMsgRequest itself and adjusts
				// its own length, rather than going through this factory.
				case IncomingMessage.M_REQUEST: 
					im = new IncomingMsgRequest(in_, type);
					im.read();
					break;
				case IncomingMessage.M_COMPONENT: 
					im = new IncomingMsgComponent(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_CALENDARCOMP: 
					im = new IncomingMsgCalendarComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_CANVASCOMP: 
					im = new IncomingMsgCanvasComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_CANVASITEM: 
					im = new IncomingMsgCanvasItem(in_, type);
					im.read();
					break;
				case IncomingMessage.M_CHECKBOXCOMP: 
					im = new IncomingMsgCheckBoxComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_MSTRING: 
					im = new IncomingMsgMString(in_, type);
					im.read();
					break;
				case IncomingMessage.M_CONTENTPANEL: 
					im = new IncomingMsgContentPanel(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_IMAGECOMP: 
					im = new IncomingMsgImageComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_IMAGEMAPCOMP: 
					im = new IncomingMsgImageMapComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_RATEITCOMP: 
					im = new IncomingMsgRateItComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_SHAPECOMP: 
					im = new IncomingMsgShapeComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_SOUNDCOMP: 
					im = new IncomingMsgSoundComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_TABCOMP: 
					im = new IncomingMsgTabComp(in_, type);
					im.read();
					break;	
				// Objects of this class are what TableComp's constructor reads through the
				// component's getTable. Its body texts are row-major, so a well-formed body holds
				// rows times columns entries.
				case IncomingMessage.M_TABLECOMP: 
					im = new IncomingMsgTableComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_TEXTCOMP: 
					im = new IncomingMsgTextComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_TICKERCOMP: 
					im = new IncomingMsgTickerComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_USERINPUTCOMP: 
					im = new IncomingMsgUserInputComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_VIDEOCOMP: 
					im = new IncomingMsgVideoComp(in_, type);
					im.read();
					break;
				case IncomingMessage.M_CAMERACOMP: 
					im = new IncomingMsgCameraComp(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_PAGEFOOTER: 
					im = new IncomingMsgPageFooter(in_, type);
					im.read();
					break;
				case IncomingMessage.M_PAGEMENU: 
					im = new IncomingMsgPageMenu(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_RESPONSEIMAGE: 
					im = new IncomingMsgResponseImage(in_, type);
					im.read();
					break;
				case IncomingMessage.M_RESPONSESOUND: 
					im = new IncomingMsgResponseSound(in_, type);
					im.read();
					break;	
				// TableComp.callBack takes this reply type, pulls its table part through getTable
				// and applies the listed rows to the table cells.
				case IncomingMessage.M_RESPONSEUPDATE: 
					im = new IncomingMsgResponseUpdate(in_, type);
					im.read();
					break;
				case IncomingMessage.M_UPDATETICKER: 
					im = new IncomingMsgUpdateTicker(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_UPDATETABLE: 
					im = new IncomingMsgUpdateTable(in_, type);
					im.read();
					break;
				case IncomingMessage.M_UPDATEWORDLIST: 
					im = new IncomingMsgUpdateWordlist(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_UPDATECANVAS: 
					im = new IncomingMsgUpdateCanvas(in_, type);
					im.read();
					break;
				case IncomingMessage.M_UPDATECANVASITEM: 
					im = new IncomingMsgUpdateCanvasItem(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_EVENTCLEANUP: 
					im = new IncomingMsgEventCleanup(in_, type);
					im.read();
					break;
				case IncomingMessage.M_RESPONSEERROR: 
					im = new IncomingMsgResponseError(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_EVENTSOUND: 
					im = new IncomingMsgEventSound(in_, type);
					im.read();
					break;
				case IncomingMessage.M_EVENTVIBRATE: 
					im = new IncomingMsgEventVibrate(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_EVENTWALLPAPER: 
					im = new IncomingMsgEventWallPaper(in_, type);
					im.read();
					break;
				case IncomingMessage.M_EVENTREFRESH: 
					im = new IncomingMsgEventRefresh(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_EVENTREDIRECT: 
					im = new IncomingMsgEventRedirect(in_, type);
					im.read();
					break;
				case IncomingMessage.M_EVENTLOCATION: 
					im = new IncomingMsgEventLocation(in_, type);
					im.read();
					break;	
				case IncomingMessage.M_EVENTADDRESSBOOK: 
					im = new IncomingMsgEventAddressBook(in_, type);
					im.read();
					break;
				// A new message class is reachable only once a case for its type byte is added to
				// this switch.
				case IncomingMessage.M_WEBCOMP: 
					im = new IncomingMsgWebComp(in_, type);
					im.read();
					break;		
			};
			// A non-null result has always had read called on it, because every case assigns and
			// reads in the same step.
			return im;
		}
	}
}
