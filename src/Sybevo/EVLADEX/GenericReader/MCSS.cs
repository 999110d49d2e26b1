/*
 * Holds the style sheet received from the server in static state: a string-keyed table that maps
 * style scopes to colour positions, gradient codes or font positions, plus the colour and font
 * arrays those positions index. parseMCSS must run first. Until then getColorPos returns -1, so
 * getColor returns white, and getFont falls back to MFont's default fonts. Lookups try the most
 * specific key first and fall back from page and component scopes to wider ones. fillRect decodes
 * a colour value either as one palette index or as a two-colour gradient.
 */
using System;
using System.Collections;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
	public class MCSS
	{
		/// <summary>
		/// Counts how often each resolved font key is used; it is written only by add.
		/// </summary>
		private static Hashtable keyCount = new Hashtable();

		//Select MFont type
		private const sbyte MFONT_DEFAULT = 0;
		public const sbyte MFONT_SEL = 1;
		public const sbyte MFONT_UNSEL = 2;

		//Color Type
		public const sbyte BG_COLOR = 3;
		public const sbyte BORDER_COLOR = 4;
		public const sbyte SELECT_COLOR = 5;
		public const sbyte UNSELECT_COLOR = 6;
		private const sbyte DEFAULT_COLOR = 7;

		//Select item type
		public const sbyte MENU = -1;
		public const sbyte FOOTER = -2;
		public const sbyte POPUP = -3;
		public const int TRANSPARENT = 1;

		/// <summary>
		/// Current page number, the first scope part of page-level lookup keys; it must be set
		/// before styles for that page are resolved.
		/// </summary>
		public static int page;

		private static MFont[] FONTS;
		private static int[] COLORS;
		
		/// <summary>
		/// Keys are decimal strings: [page]:[component id].type, [component id].type, [page]:type
		/// or type, e.g. page 2, component 15, SELECT_COLOR 5 -&gt; "2:15.5"; the separators keep
		/// the scopes apart.
		/// </summary>
		private static Hashtable lookup;

		//For debugging
		private static int[] colorCount;
		/// <summary>
		/// Per-position hit counters printed by getDebugInfo; fontCount is incremented in getFont,
		/// while colorCount is only allocated in parseMCSS.
		/// </summary>
		private static int[] fontCount;

		/// <summary>
		/// Rebuilds the lookup table in three passes: global defaults keyed by type, component
		/// entries keyed "id.type", and page entries keyed "page:id.type". An item stores its
		/// gradient when that exceeds 32767 (256*128-1), otherwise its palette position.
		/// Hashtable.Add throws on a repeated key, so each key may occur only once per message.
		/// </summary>
		public static void parseMCSS(IncomingMsgResponseMCSS mcss)
		{
			lookup = new Hashtable();
			IncomingMsgMCSSItem[] items = mcss.getDefaults();
			for (int i=0; i<items.Length; i++)
			{
				if(items[i].getGradient()>256 * 128 - 1) {
					lookup.Add(Convert.ToString(items[i].getType()),items[i].getGradient());	
				} else {
					lookup.Add(Convert.ToString(items[i].getType()),items[i].getPos());	
				}
			}
			
			IncomingMsgMCSSComp[] comps = mcss.getComps();
			if (comps != null) {
				for (int i=0; i<comps.Length; i++)
				{
					String cssIdentifier = Convert.ToString(comps[i].getId());
					items = comps[i].getItems();
                    
					for (int j=0; j<items.Length; j++)
					{
						if(items[j].getGradient()>256 * 128 - 1) {
							lookup.Add(cssIdentifier+"."+items[j].getType(),items[j].getGradient());	
						} else {
							lookup.Add(cssIdentifier+"."+items[j].getType(),items[j].getPos());	
						}
					}
				}
			}
			IncomingMsgMCSSPage[] pages = mcss.getPages();
			if (pages != null) {
				for (int i=0; i<pages.Length; i++)
				{
					String pageIdentifier = Convert.ToString(pages[i].getId());
					comps = pages[i].getItems();

					for (int k=0; k<comps.Length; k++)
					{
						String cssIdentifier = pageIdentifier+":"+Convert.ToString(comps[k].getId());
						items = comps[k].getItems();
                    
						for (int j=0; j<items.Length; j++)
						{
							if(items[j].getGradient()>256 * 128 - 1) {
								lookup.Add(cssIdentifier+"."+items[j].getType(),items[j].getGradient());	
							} else {
								lookup.Add(cssIdentifier+"."+items[j].getType(),items[j].getPos());	
							}
						}
					}
				}
			}
			
			//Get Colors
			COLORS = mcss.getColors();
			
			//Get Fonts
			FONTS = new MFont[mcss.getTotalfontsize()];
			// Each font message yields one MFont per colour, written at the matching slot from
			// getPos(), so those positions must lie below getTotalfontsize.
			IncomingMsgMCSSFont[] font = mcss.getFonts();
			for (int i=0; i<font.Length; i++)
			{
				IncomingMsgMCSSFont f = font[i];
				for (int j=0; j<f.getColors().Length; j++)
				{
					FONTS[f.getPos()[j]]= new MFont(
					                                f.getFontdata(), 
					                                f.getColors()[j], 
					                                f.getLitefont());
				}
			}
			colorCount = new int[COLORS.Length];
			fontCount = new int[FONTS.Length];
		}

		/// <summary>
		/// Tries, in order: page:comp.type, page:comp.default, comp.type, comp.default, page:type,
		/// type and default, and returns 0 when none exists. For example, with page 2, component 15
		/// and SELECT_COLOR, where only "15.7" is present, the lookup resolves on the fourth try.
		/// </summary>
		public static int getColorPos(int cssIdentifier, int colorType)
		{
			if(lookup==null) {
				return -1;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(page).Append(':').Append(cssIdentifier).Append('.').Append(colorType);
			Object index;
			if ((index=lookup[sb.ToString()])==null) {
				sb.Remove(0,sb.Length);
				sb.Append(page).Append(':').Append(cssIdentifier).Append('.').Append(DEFAULT_COLOR);
				if ((index=lookup[sb.ToString()])==null) {
					sb.Remove(0,sb.Length);
					sb.Append(cssIdentifier).Append('.').Append(colorType);
					if ((index=lookup[sb.ToString()])==null) {
						sb.Remove(0,sb.Length);
						sb.Append(cssIdentifier).Append('.').Append(DEFAULT_COLOR);
						if ((index=lookup[sb.ToString()])==null) {
							sb.Remove(0,sb.Length);
							sb.Append(page).Append(':').Append(colorType);
							if ((index=lookup[sb.ToString()])==null) {
								sb.Remove(0,sb.Length);
								sb.Append(colorType);
								if ((index=lookup[sb.ToString()])==null) {
									sb.Remove(0,sb.Length);
									sb.Append(DEFAULT_COLOR);
									if ((index=lookup[sb.ToString()])==null) {
										return 0;
									}
								}
							}
						}
					}
				}
			}
			return Convert.ToInt32(index);
		}
		
		/// <summary>
		/// Out-of-range positions, including gradient codes, fall back to COLORS[0]; when no table
		/// has been parsed the result is white (0xFFFFFF).
		/// </summary>
		public static int getColor(int cssIdentifier, int colorType)
		{
			int index = MCSS.getColorPos(cssIdentifier, colorType);

			if (index == -1) {
				return 0xFFFFFF;
			} else if (index < COLORS.Length) {
				return COLORS[index];
			} else {
				return COLORS[0];
			}
		}
		
		public static int getColor(int pos)
		{
			if(pos<COLORS.Length){
				return COLORS[pos];
			} else {
				return COLORS[0];
			}
		}
		
		/// <summary>
		/// Follows the same fallback chain as getColorPos but without the page:type step, and ends
		/// at FONTS[0]. Only hits found in the table are tallied through add and fontCount.
		/// </summary>
		public static MFont getFont(int cssIdentifier, int fontType)
		{
			if(lookup==null) {
				if(fontType==MFONT_SEL) {
					return MFont.getDefaultSelLiteFont();
				} else {
					return MFont.getDefaultLiteFont();
				}
			}
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(page).Append(':').Append(cssIdentifier).Append('.').Append(fontType);
			Object index;
			if ((index=lookup[sb.ToString()])==null) {
				sb.Remove(0,sb.Length);
				sb.Append(page).Append(':').Append(cssIdentifier).Append('.').Append(MFONT_DEFAULT);
				if ((index=lookup[sb.ToString()])==null) {
					sb.Remove(0,sb.Length);
					sb.Append(cssIdentifier).Append('.').Append(fontType);
					if ((index=lookup[sb.ToString()])==null) {
						sb.Remove(0,sb.Length);
						sb.Append(cssIdentifier).Append('.').Append(MFONT_DEFAULT);
						if ((index=lookup[sb.ToString()])==null) {
							sb.Remove(0,sb.Length);
							sb.Append(fontType);
							if ((index=lookup[sb.ToString()])==null) {
								sb.Remove(0,sb.Length);
								sb.Append(MFONT_DEFAULT);
								if ((index=lookup[sb.ToString()])==null) {
									return FONTS[0];
								}
							}
						}
					}
				}
			}

			add(sb.ToString());				
			fontCount[Convert.ToInt32(index)]++;

			return  FONTS[Convert.ToInt32(index)];
		}
	
		public static void getDebugInfo()
		{
			if (colorCount != null) {
				for (int i=0; i<colorCount.Length; i++)
				{
					System.Diagnostics.Debug.WriteLine("color["+i+"] = "+colorCount[i]);
				}

				for (int i=0; i<fontCount.Length; i++)
				{
					System.Diagnostics.Debug.WriteLine("font["+i+"] = "+fontCount[i]);
				}
			}
		}
		
		/// <summary>
		/// Bumps the counter for key; any exception is caught and discarded.
		/// </summary>
		private static void add(String key)
		{
			Object count = keyCount[key];
			try 
			{
				if (count != null) 
				{
					keyCount[key] = Convert.ToInt32(count)+1;
				} else {
					keyCount.Add(key, 1);
				}
			}
			catch (Exception ex) {
				ex.ToString();
			}
		}

		/// <summary>
		/// pos packs the first palette index in bits 0-7, the second in bits 8-15 and a direction
		/// in bits 16-19. A missing palette or an out-of-range index fills white. A pos that is
		/// itself a valid palette index fills one colour, skipped when that colour equals
		/// TRANSPARENT; anything larger draws a gradient.
		/// </summary>
		public static void fillRect(Graphics g, int pos, int x, int y, int w, int h)
		{
			int c1idx;
			int c2idx;
			if (COLORS == null || (c1idx = pos & 0x00FF) >= COLORS.Length || (c2idx = (pos >> 8) & 0x00FF) >= COLORS.Length) {
				g.setColor(0xFFFFFF);
				g.fillRect(x, y, w, h);
			} else if (pos >= COLORS.Length) {
				// Returning early on a zero width or height also keeps colorSize from being 0 in
				// the divisions below.
				if (w == 0 || h == 0) {
					return;
				}
				int tmp = COLORS[c1idx];
				int[] c1 = {(tmp >> 16) & 0xFF, (tmp >> 8) & 0xFF, tmp & 0xFF};
				tmp = COLORS[c2idx];
				int[] c2 = {(tmp >> 16) & 0xFF, (tmp >> 8) & 0xFF, tmp & 0xFF};
				int direction = (pos >> 16) & 0x0F;
				// Direction 1 draws one horizontal line per pixel row over h; any other value
				// draws vertical lines across w.
				int colorSize = (direction == 1)? h : w;
				int[] dC = new int[3];
				int[] R = new int[3];
				int[] error = new int[3];
				// Each channel runs from c2 toward c1: dC is the whole step per line and R the
				// remainder, which accumulates in error and is paid out one unit at a time. For
				// example, red from 100 to 200 over 30 lines gives dC 3 and R 10, so the lines
				// read 100, 103, 106, 110, and so on.
				dC[0] = (c1[0]-c2[0])/colorSize;
				dC[1] = (c1[1]-c2[1])/colorSize;
				dC[2] = (c1[2]-c2[2])/colorSize;
				R[0] = (c1[0]-c2[0])%colorSize;
				R[1] = (c1[1]-c2[1])%colorSize;
				R[2] = (c1[2]-c2[2])%colorSize;
				int p1 = c2[0];
				int p2 = c2[1];
				int p3 = c2[2];
				for (int i = 0; i < colorSize; i++) {
					if (error[0] >= colorSize) {
						p1++;
						error[0] -= colorSize;
					} else if (error[0] <= -colorSize) {
						p1--;
						error[0] += colorSize;
					}
					
					if (error[1] >= colorSize) {
						p2++;
						error[1] -= colorSize;
					} else if (error[1] <= -colorSize) {
						p2--;
						error[1] += colorSize;
					}
					
					if (error[2] >= colorSize) {
						p3++;
						error[2] -= colorSize;
					} else if (error[2] <= -colorSize) {
						p3--;
						error[2] += colorSize;
					}
					int c = p1 << 16 | p2 << 8 | p3;
					
					g.setColor(c);
					if (direction == 1) {
						g.drawLine(x, y+i, x+w-1, y+i);
					} else {
						g.drawLine(x+i, y, x+i, y+h-1);
					}
					error[0] += R[0];
					error[1] += R[1];
					error[2] += R[2];
					p1 += dC[0];
					p2 += dC[1];
					p3 += dC[2];
				}
			} else {
				if (COLORS[pos] != TRANSPARENT) {
					g.setColor(COLORS[pos]);
					g.fillRect(x, y, w, h);
				}
			}
	
		}
	}
}
