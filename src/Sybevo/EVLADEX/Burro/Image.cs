/*
 * Wraps a System.Drawing.Bitmap decoded from image bytes, taken from a signed or unsigned byte
 * range or from an embedded resource re-encoded as PNG. Each createImage first passes the bytes
 * through convertTransparencyToMagenta, which makes nearly or fully transparent palette entries
 * opaque magenta and rewrites the CRCs of the two chunks it changed so the decoder accepts them.
 * Dispose releases the wrapped bitmap, which getImage hands out directly.
 */
using System;
using System.IO;

namespace Sybevo.EVLADEX.Burro
{
	public class Image : System.IDisposable
	{
		private System.Drawing.Bitmap _bitmap;
		
		#region IDisposable Members

		/// <summary>
		/// This releases the same bitmap that getImage returns, so callers must stop using that
		/// bitmap afterwards.
		/// </summary>
		public void Dispose()
		{
			_bitmap.Dispose();
		}

		#endregion

		public Image(System.Drawing.Bitmap image)
		{
			_bitmap = image;
		}
		
		/// <summary>
		/// Finds the PLTE and tRNS chunk types by scanning for their four ASCII letters, and
		/// returns unchanged when no tRNS is found. Any exception, such as an index past the end of
		/// the array, is caught and logged, and createImage then decodes whatever bytes the array
		/// holds.
		/// </summary>
		private static void convertTransparencyToMagenta(byte[] imageData)
		{
		    try {
		       int pos = 0;
		       int tOffset = 0;
		       for(;pos < imageData.Length; pos++)
		       {
		    	   if( imageData[pos] == 'P' &&
		    	       imageData[pos+1] == 'L' &&
		    	       imageData[pos+2] == 'T' &&
		    	       imageData[pos+3] == 'E' )
		    	   {
		    	       break;
		    	   }
		       }
		
		       for(; tOffset < imageData.Length; tOffset++ )
		       {
		    	   if( imageData[tOffset]   == 't' &&    // 74 (0x74) ASCII t
		    	       imageData[tOffset+1] == 'R' &&    // 82 (0x52) ASCII R
		    	       imageData[tOffset+2] == 'N' &&    // 78 (0x4E) ASCII N
		    	       imageData[tOffset+3] == 'S' )     // 83 (0x53) ASCII S
		    	   {
		    	       break;
		    	   }
		       }
	
		       if(tOffset == imageData.Length) return;
	
		       // The four bytes before a chunk type hold its big-endian length. For example, a
		       // tRNS length of 00 00 00 03 gives 3 alpha entries, one for each of the first three
		       // palette entries.
		       int palNumColors = ((imageData[tOffset - 1] & 0xff) | ((imageData[tOffset - 2] & 0xff) << 8) | ((imageData[tOffset - 3] & 0xff) << 16) | ((imageData[tOffset - 4] & 0xff) << 24));
				
		       int plte = pos, trns = tOffset;
		       // Skipping the 4 type letters leaves tOffset at alpha entry 0 and pos at the red
		       // byte of palette entry 0.
		       tOffset += 4;
		       pos += 4;
		
		       for(int i = 0; i < palNumColors; i++)
		       {
		    	   // An alpha of 32 or less becomes 255 and its palette entry becomes FF 00 FF.
		    	   // For example, alpha 0x10 turns that palette colour into opaque magenta.
		    	   // Palette entries are 3 bytes and alpha entries 1, hence the different steps.
		    	   if(imageData[tOffset] <= 32 )
		    	   {
		    	       imageData[tOffset] = (byte)0xff;
		    	       imageData[pos] =   (byte)0xff;
		    	       imageData[pos + 1] =   (byte)0x00;
		    	       imageData[pos + 2] =   (byte)0xff;
	
		    	   }
		    	   pos += 3;
		    	   tOffset++;
		       }
		       // Both chunks were changed, so both CRCs are rewritten from the saved type offsets.
		       updateCRC(imageData, plte);
		       updateCRC(imageData, trns);
		    } catch (Exception)
		    {
		       Console.WriteLine("Excpetion in convertTransparencyToMagenta");
		    }
		}
	
		/// <summary>
		/// Writes the CRC of the chunk whose type starts at offset, over its type and data, so the
		/// changed chunk is not rejected.
		/// </summary>
		private static void updateCRC(byte[] png, int offset)
		{
			// The CRC covers the 4 type bytes plus size data bytes. It is stored right after the
			// data, most significant byte first (i = 0 shifts by 24).
			int size = ((png[offset - 4] & 0xff) << 24) | ((png[offset - 3] & 0xff) << 16) | ((png[offset - 2] & 0xff) << 8) | (png[offset - 1] & 0xff);
			MFont.initCRCTable();
			int crc = MFont.crc(png, offset, size + 4);
			for (int i = 0; i < 4; i++)
				png[offset + 4 + size + i] = (byte)(crc >> (24 - 8 * i));
		}
	
		public static Image createImage(sbyte[] imageData, int imageOffset, int imageLength)
		{
			// convert the data to bytes
			byte[] data = new byte[imageLength];
			for(int i=0; i< imageLength; i++)
			{
				// The cast keeps the bit pattern, so -1 becomes 0xFF.
				data[i] = (byte) imageData[imageOffset + i];
			}

			convertTransparencyToMagenta(data);
			// The stream is left open because the Bitmap built from it may keep reading it for as
			// long as the Bitmap lives.
			MemoryStream ms = new MemoryStream (data);
			System.Drawing.Bitmap img = new System.Drawing.Bitmap(ms);
			return new Image(img);
		}
	
	    /// <summary>
	    /// The image is decoded from a copy of its imageLength bytes at imageOffset.
	    /// </summary>
	    public static Image createImage(byte[] imageData, int imageOffset, int imageLength)
	    {
			byte[] data = new byte[imageLength];
			Array.Copy(imageData, imageOffset, data, 0, imageLength);
	       convertTransparencyToMagenta(data);
			MemoryStream ms = new MemoryStream (data);
			System.Drawing.Bitmap img = new System.Drawing.Bitmap(ms);
			return new Image(img);
	    }

		public static Image createImage(string resourceName)
		{
			System.Drawing.Bitmap img = (System.Drawing.Bitmap) Sybevo.EVLADEX.GenericReader.Properties.Resources.ResourceManager.GetObject(resourceName);
			MemoryStream ms = new MemoryStream();
			
			// Re-encoding as PNG gives the patch step PNG chunks to search, whatever format the
			// resource was stored in.
			img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);			
			img.Dispose();
			
			// The stream's own buffer is rewritten, so the Bitmap reads the patched bytes from the
			// start.
			convertTransparencyToMagenta(ms.GetBuffer());
			ms.Position = 0;
			return new Image(new System.Drawing.Bitmap(ms));
		}

		public System.Drawing.Bitmap getImage()
		{
			return _bitmap;
		}

		public int getWidth()
		{ 
			return _bitmap.Size.Width;
		}

		public int getHeight()
		{ 
			return _bitmap.Size.Height;
		}
	}
}
