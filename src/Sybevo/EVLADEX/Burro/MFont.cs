/*
 * Renders text in one of two modes. Lite mode measures and draws with an Arial System.Drawing
 * font, sized from the static small, medium and large sizes. Bitmap mode parses a byte stream into
 * glyph metrics, a table of glyph boundaries and an embedded PNG strip, and recolours the strip's
 * palette to the main color. In bitmap mode, measuring, drawing and wrap all use the same per-char
 * advance (width minus border, full space width), so wrapped lines fit when drawn. Accented
 * Latin-1 letters are drawn as their base letter plus a separate accent glyph. setFontSize must
 * run before lite fonts are built, since the sizes start at 0.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
namespace Sybevo.EVLADEX.Burro {
public class MFont: IDisposable {

    // Interpretation of MCSS font size
    private static  int SMALL_FONT_SIZE;
    private static  int MEDIUM_FONT_SIZE;
    private static  int LARGE_FONT_SIZE;


    /// <summary>
    /// Only fonts built afterwards are affected: the constructor copies the size into its own Font.
    /// </summary>
    public static void setFontSize( int smallFontSize, int mediumFontSize, int largeFontSize) {
        SMALL_FONT_SIZE  = smallFontSize;
        MEDIUM_FONT_SIZE = mediumFontSize;
        LARGE_FONT_SIZE  = largeFontSize;
    }

    public static int getSmallFontSize() {
        return SMALL_FONT_SIZE;
    }

    public static int getMediumFontSize() {
        return MEDIUM_FONT_SIZE;
    }

    public static int getLargeFontSize() {
        return LARGE_FONT_SIZE;
    }


    // Two chars with decenders. Minor hack in getHeight() and drawSubString() for x, and y populating
    private const String DESCENDERS  = "gjpqy,;_|硿";

    // Layout anchors
    private const int HCENTER  = 1;
    /// <summary>
    /// HCENTER, RIGHT, BOTTOM and BASELINE are tested as bit flags of the layout argument in
    /// drawSubstring. HCENTER wins over RIGHT, and BOTTOM over BASELINE, when both are set.
    /// </summary>
    private const int RIGHT    = 8;
    private const int BOTTOM   = 32;
    private const int BASELINE = 64;
    private const int TOP_LEFT = 20;

    /// <summary>
    /// Backs a Graphics that lite fonts use for MeasureString, so measuring needs no drawing
    /// target.
    /// </summary>
    public static System.Drawing.Bitmap measuringBitmap   = new System.Drawing.Bitmap( 1 ,1);
    public static System.Drawing.Graphics  measuringGraphics  = System.Drawing.Graphics.FromImage(measuringBitmap);

    protected    System.Drawing.Font baseFont;
    private      int fgColor;
    /// <summary>
    /// PNG strip holding every glyph in bitmap mode; null in lite mode, which Dispose allows for.
    /// </summary>
    private      Image font;
    /// <summary>
    /// Row height of the glyph strip in bitmap mode; in lite mode the measured height of "W".
    /// </summary>
    private      int height;
    private      int baseline;
    /// <summary>
    /// 1 in bitmap mode and 0 in lite mode; added per line by getHeight(ArrayList) and the list
    /// drawString.
    /// </summary>
    private      int leading;
    private      int space;
    /// <summary>
    /// Pixels by which neighbouring bitmap glyphs overlap; subtracted from the advance of every
    /// glyph above ' ' and below 256.
    /// </summary>
    private      int border;

    /// <summary>
    /// Non-zero when the strip is split into rows 128 pixels wide, so glyph positions must be split
    /// into row and column.
    /// </summary>
    private      int lines;
    /// <summary>
    /// Glyph boundaries: char ch spans offset[ch-33] to offset[ch-32], and entries from 98 on bound
    /// the accent glyphs.
    /// </summary>
    private      short[] offset;

    /// <summary>
    /// Set when the height byte is above 100; it adds 9 offset entries and enables accent drawing.
    /// </summary>
    private      bool emea;
    private      bool mfontLite;

    #region Dispose
    public void Dispose() {
        if(font != null) {
            font.Dispose();
        }
    }
    #endregion

    /// <summary>
    /// Three zero bytes select Regular style, medium size and color 0 through the lite path.
    /// </summary>
    public static MFont getDefaultLiteFont() {
        sbyte[] temp =  new sbyte[3];
        return new MFont(temp, 0, true);
    }
    /// <summary>
    /// Same as getDefaultLiteFont except for color 0xff.
    /// </summary>
    public static MFont getDefaultSelLiteFont() {
        sbyte[] temp =  new sbyte[3];
        return new MFont(temp, 0xff, true);

    }

    public System.Drawing.Font getBaseFont() {
        return baseFont;
    }

    /// <summary>
    /// Lite mode reads only bytes 1 (style) and 2 (size); otherwise the whole array is parsed as a
    /// bitmap font. Only the bitmap path turns errors into ApplicationException.
    /// </summary>
    public MFont(sbyte[] font, int mainColor, bool lite) {

        // Rebuilds the shared static CRC table on each construction; updatePalette needs the table
        // before it rewrites the palette CRC.
        initCRCTable();

        mfontLite = lite;
        fgColor   = mainColor;

        if(mfontLite) {
            FontStyle fstyle = FontStyle.Regular ;
            // Unlisted style values stay Regular. Styles are not combined, so 3 gives Regular, not
            // bold italic.
            switch(font[1]){
                case 0:
                    fstyle = FontStyle.Regular ;
                    break;
                case 1:
                    fstyle = FontStyle.Bold ;
                    break;
                case 2:
                    fstyle = FontStyle.Italic ;
                    break;
                case 4:
                    fstyle = FontStyle.Underline ;
                    break;
            }
            int fsize;
            // Size byte 8 is small, 0 is medium and 16 is large; anything else falls back to
            // small. System.Drawing.Font rejects a size of 0, so setFontSize must already have
            // run.
            switch(
                font[2]
            ){
                case 8:
                    fsize = SMALL_FONT_SIZE;
                    break;
                case 0:
                    fsize = MEDIUM_FONT_SIZE;
                    break;
                case 16:
                    fsize = LARGE_FONT_SIZE;
                    break;
                default:
                    fsize = SMALL_FONT_SIZE;
                    break;
            }
            baseFont = new System.Drawing.Font(
                "Arial", 
                fsize,
                fstyle
                );

            SizeF tempSize = new SizeF();
            tempSize = measuringGraphics.MeasureString ( "W" , baseFont);
            
            height = (int)tempSize.Height;
            baseline = height;
            leading = 0;
            
            tempSize = measuringGraphics.MeasureString ( " " , baseFont);
            space = (int)tempSize.Width;
            
            border = 0;
            lines = 0;
            offset = null;
            
            emea = true;

            return;
        }

        // Casting keeps each bit pattern (-1 becomes 255) before the bytes are read as a stream.
        byte[] tmp = new byte[font.Length];
        int i;
        for (i=0; i < font.Length;i++) {
            tmp[i] = (byte) font[i];
        }
        MemoryStream fs = new MemoryStream(tmp);

        try {
            fs.ReadByte(); // Major version
            fs.ReadByte(); // Minor version 
            fs.ReadByte(); // 7:4 size / 3:0 style
            // Header bytes 3 to 7 are the row flag, height (plus 100 when accents exist),
            // baseline, space width and glyph overlap.
            lines = fs.ReadByte();
            int hdata = fs.ReadByte();
            // Example: 112 gives height 12 with accent glyphs, and 12 gives height 12 without;
            // exactly 100 counts as no accents, with height 100.
            if(hdata-100>0){
                height = hdata-100;
                emea = true;
            }else{
                emea = false;
                height = hdata;
            }
            baseline = fs.ReadByte();
            leading  = 1;
            space    = fs.ReadByte();
            border   = fs.ReadByte();
            // 95 glyph boundaries cover the printable chars 33 to 126; accented fonts add 9
            // entries, for the extra 0x7f-0x82 glyphs and the accents read from index 98 on.
            offset   = new short[95+(emea?9:0)];
            for(int idx = 0; idx<(95+(emea?9:0));idx++) {
                int b0 = fs.ReadByte();
                int b1 = fs.ReadByte();
                // Each boundary is a big-endian 16-bit value; for example, bytes 0x01 0x2C give
                // 300.
                offset[idx] = (short) (((b0 & 0xff) << 8 | (b1 & 0xff)) & 0xffff);
            }            
            
            // Shared png data

            int b0p = fs.ReadByte(); int b1p = fs.ReadByte();  int pngLength = (((b0p & 0xff) << 8) | (b1p & 0xff));
            
            // Three more big-endian 16-bit fields follow the PNG length, all offsets into the PNG
            // bytes: the palette chunk start, the color entry (0xFFFF kept as -1) and the border
            // entry.
            int b0o = fs.ReadByte(); int b1o = fs.ReadByte();  int pngPalette = (((b0o & 0xff) << 8) | (b1o & 0xff));

            int b0r = fs.ReadByte(); int b1r = fs.ReadByte();  int colorOffset = (b0r==0xff && b1r == 0xff)?-1:(((b0r & 0xff) << 8) | (b1r & 0xff));
            
            int b0m = fs.ReadByte(); int b1m = fs.ReadByte();  int borderOffset = (((b0m & 0xff) << 8) | (b1m & 0xff));

            BinaryReader reader = new BinaryReader( fs );

            // The PNG is the rest of the stream after these fields; closing the reader also closes
            // the MemoryStream.
            byte[] result = new byte[pngLength];
            reader.Read(result, 0, result.Length);
            reader.Close();
            
            // A color entry of -1 or 0 leaves the PNG colors as stored. Passing -1 as the border
            // color means the border entry is never touched.
            if ( colorOffset > 0 )
                updatePalette(result, pngPalette, colorOffset, mainColor, borderOffset, -1);

            this.font = Image.createImage(result,0,pngLength);

        } catch (Exception e) {
            throw new ApplicationException(
              "MFont: "           
              + e);
        }
    } // End: MFont(url)    

    #region String Width methods incl. helper methods.
    /// <summary>
    /// Lite fonts measure the whole string at once; bitmap fonts sum per-char advances. Null gives
    /// 0 in both modes.
    /// </summary>
    public int stringWidth(String str) {
        if( mfontLite ) {
            if ( str == null || str.Length <= 0 )
                return 0;
            return (int) measuringGraphics.MeasureString ( str , baseFont).Width;
        }
        if (str == null) return 0;
        char[] array = str.ToCharArray();
        return substringWidth(array, 0, array.Length);
    }


    /// <summary>
    /// Each glyph overlaps its neighbour by border pixels, so the border is subtracted per glyph;
    /// a space advances by its own width, as drawSubstring draws them.
    /// </summary>
    private int substringWidth(char[] array, int offset, int len) {
        int width = 0;
        int endOffset = offset+len;
        for(int i=offset;i<endOffset;i++) {
            // Example: "Ab" with widths 7 and 6 and border 1 gives 6 + 5 = 11.
            width += charWidth(array[i]) - ((array[i] > ' ' && array[i] < 256) ? border : 0);
        }
        return width;
    }

    /// <summary>
    /// Returns a glyph's width from the boundary table. A space returns the space width, and other
    /// chars at or below ' ' or from 256 up return 0.
    /// </summary>
    private int charWidth(char ch) {
        if(mfontLite){
            if(ch == '\0') return 0;
            return (int) measuringGraphics.MeasureString (System.Convert.ToString(ch) , baseFont).Width;
        }

        if(ch >' ' && ch < 256) {
            // Accented letters are measured as their base letter, because drawSubstring draws the
            // accent over the base glyph with no extra advance. ß, ç, ¡ and ¿ have their own
            // glyphs at 0x7f-0x82, and every other char from 127 up becomes '.'.
            if(ch >= 127) { // Blarg! This is F-U-N!
                switch(ch){
                    case 'è':
                    case 'é':
                    case 'ê':
                        ch = 'e'; break;
                    case 'à':
                    case 'á':
                    case 'â':
                    case 'ã':
                    case 'ä':
                        ch = 'a'; break;
                    case 'ù':
                    case 'ú':
                    case 'û':
                    case 'ü':
                        ch = 'u'; break;
                    case 'ó':
                    case 'ô':
                    case 'õ':
                    case 'ö':
                        ch = 'o'; break;
                    case 'ì':
                    case 'í':
                    case 'î':
                        ch = 'i'; break;
                    case 'ñ':
                        ch = 'n'; break;
                    case 'ß':
                        ch = (char)0x7f; break;
                    case 'ç':
                        ch = (char)0x80; break;
                    case '¡':
                        ch = (char)0x81; break;
                    case '¿':
                        ch = (char)0x82; break;
                    default:
                        ch = '.';
                    break;
                }
                // A font without the accent glyphs has none for 0x7f-0x82 either.
                if (ch - 33 + 1 >= offset.Length) ch = '.';
            }
            // Example: 'A' (65) gives offset[33] - offset[32].
            return offset[ch - 33 + 1] - offset[ch - 33];
        } else {
            if(ch == ' ') return space;
        }
        return 0;
    }


    public int getHeight() {
        return height;
    }

    /// <summary>
    /// This is the height that BOTTOM layout lifts text by: full height if any char is in
    /// DESCENDERS, else baseline plus leading. Lite fonts give 0.
    /// </summary>
    public int getHeight(char[] array, int offset, int len) {
        if(mfontLite) return 0;
        int endOffset = offset+len;
        for(int i=offset;i<endOffset;i++) {
            char ch = array[i];
            if(MFont.DESCENDERS.IndexOf(ch) != -1) return height;
        }
        // Didn't find any decender letter. Return cap letter height
        return baseline + leading;
    }

    /// <summary>
    /// Example: with height 12 and leading 1, one line gives 12 and three lines give 39, so a
    /// single line leaves out the leading. Lite fonts give height times count.
    /// </summary>
    public int getHeight(ArrayList v) {
        if(mfontLite)
            return getHeight() * v.Count;
        if(v.Count == 1)   return height;
        return (height + leading) * v.Count;
    }

    public int getLeading() {
        return leading;
    }

    public int getColor() {
        return this.fgColor;
    }
    #endregion

    #region Drawing of strings : general methods.
    /// <summary>
    /// Lite fonts draw through g in this font's color and then restore g's previous color. Bitmap
    /// fonts return the advance drawSubstring reached, which can stop short at the clip's right
    /// edge.
    /// </summary>
    public int drawString(Graphics g, String str, int x, int y, int layout) {
        if(mfontLite){
            if ( str == null || str.Length <= 0 )
                return 0;

            int oldColor = g.getColor();
            g.setFont ( baseFont );
            g.setColor( this.fgColor );
            g.drawString( str , x , y , layout );
            g.setColor(oldColor);
            
            return stringWidth(str);
        }
        return drawSubstring(g, str.ToCharArray(), 0, str.Length, x, y, layout);        
    }

    /// <summary>
    /// Lines are placed one line height apart. Lines wholly above the clip, or starting at or below
    /// bottom, are skipped but still advanced past. The return value is the total advance; for
    /// example, 3 bitmap lines of height 12 with leading 1 give 39.
    /// </summary>
    public int drawString(Graphics g, ArrayList stringList, int x, int y, int bottom, int layout) {
        
        int size = (stringList!=null)?stringList.Count: 0;
        if(size <= 0) {
            return 0;
        }

        if(mfontLite){
            int oldColor = g.getColor();
            g.setFont ( baseFont );
            g.setColor( this.fgColor );
            int yanch = y;

            int h = getHeight();

            for(int i = 0; i < size; i++) {
                string str = (string)stringList[i];
                if ((yanch+h) >= g.getClipY()
                    && yanch < bottom
                    ) {
                    g.drawString( str , x , yanch , layout );
                }
                yanch += h;
            }
            g.setColor(oldColor);
            

            return (yanch - y);
        }
        int yanchor = y;
        int height = (this.height+leading);
        for(int i = 0; i < size; i++) {
            string str = (string)stringList[i];
            if ((yanchor+height) >= g.getClipY()
                && yanchor < bottom
                ) {
                drawSubstring(g, str.ToCharArray(), 0, str.Length, x, yanchor, layout);
                
            }
            yanchor += height;
        }
        return (yanchor - y);
    }

    #endregion

    #region Drawing of MCSS fonts
    /// <summary>
    /// Draws each glyph by clipping to its box and drawing the whole strip shifted so that only
    /// that glyph falls inside. Returns the horizontal advance, and stops early once x passes the
    /// clip's right edge.
    /// </summary>
    private int drawSubstring(Graphics g, char[] array, int offset, int len, int x, int y, int layout) {

        // The caller's clip is saved here and restored before each glyph, before each accent, on
        // early exit and at the end, so one glyph's clipRect never carries over to the next.
        int clipMinX = g.getClipX();
        int clipMinY = g.getClipY();
        int clipMaxWidth  = g.getClipWidth();
        int clipMaxHeight = g.getClipHeight();

        if((layout & HCENTER )  != 0) {
            // Example: a width of 41 with HCENTER moves x left by 20.
            x -= substringWidth(array, offset, len) >> 1;
        } else if((layout & RIGHT ) != 0) {
            x -= substringWidth(array, offset, len);
        }

        if((layout & BOTTOM ) != 0) {
            y -= getHeight(array, offset, len);
        } else if((layout & BASELINE ) != 0) {
            y -= baseline;
        }

        int horzAdvance = 0;
        int endOffset = offset + len;
        int fontIndex = -1; // -1: none, 0-4: lower letters a,e,i,o,u
        int accent = 0;
        for(int i=offset;i<endOffset;i++) {

            if(x > clipMinX + clipMaxWidth) {
                g.setClip(clipMinX, clipMinY, clipMaxWidth, clipMaxHeight);
                return horzAdvance;
            }

            // fontIndex picks the accent glyph at offset[98 + fontIndex]: grave forms get 0, acute
            // 1, circumflex 2, tilde 3 and diaeresis 4. accent is added to both the accent's x
            // position and its clip width.
            fontIndex = -1;
            accent    = 0; // 0: no accent, 1: accent backwards
            char ch = array[i];

            if(ch == ' ') {
                x += space;
                horzAdvance += space;
            } else if(ch >' ' && ch < 256) {
                if(ch >= 127) { // Blarg! This is F-U-N!
                    switch(ch){
                        case 'è':
                            ch = 'e';
                            fontIndex = 0;
                            accent = 1;
                        break;
                        case 'é':
                            ch = 'e';
                            fontIndex = 1;
                            accent = 1;
                            break;
                        case 'ê':
                            ch = 'e';
                            fontIndex = 2;
                            accent = 1;
                            break;
                        case 'à':
                            ch = 'a';
                            fontIndex = 0;
                            accent = 1;
                            break;
                        case 'á':
                            ch = 'a';
                            fontIndex = 1;
                            accent = 1;
                            break;
                        case 'â':
                            ch = 'a';
                            fontIndex = 2;
                            accent = 1;
                            break;
                        case 'ã':
                            ch = 'a';
                            fontIndex = 3;
                            accent = 1;
                            break;
                        case 'ä':
                            ch = 'a';
                            fontIndex = 4;
                            accent = 1;
                            break;
                        case 'ù':
                            ch = 'u';
                            fontIndex = 0;
                            accent = 1;
                            break;
                        case 'ú':
                            ch = 'u';
                            fontIndex = 1;
                            accent = 1;
                            break;
                        case 'û':
                            ch = 'u';
                            fontIndex = 2;
                            accent = 1;
                            break;
                        case 'ü':
                            ch = 'u';
                            fontIndex = 4;
                            accent = 1;
                            break;
                        case 'ó':
                            ch = 'o';
                            fontIndex = 1;
                            accent = 1;
                            break;
                        case 'ô':
                            ch = 'o';
                            fontIndex = 2;
                            accent = 1;
                            break;
                        case 'õ':
                            ch = 'o';
                            fontIndex = 3;
                            accent = 1;
                            break;
                        case 'ö':
                            ch = 'o';
                            fontIndex = 4;
                            accent = 1;
                            break;
                        case 'ì':
                            ch = 'i';
                            fontIndex = 0;
                            accent = -1;
                            break;
                        case 'í':
                            ch = 'i';
                            fontIndex = 1;
                            accent = 0;
                            break;
                        case 'î':
                            ch = 'i';
                            fontIndex = 2;
                            accent = -1;
                            break;
                        case 'ñ':
                            ch = 'n';
                            fontIndex = 3;
                            accent = 1;
                            break;
                        case 'ß':
                            ch = (char)0x7f;
                            break;
                        case 'ç':
                            ch = (char)0x80;
                            break;
                        case '¡':
                            ch = (char)0x81;
                            break;
                        case '¿':
                            ch = (char)0x82;
                            break;
                        default:
                            ch = '.';
                        break;
                    }
                    // Fonts without accent glyphs have no entries for 0x7f-0x82, so those chars
                    // fall back to '.'.
                    if (ch - 33 + 1 >= this.offset.Length) ch = '.';
                }

                // Example: 'e' (101) starts at offset[68] and ends at offset[69].
                int pos      = this.offset[ch - 33];
                int charWidth = this.offset[ch - 33 + 1] - pos;

                int lowPos;
                if(!emea) lowPos = 0;
                else lowPos = this.offset[98 + fontIndex];

                // For unaccented chars in an accent font, fontIndex is -1, so lowPos and
                // accentWidth come from offset[97] and offset[98]; they are used only when
                // fontIndex >= 0.
                int accentWidth = emea?this.offset[98 + fontIndex + 1] - lowPos : 0;

                // A glyph ending left of the clip is not drawn but still advances x, so later
                // glyphs keep their places.
                if(x + charWidth - border < clipMinX) {
                    x += charWidth - border;
                    horzAdvance += charWidth - border;
                } else {
                    // Find x and y pos of char in font image:
                    int lineFactor = 0;
                    int lowFactor  = 0;
                    // With rows 128 pixels wide, pos 300 gives row 2 and column 44, so the strip
                    // is drawn at x-44, y-2*height.
                    if(lines != 0) {
                        while(pos >= 128) {
                            pos -= 128;
                            lineFactor ++;
                        }
                        while(lowPos >= 128) {
                            lowPos -= 128;
                            lowFactor ++;
                        }
                    }

                    // Restore clip at the end of each character
                    g.setClip(clipMinX, clipMinY, clipMaxWidth, clipMaxHeight);

                    // Set temp clipping area for char
                    if(ch=='i' && fontIndex>=0) { // Hack for storing 'í' correctly in server!
                        g.clipRect(x,y+1,charWidth,height-1);
                    } else {
                        g.clipRect(x,y,charWidth,height);
                    }


                    g.drawImage(font, x-pos, y-lineFactor*height, TOP_LEFT);
                    // A glyph running past the end of its row continues at column 0 of the next
                    // row. The strip is drawn again so that column 0 lands where the first part
                    // ended.
                    if(lines != 0 && (pos + charWidth) > 128) {
                        // 2 step char
                        g.drawImage(font, x+(128-pos), y-(lineFactor+1)*height, TOP_LEFT);
                    }
                    
                    // Example: accent width 4 and accent 1 give a clip 5 wide that starts one
                    // pixel above y. A diaeresis clip gets 1 more pixel.
                    if(fontIndex >= 0) {
                        g.setClip(clipMinX, clipMinY, clipMaxWidth, clipMaxHeight);
                        // Draw accent
                        accentWidth = ( fontIndex == 4 )?accentWidth + 1:accentWidth;  // Fix for ugly 'ü'
                        if(ch=='i' && fontIndex>=0) { // Hack for wrong stored ìîí chars from db
                            g.clipRect(x-1,y-1,accentWidth+accent,height);
                        } else {
                            g.clipRect(x,y-1,accentWidth+accent,height);
                        } 

                        g.drawImage(font, x-lowPos + accent, y-lowFactor*height-1, TOP_LEFT);
                    }
                    // Advance matches substringWidth: the glyph width minus border.
                    x += charWidth - border;
                    horzAdvance += charWidth - border;
                } // End: if offscreen
            } // End: if supports char

        } // End: for each char

        // Restoring the saved clip leaves the caller's Graphics as it was passed in.
        g.setClip(clipMinX, clipMinY, clipMaxWidth, clipMaxHeight);
        return horzAdvance;
    }
    #endregion


    #region Text Wrapping Methods
    /// <summary>
    /// Drops the space at each break.
    /// </summary>
    public ArrayList wrap(string str, int width){
        return wrap( str, width, true);
    }


    
    /// <summary>
    /// Splits text into lines no wider than width, breaking at '\n' or the last space before the
    /// overflow; a word with no space is cut at the overflowing char, which moves to the next line,
    /// and a char wider than the whole width gets a line of its own.
    /// </summary>
    public ArrayList wrap(string str,int width, bool skipSpaceAfterBreak) {
        // Remove tabs, used to stop wrapping of text in the editbox.
        char tab = (char) 0x09;
        if(str != null)
            str = str.Replace( tab.ToString() , "" );

        ArrayList strings = new ArrayList();
        int strlen = (str == null) ? 0 : str.Length;
        if(strlen == 0) return strings;
        char[] array = str.ToCharArray();
        
        if(mfontLite){
            SizeF si = measuringGraphics.MeasureString ( str , baseFont);


            // Text under 64 chars with no newline that fits is returned as one line without
            // scanning; any other text is scanned char by char.
            if(strlen < 64 && str.IndexOf('\n') == -1 && si.ToSize().Width <= width) {
                // No linebreak in text which fits, don't iterate
                strings.Add(str);
                return strings;
            }
            
        } else {
            if(strlen < 64 && str.IndexOf('\n') == - 1 && substringWidth(array, 0, strlen) <= width) {
                // No linebreak in text which fits, don't iterate
                strings.Add(str);
                return strings;
            }
        }

        int startOffset = 0;
        int nextOffset = 0;
        // Wrap string until possible
        while (true){
            // Each pass builds one line from startOffset: count walks its chars and w holds their
            // width so far.
            startOffset = nextOffset;
            int endOffset = startOffset;
            int w = 0;
            // Find end of line:
            for(int count=1;;count++) {
                endOffset = startOffset + count - 1;
                // Whatever remains after the last break becomes the final line; empty remains add
                // nothing.
                if(endOffset >= strlen) {
                    // end of String
                    if(startOffset < strlen) {
                        strings.Add(new String(array, startOffset, strlen - startOffset));
                    }
                    return strings;
                }
                char ch = array[endOffset];
                w += charWidth(ch) - ((ch > ' ' && ch < 256) ? border : 0);

                // The newline is not part of the line, and spaces at the start of the next line
                // are skipped.
                if(ch == '\n') {
                    nextOffset = endOffset + 1;
                    while(nextOffset < strlen && array[nextOffset] == ' ') nextOffset ++;
                    strings.Add(new String(array, startOffset, endOffset - startOffset));
                    break;
                }

                if(w > width) {
                    while(endOffset > startOffset && array[endOffset] != ' ') endOffset--;
                    if(array[endOffset] == ' ') {
                        // Without skipping, the space stays at the end of this line and the next
                        // line starts after it.
                        if(skipSpaceAfterBreak) {
                            nextOffset = endOffset + 1;
                        } else {
                            // No skip
                            nextOffset = endOffset = endOffset + 1;
                        }
                        strings.Add(new String(array, startOffset, endOffset - startOffset));
                    } else {
                        // No space in text
                        nextOffset = startOffset + Math.Max(count - 1, 1);
                        strings.Add(new String(array, startOffset, nextOffset - startOffset));
                    }

                    break;
                }
            } // End: for each char in string
        } // End: while 

    }
    #endregion


    #region Updating of alpha palette
    /// <summary>
    /// Writes the red, green and blue bytes of mainColor (0xRRGGBB) into a PNG palette entry, then
    /// recomputes the palette chunk's CRC. The chunk is a 4-byte big-endian data length, a 4-byte
    /// type, the data and a CRC over type and data.
    /// </summary>
    private void updatePalette(byte[] pngBytes, int paletteChunk, int aabbccOffset, int mainColor, int ddeeffOffset, int borderColor) {
        
        int size = ((pngBytes[paletteChunk + 0] & 0xff) << 24) | ((pngBytes[paletteChunk + 1] & 0xff) << 16) | ((pngBytes[paletteChunk + 2] & 0xff) << 8) | (pngBytes[paletteChunk + 3] & 0xff);

        // Update clut data
        pngBytes[aabbccOffset+0] = (byte) (mainColor >> 16);
        pngBytes[aabbccOffset+1] = (byte) (mainColor >> 8);
        pngBytes[aabbccOffset+2] = (byte) (mainColor >> 0);

        // The border entry changes only for a positive offset and a non-negative color.
        if(ddeeffOffset > 0 && borderColor >= 0) {
            pngBytes[ddeeffOffset+0] = (byte) (borderColor >> 16);
            pngBytes[ddeeffOffset+1] = (byte) (borderColor >> 8);
            pngBytes[ddeeffOffset+2] = (byte) (borderColor >> 0);
        }

        // Update crc
        int crcValue = crc(pngBytes, paletteChunk + 4,  size + 4); // type + data

        // The CRC sits right after the data: chunk start + 4 length bytes + 4 type bytes + size,
        // stored big-endian.
        int offs = paletteChunk + 4 + 4 + size;

        pngBytes[offs+0] =  (byte) (crcValue >> 24);
        pngBytes[offs+1] =  (byte) (crcValue >> 16);
        pngBytes[offs+2] =  (byte) (crcValue >> 8);
        pngBytes[offs+3] =  (byte) (crcValue);


    }


    /// <summary>
    /// Fills the standard CRC-32 table with the reflected polynomial 0xEDB88320, as used for PNG
    /// chunks.
    /// </summary>
    internal static void initCRCTable() {
        for(int n = 0; n < 256; n++) {
            int c = n;
            for(int k = 0; k < 8; k++) {
                if((c & 1) != 0) {
                    c = (unchecked((int)0xEDB88320) ^ (int) (((uint)c) >> 1));
                } else {
                    c = (int) (((uint)c) >> 1);
                }
                // Written on every inner pass, but the value that remains is the one after all 8
                // shifts.
                CRC_TABLE[n] = c;
            }
        }
    }

    /// <summary>
    /// Standard CRC-32 over len bytes from offset: starts at all ones, does one table lookup per
    /// byte and inverts at the end. Example: the ASCII bytes "123456789" give 0xCBF43926.
    /// </summary>
    internal static int crc(byte[] buf, int offset, int len) {
        long c = 0xffffffff;
        while((--len) >= 0)
            c = CRC_TABLE[(int) (c ^ buf[offset++]) & 0xff] ^ (((uint) c) >> 8);
        return (int) (c ^ 0xffffffff);
    }

    /// <summary>
    /// Shared by every MFont and filled by initCRCTable.
    /// </summary>
    private static int[]    CRC_TABLE = new int[256];
    #endregion
} // End: Class Mfont

}
