/*
 * Creates each outgoing message type with its fixed wire type code. Every call returns a new
 * instance, so callers can fill and send it without sharing state. The codes run from 1 to 17,
 * plus 34 for the ticker update and 48 for the component update.
 */
namespace com.sybevo.protocol
{
	using Sybevo.EVLADEX.Jci;

	public class OutgoingMessageFactory 
	{
	
		/// <summary>
		/// Each code goes to a constructor that takes a sbyte, so a new code must stay within -128
		/// to 127. Every method here uses its own code.
		/// </summary>
		public static OutgoingMsgRequestSetup mk_RequestSetup() 
		{
			return new OutgoingMsgRequestSetup(1);
		}
	
		public static OutgoingMsgRequestStartup mk_RequestStartup() 
		{
			return new OutgoingMsgRequestStartup(2);
		}
	
		public static OutgoingMsgHandset mk_Handset() 
		{
			return new OutgoingMsgHandset(3);
		}
	
		public static OutgoingMsgRequestPage mk_RequestPage() 
		{
			return new OutgoingMsgRequestPage(4);
		}
	
		public static OutgoingMsgSecondPass mk_SecondPass() 
		{
			return new OutgoingMsgSecondPass(5);
		}
	
		public static OutgoingMsgImage mk_Image() 
		{
			return new OutgoingMsgImage(6);
		}
	
		public static OutgoingMsgRequestSizeChanged mk_RequestSizeChanged() 
		{
			return new OutgoingMsgRequestSizeChanged(7);
		}
	
		public static OutgoingMsgRequestUpdate mk_RequestUpdate() 
		{
			return new OutgoingMsgRequestUpdate(8);
		}
	
		public static OutgoingMsgUpdateTable mk_UpdateTable() 
		{
			return new OutgoingMsgUpdateTable(9);
		}
	
		public static OutgoingMsgUpdateCanvas mk_UpdateCanvas() 
		{
			return new OutgoingMsgUpdateCanvas(10);
		}
	
		public static OutgoingMsgUpdateWordlist mk_UpdateWordlist() 
		{
			return new OutgoingMsgUpdateWordlist(11);
		}
	
		public static OutgoingMsgUpdateComponent mk_UpdateComponent() 
		{
			return new OutgoingMsgUpdateComponent(48);
		}
	
		public static OutgoingMsgUpdateTicker mk_UpdateTicker() 
		{
			return new OutgoingMsgUpdateTicker(34);
		}
	
		public static OutgoingMsgRequestRefresh mk_RequestRefresh() 
		{
			return new OutgoingMsgRequestRefresh(12);
		}
	
		public static OutgoingMsgAddressBook mk_AddressBook() 
		{
			return new OutgoingMsgAddressBook(13);
		}
	
		public static OutgoingMsgLocation mk_Location() 
		{
			return new OutgoingMsgLocation(14);
		}
	
		public static OutgoingMsgCamera mk_Camera() 
		{
			return new OutgoingMsgCamera(15);
		}
	
		public static OutgoingMsgErrorFeedback mk_ErrorFeedback() 
		{
			return new OutgoingMsgErrorFeedback(16);
		}
	
		public static OutgoingMsgUpdatePage mk_UpdatePage() 
		{
			return new OutgoingMsgUpdatePage(17);
		}	
	}
}
