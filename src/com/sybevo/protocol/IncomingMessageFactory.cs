using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Turns the stream into a typed message using its first byte, then reads the body before
	/// returning it.
	/// </summary>
	public class IncomingMessageFactory 
	{	
		public static IncomingMessage parseMessage(Sybevo.EVLADEX.Jci.DataInputStream in_)
		{
			IncomingMessage im = null;
			// The type byte is consumed here, so the constructors start reading just after it.
			int type = in_.readByte();
			// Types outside 1 to 48 fall through every case. The method then returns null without
			// reading the body, and the stream stays positioned at that body.
			switch(type) 
			{
				case 1: 
					im = new IncomingMsgResponseSetup(in_, type);
					im.read();
					break;
				case 2: 
					im = new IncomingMsgResponseLoading(in_, type);
					im.read();
					break;	
				case 3: 
					im = new IncomingMsgResponseMCSS(in_, type);
					im.read();
					break;
				case 4: 
					im = new IncomingMsgMCSSItem(in_, type);
					im.read();
					break;	
				case 5: 
					im = new IncomingMsgMCSSComp(in_, type);
					im.read();
					break;
				case 6: 
					im = new IncomingMsgMCSSPage(in_, type);
					im.read();
					break;	
				case 7: 
					im = new IncomingMsgMCSSFont(in_, type);
					im.read();
					break;
				case 8: 
					im = new IncomingMsgPage(in_, type);
					im.read();
					break;	
				case 9: 
					im = new IncomingMsgRequest(in_, type);
					im.read();
					break;
				case 10: 
					im = new IncomingMsgComponent(in_, type);
					im.read();
					break;	
				case 11: 
					im = new IncomingMsgCalendarComp(in_, type);
					im.read();
					break;
				case 12: 
					im = new IncomingMsgCanvasComp(in_, type);
					im.read();
					break;	
				case 13: 
					im = new IncomingMsgCanvasItem(in_, type);
					im.read();
					break;
				case 14: 
					im = new IncomingMsgCheckBoxComp(in_, type);
					im.read();
					break;	
				case 15: 
					im = new IncomingMsgMString(in_, type);
					im.read();
					break;
				case 16: 
					im = new IncomingMsgContentPanel(in_, type);
					im.read();
					break;	
				case 17: 
					im = new IncomingMsgImageComp(in_, type);
					im.read();
					break;
				case 18: 
					im = new IncomingMsgImageMapComp(in_, type);
					im.read();
					break;	
				case 19: 
					im = new IncomingMsgRateItComp(in_, type);
					im.read();
					break;
				case 20: 
					im = new IncomingMsgShapeComp(in_, type);
					im.read();
					break;	
				case 21: 
					im = new IncomingMsgSoundComp(in_, type);
					im.read();
					break;
				case 22: 
					im = new IncomingMsgTabComp(in_, type);
					im.read();
					break;	
				case 23: 
					im = new IncomingMsgTableComp(in_, type);
					im.read();
					break;
				case 24: 
					im = new IncomingMsgTextComp(in_, type);
					im.read();
					break;	
				case 25: 
					im = new IncomingMsgTickerComp(in_, type);
					im.read();
					break;
				case 26: 
					im = new IncomingMsgUserInputComp(in_, type);
					im.read();
					break;	
				case 27: 
					im = new IncomingMsgVideoComp(in_, type);
					im.read();
					break;
				case 28: 
					im = new IncomingMsgCameraComp(in_, type);
					im.read();
					break;	
				case 29: 
					im = new IncomingMsgPageFooter(in_, type);
					im.read();
					break;
				case 30: 
					im = new IncomingMsgPageMenu(in_, type);
					im.read();
					break;	
				case 31: 
					im = new IncomingMsgResponseImage(in_, type);
					im.read();
					break;
				case 32: 
					im = new IncomingMsgResponseSound(in_, type);
					im.read();
					break;	
				case 33: 
					im = new IncomingMsgResponseUpdate(in_, type);
					im.read();
					break;
				case 34: 
					im = new IncomingMsgUpdateTicker(in_, type);
					im.read();
					break;	
				case 35: 
					im = new IncomingMsgUpdateTable(in_, type);
					im.read();
					break;
				case 36: 
					im = new IncomingMsgUpdateWordlist(in_, type);
					im.read();
					break;	
				case 37: 
					im = new IncomingMsgUpdateCanvas(in_, type);
					im.read();
					break;
				case 38: 
					im = new IncomingMsgUpdateCanvasItem(in_, type);
					im.read();
					break;	
				case 39: 
					im = new IncomingMsgEventCleanup(in_, type);
					im.read();
					break;
				case 40: 
					im = new IncomingMsgResponseError(in_, type);
					im.read();
					break;	
				case 41: 
					im = new IncomingMsgEventSound(in_, type);
					im.read();
					break;
				case 42: 
					im = new IncomingMsgEventVibrate(in_, type);
					im.read();
					break;	
				case 43: 
					im = new IncomingMsgEventWallPaper(in_, type);
					im.read();
					break;
				case 44: 
					im = new IncomingMsgEventRefresh(in_, type);
					im.read();
					break;	
				case 45: 
					im = new IncomingMsgEventRedirect(in_, type);
					im.read();
					break;
				case 46: 
					im = new IncomingMsgEventLocation(in_, type);
					im.read();
					break;	
				case 47: 
					im = new IncomingMsgEventAddressBook(in_, type);
					im.read();
					break;
				case 48: 
					im = new IncomingMsgWebComp(in_, type);
					im.read();
					break;		
			};
			return im;
		}
	}
}
