/*
 * Parses an image reply by reading tagged fields until the declared length is used up, keeping the
 * last value seen for each tag and skipping unknown tags, so callers read the image id,
 * parameters, byte data and done flag through the getters.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Image reply, and the only message here whose base constructor gets true. _done tells whether
	/// more parts are still to come for this image.
	/// </summary>
	public class IncomingMsgResponseImage : IncomingMessage 
	{
	
		private const sbyte T_IMAGEID = 1;
		private const sbyte T_PARAM1 = 2;
		private const sbyte T_PARAM2 = 3;
		private const sbyte T_IMAGEDATA = 4;
		private const sbyte T_SELECTIMAGEDATA = 5;
		private const sbyte T_DONE = 6;
		
		/// <summary>
		/// Stays false unless a T_DONE tag arrives, so a reply that omits the tag reads as not
		/// done.
		/// </summary>
		private bool _done;
		private int _imageId;
		private int _param1;
		private int _param2;
		/// <summary>
		/// Both byte arrays stay null when their tag is absent, and their getters then return null.
		/// </summary>
		private sbyte[] _imageData;
		private sbyte[] _selectImageData;
		
		
		public IncomingMsgResponseImage(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, true) 
		{
		}
	
		public override void read() 
		{
			// The loop relies on each read helper lowering _length by what it consumes. If a tag
			// repeats, the later value overwrites the earlier one.
			while (_length > 0) 
			{
				int t = readType();
				switch (t) 
				{
					case T_IMAGEID:
						_imageId =  readInt();
						break;
		
					case T_PARAM1:
						_param1 =  readInt();
						break;
					
					case T_PARAM2:
						_param2 =  readInt();
						break;
					
					case T_IMAGEDATA:
						_imageData =  readSbyteArray();
						break;
					
					case T_SELECTIMAGEDATA:
						_selectImageData =  readSbyteArray();
						break;
					
					case T_DONE:
						_done =  readBool();
						break;
					
					default:
						unknownSkip();
						break;
				}
			}
		}
	
		public int getImageid() {
			return _imageId;
		}
		public int getParam1() {
			return _param1;
		}
		public int getParam2() {
			return _param2;
		}
		public sbyte[] getImagedata() {
			return _imageData;
		}
		public sbyte[] getSelectimagedata() {
			return _selectImageData;
		}
		public bool getDone() {
			return _done;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("ResponseImage:{");
			sb.Append("imageId=");
			sb.Append(_imageId);
			sb.Append(",");
			sb.Append("param1=");
			sb.Append(_param1);
			sb.Append(",");
			sb.Append("param2=");
			sb.Append(_param2);
			sb.Append(",");
			sb.Append("imageData=");
			// Appending an sbyte array writes its type name, not its bytes.
			sb.Append(_imageData);
			sb.Append(",");
			sb.Append("selectImageData=");
			sb.Append(_selectImageData);
			sb.Append(",");
			sb.Append("done=");
			sb.Append(_done);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
