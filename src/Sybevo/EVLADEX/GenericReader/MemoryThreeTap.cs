/*
 * Edits a text field from phone keypad presses: repeated presses of one key cycle through that
 * key's letters in the shared THREE_TAP table, and suggestions appear in a popup drawn above the
 * box. keyPressed inserts or replaces characters in buffer, and tick commits a pending letter
 * after a pause through acceptKey. Every edit rewraps the text and recomputes the pixel cursor
 * through wrapString and calcCursor. Suggestions come either from a WordList or from values saved
 * earlier to an XML file beside the executable, keyed by six random letters plus the field id.
 * paint lays out the popup, and pointerPressed and the arrow keys walk it; parseTwoTap or
 * parseThreeTap must fill THREE_TAP before any instance gets keys or ticks.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Xml;
using OpenNETCF.Phone;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
	/**
		    * Memory TT Input Box
		    *
		    *	MemoryThreeTap controls text editing (dynamic string adjustments
		    *	with user input) based upon the key layout held in 'THREE_TAP'.
		    *	'THREE_TAP' is taken in as '|' delimited strings.  If only one character
		    *	per key is retrieved, then it is being controlled by a keypad oriented
		    *	numbering scheme.  Otherwise the keys 0 - 9 are followed by '*' and '#'.
		*/
	public class MemoryThreeTap : InputBox
	{
		/// <summary>
		/// The file sits in the executable's directory and holds the saved values of every id in
		/// one document, so clearMemory wipes all of them at once.
		/// </summary>
		private const string storageFileName = "Mem3Tap.xml";
		/// <summary>
		/// Shared by every instance. Entries 0-9 are the digit keys, 10 and 11 the star and pound
		/// keys, and in two-tap layouts 12-16 the extra letter keys. A 10-entry table switches
		/// keyPressed and tick to one character per press with no pending letter.
		/// </summary>
		public static Char[][] THREE_TAP = null;
		/// <summary>
		/// When true, the LEFT action deletes the character before the cursor instead of moving it;
		/// hidden boxes do the same whatever this is set to.
		/// </summary>
		public static bool LEFT_DELETE = false;

		/// <summary>
		/// special2Tap is set before parsing, so the flag changes even if parsing fails. A string
		/// of at most 10 characters gives one character per digit key, and a shorter one indexes
		/// past its end. Any exception, including one from a null string, is rethrown as the
		/// corrupted-value exception.
		/// </summary>
		public static void parseTwoTap( string twoTap )
		{
			special2Tap = true;

			try
			{
				if (twoTap.Length <= 10)
				{
					THREE_TAP = new Char[10][];
					for (int i = 0; i < 10; i++)
					{
						THREE_TAP[i] = new Char[1];
					}

					for (int i = 0; i < 10; i++)
					{
						THREE_TAP[i][0] = twoTap[i];
					}
				}
				else
				{
					// Splits on '|' into 17 entries. Once no separator is left, every remaining
					// entry gets the same leftover text: "ab|cd" yields entry 0 "ab" and entries
					// 1-16 "cd".
					THREE_TAP = new Char[17][];

					for (int i = 0; i < 17; i++)
					{

						int x = twoTap.IndexOf("|");

						if (x != -1)
						{
							THREE_TAP[i] = twoTap.Substring(0, x).ToCharArray();
							twoTap = twoTap.Substring(x + 1);
						}
						else
							THREE_TAP[i] = twoTap.ToCharArray();
					}
				}
			}
			catch (Exception excp)
			{
				throw new Exception("ThreeTap value corrupted");
			}
		}
		/// <summary>
		/// The new width is used only by the next wrapString; the lines already wrapped are not
		/// rebuilt here.
		/// </summary>
		public void setWidth( int width )
		{
			this.width = width;
		}
		public int getWidth( )
		{
			return this.width;
		}

		/// <summary>
		/// Same parsing as parseTwoTap, but with 12 entries (the digits, then star and pound), and
		/// it clears special2Tap so keyPressed uses the plain digit layout.
		/// </summary>
		public static void parseThreeTap( string threetap )
		{
			special2Tap = false;

			try
			{
				if (threetap.Length <= 10)
				{
					THREE_TAP = new Char[10][];
					for (int i = 0; i < 10; i++)
					{
						THREE_TAP[i] = new Char[1];
					}

					for (int i = 0; i < 10; i++)
					{
						THREE_TAP[i][0] = threetap[i];
					}
				}
				else
				{
					THREE_TAP = new Char[12][];

					for (int i = 0; i < 12; i++)
					{

						int x = threetap.IndexOf("|");

						if (x != -1)
						{
							THREE_TAP[i] = threetap.Substring(0, x).ToCharArray();
							threetap = threetap.Substring(x + 1);
						}
						else
							THREE_TAP[i] = threetap.ToCharArray();
					}
				}
			}
			catch (Exception excp)
			{
				throw new Exception("ThreeTap value corrupted");
			}
		}
		/// <summary>
		/// Records which parser ran last; keyPressed reads it to decide whether the extra letter
		/// keys map to table entries 12-16.
		/// </summary>
		private static bool special2Tap = false;
		/// <summary>
		/// Used twice: paint caps the popup rows with it, and storeMemory caps how many values of
		/// this id are written back.
		/// </summary>
		private int MAX_MEMORY;

		private StringBuilder buffer;
		private MFont font;
		private bool alphaNumeric;
		/// <summary>
		/// -1 means nothing is pending. -2 means a character was already placed and the cursor
		/// advanced, so only the state reset is owed. Any other value is the key code of a
		/// multi-letter key whose current letter sits at cursorPos, with the cursor not yet past
		/// it.
		/// </summary>
		private int lastKey;
		/// <summary>
		/// Index, within the pending key's letters, of the letter the next press of that key will
		/// show.
		/// </summary>
		private int letterIdx;
		/// <summary>
		/// Ticks since the last key press; tick commits a multi-letter key once this passes 3.
		/// </summary>
		private int count;
		private int cursorPos;
		private int cursorX;
		private int cursorY;
		/// <summary>
		/// Lines produced by font.wrap; calcCursor, upCursor and downCursor treat their lengths as
		/// consecutive slices of the shown text.
		/// </summary>
		private ArrayList wrapped;
		/// <summary>
		/// Pixel offset subtracted when drawing text and cursor; calcCursor changes it one
		/// lineHeight at a time.
		/// </summary>
		private int scroll;
		private int len;
		private int lineHeight;
		private int xpos;
		private int ypos;
		private int height;
		private int width;
		private bool cursorVisible;
		private sbyte maxShowing;
		/// <summary>
		/// Current suggestions, indexed by wordSelected and memoryStart; null means no popup.
		/// </summary>
		private String[] memory;
		/// <summary>
		/// Maps element name to text from the last loaded file. The first six characters of each
		/// name are random letters and the rest is the field id.
		/// </summary>
		private Hashtable record;
		private int rmsId;
		private int loadedId;
		private bool autoComplete;
		private bool autoFill;
		private bool boxShowing;
		/// <summary>
		/// Height of the popup as last painted; pointerPressed and getCursor use it to place the
		/// popup above ypos.
		/// </summary>
		private int boxHeight;
		private bool hidden;
		private WordList wordlist;
		/// <summary>
		/// Index into memory of the highlighted suggestion, or -1 for none.
		/// </summary>
		private sbyte wordSelected;
		/// <summary>
		/// First suggestion shown in the popup; rows before it are reached through the up-arrow
		/// strip.
		/// </summary>
		private sbyte memoryStart;
		private bool dropdown;

		private int selColor;
		private int unselColor;
		private int borderColor;

		/** Constructor
		    * 	- Creates a Memory TT Input Box
		    *
		    * @param font 	-	The font to is to be used
		    * @param string	-	The initial string
		    * @param len	-	The maximim input length
		    * @param x		-	the starting x position
		    * @param y		-	the starting y position
		    * @param h		-	the height of the input box
		    * @param w		-	the width of the input box
		*/
		public MemoryThreeTap( MFont font, string _string, int len, int x, int y, int h, int w, int sel, int unsel, int border )
		{
			// wrapped must exist before setString, because wrapString reads its Count. setString
			// comes last because it needs font, width and lineHeight to wrap the text and place
			// the cursor.
			this.font = font;
			this.alphaNumeric = true;
			this.lastKey = -1;
			this.letterIdx = 0;
			this.count = 0;
			this.len = len;

			this.selColor = sel;
			this.unselColor = unsel;
			this.borderColor = border;

			this.wrapped = new ArrayList();
			this.autoComplete = false;
			this.autoFill = false;
			this.dropdown = false;

			this.xpos = x;
			this.ypos = y;
			this.height = h;
			this.width = w;

			this.cursorVisible = false;
			this.lineHeight = font.getHeight() + font.getLeading();

			this.setString( _string );
		}

		/*
		    * setAutoComplete( int id )
		    *
		    * Sets the auto complete feature to look up the string
		    *	from the rms record identified by id.
		    *
		    * @param id - The rmsID
		*/
		public void setAutoComplete( int id )
		{
			// Up to five values of this id are kept on disk, and up to five rows are shown.
			this.MAX_MEMORY = 5;
			this.autoComplete = true;
			this.rmsId = id;
			this.loadMemory();
		}

		/*
		    * setAutoFill( int id )
		    *
		    * Sets the auto fill feature to look up the string
		    *	from the rms record identified by id.
		    *
		    * @param id - The rmsID
		*/
		public void setAutoFill( int id )
		{
			// With MAX_MEMORY at 1, storeMemory keeps only the latest value for this id.
			this.autoFill = true;
			this.MAX_MEMORY = 1;
			this.rmsId = id;
			this.loadMemory();

			if (this.record != null)
			{
				ArrayList a = new ArrayList();
				// Collects every stored value of this id; the first in Hashtable order becomes the
				// text.
				foreach (string key in this.record.Keys)
				{
					if (key.Substring(6).Equals(Convert.ToString(this.rmsId)))
					{
						a.Add(this.record[key]);
					}
				}
				this.memory = (String[])a.ToArray(typeof(String));

				if (this.memory != null && this.memory.Length > 0)
				{
					// setString also runs updateMemory, which fills memory with matching entries;
					// nulling it afterwards keeps the popup closed.
					this.setString(this.memory[0]);
					this.memory = null;
				}
				a.Clear();
			}

		}

		public void setWordList( WordList wl, bool dropdown )
		{
			// Here MAX_MEMORY only limits popup rows, since nothing is stored for word lists. In
			// dropdown mode typing is ignored and FIRE toggles the full list.
			this.MAX_MEMORY = 4;
			this.dropdown = dropdown;
			this.wordlist = wl;
			this.updateMemory();
		}

		/*
		    * hideString()
		    *
		    * 	Pseudo obfuscates the string with '*'.
		*/
		public void hideString()
		{
			// Besides drawing stars, hidden makes LEFT delete in keyPressed.
			this.hidden = true;
			this.wrapString();
			this.calcCursor();
		}

		/*
		    * setNumeric()
		    * 	sets the input method to numeric mode
		    *
		*/
		public void setNumeric()
		{
			this.alphaNumeric = false;
		}

		/*
		    * tick()
		    *
		    * @return	- if the last key was accepted or not
		*/
		public bool tick( )
		{
			// Toggles the cursor so it blinks. With a 10-entry table every tick calls acceptKey.
			// Otherwise the && delays the call until the fourth tick after the last press, because
			// keyPressed resets count to 0.
			this.cursorVisible = !this.cursorVisible;
			this.count++;

			if (MemoryThreeTap.THREE_TAP.Length == 10)
				return this.acceptKey();
			else
				return (this.count > 3 && this.acceptKey());
		}

		/*
		    * clear()
		    *
		    * 	clears the string
		*/
		public void clear( )
		{
			this.buffer = new StringBuilder();
		}

		public string getString( )
		{
			return this.buffer.ToString();
		}

		public void setString( String s )
		{
			this.buffer = new StringBuilder( s );
			this.cursorPos = this.buffer.Length;
			this.wrapString();
			this.calcCursor();
			this.updateMemory();
		}

		public int size( )
		{
			return this.buffer.Length;
		}

		public bool isMaxSize( )
		{
			return (len == this.buffer.Length);
		}

		public int getMaxSize( )
		{
			return len;
		}

		public StringBuilder getPasswordString( )
		{
			StringBuilder sb = new StringBuilder();
			// Every character becomes a star except, while lastKey is anything but -1, the last
			// one in the buffer: "abc" with lastKey 50 gives "**c".
			int len = buffer.Length;

			if (lastKey != -1)
				len--;

			for (int i = 0; i < len; i++)
				sb.Append('*');

			if (lastKey != -1)
				sb.Append(buffer[len]);

			return sb;
		}

		public bool isAlphaNumeric( )
		{
			return this.alphaNumeric;
		}

		/*
		    * clearChar()
		    *
		    * Clears the character before the cursor
		*/
		public bool clearChar( )
		{
			// Typing is disabled for dropdown boxes, so deletion is too.
			if (this.dropdown)
				return false;

			// Commits any pending letter first, so the character removed is a settled one and the
			// cursor already sits after it.
			this.acceptKey();

			if (this.buffer.Length > 0 && this.cursorPos > 0)
			{
				this.buffer.Remove(this.cursorPos - 1, 1);
				this.wrapString();
				this.backCursor();
				this.updateMemory();
				// -2 makes the next tick's acceptKey report true.
				this.lastKey = -2;
				return true;
			}

			return false;
		}

		/*
		    * keyPressed
		    *
		    * @param keyCode - Key that was pressed
		    * @param gameAction - Game Action that attached to the Key pressed
		    *
		    * @return - if more input is need or not
		*/
		public bool keyPressed( int keyCode, int gameAction )
		{
			bool returnValue = false;
			// Despite its name, this stays true only when a non-digit key carries one of the
			// handled movement or select actions. Every digit key and any other action clears it
			// and goes on to the input methods below.
			bool isNumberOrSpecial = true;
			this.count = 0;

			// Cursor Movement//
			if (!MemoryThreeTap.LEFT_DELETE && !this.hidden)
			{

				// Accept all keys except 0 - 9
				if (keyCode < GenericReaderCanvas.KEY_NUM0 || keyCode > GenericReaderCanvas.KEY_NUM9)
				{
					// Each movement first commits a pending letter, so cursorPos points past it
					// before the cursor moves.
					switch (gameAction)
					{
						// LEFT
						case GenericReaderCanvas.LEFT:
							this.acceptKey();
							if (this.buffer.Length > 0)
								this.backCursor();
							this.updateMemory();
							break;

						// RIGHT
						case GenericReaderCanvas.RIGHT:
							this.acceptKey();
							this.forwardCursor();
							break;

						// UP
						case GenericReaderCanvas.UP:
							this.acceptKey();
							returnValue = this.upCursor();
							break;

						// DOWN
						case GenericReaderCanvas.DOWN:
							this.acceptKey();
							returnValue = this.downCursor();
							break;

						// SELECT
						case GenericReaderCanvas.FIRE:
							// With a highlighted suggestion, FIRE takes it. Otherwise, in dropdown
							// mode, it opens the full list with the last word selected, or closes
							// an open one.
							if (this.boxShowing && this.wordSelected != -1)
							{
								this.acceptComplete();
								returnValue = true;
								break;
							}
							else if (this.dropdown)
							{
								if (this.memory == null)
								{
									this.memory = this.wordlist.getWords("");
									this.wordSelected = (sbyte)(this.memory.Length - 1);
								}
								else
								{
									this.memory = null;
									this.wordSelected = -1;
								}
								returnValue = true;
								break;
							}
							break;
						default:
							isNumberOrSpecial = false;
							break;
					}
				}
				else
					isNumberOrSpecial = false;
			}
			else
			{
				// Cursor movement without numbers
				if (keyCode < GenericReaderCanvas.KEY_NUM0 || keyCode > GenericReaderCanvas.KEY_NUM9)
				{
					switch (gameAction)
					{
						// LEFT
						case GenericReaderCanvas.LEFT:
							// In this mode LEFT removes the character before the cursor, the same
							// steps as clearChar without its dropdown check.
							this.acceptKey();
							if (this.buffer.Length > 0 && this.cursorPos > 0)
							{
								this.buffer.Remove(this.cursorPos - 1, 1);

								this.wrapString();
								this.backCursor();
								this.lastKey = -2;
							}
							this.updateMemory();
							break;

						// RIGHT
						case GenericReaderCanvas.RIGHT:
							this.acceptKey();
							this.forwardCursor();
							break;

						// UP
						case GenericReaderCanvas.UP:
							this.acceptKey();
							returnValue = this.upCursor();
							break;

						// DOWN
						case GenericReaderCanvas.DOWN:
							this.acceptKey();
							returnValue = this.downCursor();
							break;

						// SELECT
						case GenericReaderCanvas.FIRE:
							if (this.boxShowing && this.wordSelected != -1)
							{
								this.acceptComplete();
								returnValue = true;
								break;
							}
							else if (this.dropdown)
							{
								if (this.memory == null)
								{
									this.memory = this.wordlist.getWords("");
									this.wordSelected = (sbyte)(this.memory.Length - 1);
								}
								else
								{
									this.memory = null;
									this.wordSelected = -1;
								}
								returnValue = true;
								break;
							}
							break;
						default:
							isNumberOrSpecial = false;
							break;
					}
				}
				else
					isNumberOrSpecial = false;
			}

			// Input Methods
			if (!this.dropdown)
			{
				if (!isNumberOrSpecial)
				{
					// A 10-entry table means one character per key. In text mode the key code
					// itself is inserted. In numeric mode each table entry matching the key, in
					// either case, inserts its index as a digit (i + 48 is the character code of
					// digit i).
					if (MemoryThreeTap.THREE_TAP.Length == 10)
					{
						if (this.buffer.Length < len)
						{
							int size = this.buffer.Length;
							if (this.alphaNumeric)
								this.insertChar((char)keyCode);
							else
								for (int i = 0; i < 10; i++)
								{
									if (keyCode == MemoryThreeTap.THREE_TAP[i][0] || keyCode == Char.ToUpper(MemoryThreeTap.THREE_TAP[i][0]))
										this.insertChar((char)(i + 48));
								}

							// What was typed is committed at once, as a one-letter key is: the
							// cursor moves past it here and not again when tick accepts the key.
							if (this.buffer.Length > size)
							{
								this.forwardCursor();
								this.lastKey = -2;
							}
						}
					}
					else
					{
						// Pressing a different key commits the letter the previous key left
						// pending.
						if (this.lastKey != keyCode)
							this.acceptKey();

						if (MemoryThreeTap.special2Tap)
						{
							switch (keyCode)
							{
								// #
								case GenericReaderCanvas.KEY_POUND:
									if (this.buffer.Length < len && this.alphaNumeric)
									{
										this.insertChar(MemoryThreeTap.THREE_TAP[11][0]);
										this.forwardCursor();
									}
									break;

								// *
								case GenericReaderCanvas.KEY_STAR:
									if (this.buffer.Length < len && this.alphaNumeric)
									{
										this.insertChar(MemoryThreeTap.THREE_TAP[10][0]);
										this.forwardCursor();
									}
									break;

								// 0 - 9, Q, O, A, L, Z
								case GenericReaderCanvas.KEY_NUM0:
								case GenericReaderCanvas.KEY_NUM1:
								case GenericReaderCanvas.KEY_NUM2:
								case GenericReaderCanvas.KEY_NUM3:
								case GenericReaderCanvas.KEY_NUM4:
								case GenericReaderCanvas.KEY_NUM5:
								case GenericReaderCanvas.KEY_NUM6:
								case GenericReaderCanvas.KEY_NUM7:
								case GenericReaderCanvas.KEY_NUM8:
								case GenericReaderCanvas.KEY_NUM9:
								case 113:
								case 111:
								case 97:
								case 108:
								case 122:
									// Digit keys map to entries 0-9 and the five extra keys to
									// entries 12-16.
									int key = 0;

									if (keyCode >= GenericReaderCanvas.KEY_NUM0 && keyCode <= GenericReaderCanvas.KEY_NUM9)
										key = keyCode - GenericReaderCanvas.KEY_NUM0;
									else if (keyCode == 113)
										key = 12;
									else if (keyCode == 111)
										key = 13;
									else if (keyCode == 97)
										key = 14;
									else if (keyCode == 108)
										key = 15;
									else if (keyCode == 122)
										key = 16;

									// Replacing a pending letter does not grow the buffer, so it
									// is allowed even at full length.
									if (this.buffer.Length < len || this.lastKey == keyCode)
									{
										if (this.alphaNumeric)
										{
											if (this.lastKey == keyCode)
											{
												// The same key again overwrites the pending letter
												// at cursorPos with the next letter and advances
												// letterIdx cyclically. For an entry "abc",
												// successive presses give a, b, c, then a again.
												this.buffer[this.cursorPos] = MemoryThreeTap.THREE_TAP[key][this.letterIdx];
												this.letterIdx = (this.letterIdx + 1) % MemoryThreeTap.THREE_TAP[key].Length;
												this.lastKey = keyCode;
												this.wrapString();
											}
											else
											{
												// A one-letter key is placed and the cursor advanced
												// at once; -2 leaves only the state reset for
												// acceptKey.
												if (MemoryThreeTap.THREE_TAP[key].Length == 1)
												{
													this.insertChar(MemoryThreeTap.THREE_TAP[key][0]);
													this.forwardCursor();
													this.lastKey = -2;
												}
												else
												{
													// On the first press of a multi-letter key, the
													// letter is inserted at cursorPos without moving the
													// cursor. Later presses can overwrite it until
													// acceptKey commits it.
													this.acceptKey();
													this.lastKey = keyCode;
													this.insertChar(MemoryThreeTap.THREE_TAP[key][this.letterIdx]);
													this.letterIdx = (this.letterIdx + 1) % MemoryThreeTap.THREE_TAP[key].Length;
												}
											}
										}
										else
										{
											// In numeric mode only digit keys insert, as their
											// digit; the five extra keys insert nothing.
											if (key <= 9)
											{
												char c = (char)(key + 48);
												this.insertChar(c);
												this.forwardCursor();
											}
										}
									}
									break;
							}
						}
						else
						{
							switch (keyCode)
							{
								// 0 - 9
								case GenericReaderCanvas.KEY_NUM0:
								case GenericReaderCanvas.KEY_NUM1:
								case GenericReaderCanvas.KEY_NUM2:
								case GenericReaderCanvas.KEY_NUM3:
								case GenericReaderCanvas.KEY_NUM4:
								case GenericReaderCanvas.KEY_NUM5:
								case GenericReaderCanvas.KEY_NUM6:
								case GenericReaderCanvas.KEY_NUM7:
								case GenericReaderCanvas.KEY_NUM8:
								case GenericReaderCanvas.KEY_NUM9:
									if (this.buffer.Length < len || this.lastKey == keyCode)
									{
										if (this.alphaNumeric)
										{
											if (this.lastKey == keyCode)
											{
												this.buffer[this.cursorPos] = MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0][this.letterIdx];
												this.letterIdx = (this.letterIdx + 1) % MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0].Length;
												this.lastKey = keyCode;
												this.wrapString();
											}
											else
											{
												if (MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0].Length == 1)
												{
													this.insertChar(MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0][0]);
													this.forwardCursor();
													this.lastKey = -2;
												}
												else
												{
													this.acceptKey();
													this.lastKey = keyCode;
													this.insertChar(MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0][this.letterIdx]);
													this.letterIdx = (this.letterIdx + 1) % MemoryThreeTap.THREE_TAP[keyCode - GenericReaderCanvas.KEY_NUM0].Length;
												}
											}
										}
										else
										{
											// Numeric mode inserts the key code itself as a
											// character.
											char c = (char)keyCode;
											this.insertChar(c);
											this.forwardCursor();
										}
									}
									break;

								// *
								case GenericReaderCanvas.KEY_STAR:
									// Star and pound insert the first character of entries 10 and
									// 11; they insert nothing in numeric mode or at full length.
									if (this.buffer.Length < len && this.alphaNumeric)
									{
										this.insertChar(MemoryThreeTap.THREE_TAP[10][0]);
										this.forwardCursor();
									}
									break;

								// #
								case GenericReaderCanvas.KEY_POUND:
									if (this.buffer.Length < len && this.alphaNumeric)
									{
										this.insertChar(MemoryThreeTap.THREE_TAP[11][0]);
										this.forwardCursor();
									}
									break;
							}
						}
					}
				}

				// Only typing refreshes the suggestions, so the arrows and select keep the entry picked.
				if (!isNumberOrSpecial)
					this.updateMemory();
			}

			return returnValue;
		}

		/// <summary>
		/// Only direction Component.TOUCH while the popup shows returns an area, covering the box and the
		/// popup above it; every other case returns null.
		/// </summary>
		public MLink getCursor( int direction )
		{
			if (this.boxShowing && direction == Component.TOUCH)
				return new MLink(this.xpos, (this.ypos - this.boxHeight), this.width, (this.height + this.boxHeight));

			return null;
		}

		public void pointerPressed( int x, int y )
		{
			if (this.boxShowing)
			{
				// Hit-tests from the top of the popup downwards, in the order paint draws it:
				// optional up-arrow strip, rows, optional down-arrow strip. With lineHeight 14,
				// each strip counts as 5 pixels here.
				int tmpY = this.ypos - boxHeight;

				if (this.memoryStart > 0)
				{
					int height = (this.lineHeight >> 1) - 2;

					if (y > tmpY - 3 && y < tmpY + height)
					{
						this.memoryStart--;
						return;
					}
					else
					{
						tmpY += height;
					}
				}

				for (int i = 0; i < this.maxShowing; i++)
				{
					if (y < tmpY + this.lineHeight)
					{
						// Any tap above the bottom of row i selects and accepts entry memoryStart
						// + i.
						this.wordSelected = (sbyte)(this.memoryStart + i);
						this.acceptComplete();
						return;
					}

					tmpY += this.lineHeight;
				}

				if (this.memoryStart + this.maxShowing < this.memory.Length)
				{
					int height = (this.lineHeight >> 1) - 2;

					if (y > tmpY && y < tmpY + height)
					{
						this.memoryStart++;
						return;
					}

				}
			}

			// A tap that hits nothing in the popup, or any tap while no popup shows, toggles the
			// list. A closed list opens in full if a word list exists, and an open list closes
			// with nothing highlighted.
			if (this.memory == null)
			{
				if (this.wordlist != null)
					this.memory = this.wordlist.getWords("");
			}
			else
			{
				this.memory = null;
				this.wordSelected = -1;
			}
		}

		public int paint( Graphics g, int x, int y, int screenHeight, bool focused )
		{
			// Drawing uses the x and y passed in; xpos and ypos serve only for hit testing and
			// getCursor.
			if (focused)
				MCSS.fillRect(g, this.selColor, x, y, this.width, this.height);
			else
				MCSS.fillRect(g, this.unselColor, x, y, this.width, this.height);

			g.setColor(this.borderColor);
			g.drawRect(x, y, this.width, this.height);

			int cx = g.getClipX();
			int cy = g.getClipY();
			int cw = g.getClipWidth();
			int ch = g.getClipHeight();

			// Text and cursor are clipped to the box interior so scrolled-off lines stay hidden;
			// the caller's clip is saved above and restored after.
			g.clipRect(x, y + 1, this.width, this.height - 1);
			this.font.drawString(g, this.wrapped, x + 2, (y + 3 - this.scroll), screenHeight, Graphics.TOP | Graphics.LEFT);
			
			if (this.cursorVisible)
			{
				if (focused)
					g.drawLine(x + 2 + this.cursorX, y + 1 + this.cursorY - this.scroll, x + 2 + this.cursorX, y + this.cursorY + this.lineHeight - this.scroll);
			}
			g.setClip(cx, cy, cw, ch);

			if (this.memory != null && focused != false)
			{
				int s = (this.lineHeight >> 1) - 2;

				// The layout is computed once per popup; updateMemory resets boxShowing so a new
				// list gets a new layout. Rows must fit above y: with y 100 and lineHeight 14,
				// (100 - 10) / 14 = 6. With MAX_MEMORY 5 and 8 entries, maxShowing is 5 and
				// memoryStart 3, showing the last five. An empty list gives zero rows.
				if (!this.boxShowing)
				{
					this.boxShowing = true;
					int boxLines = Math.Max(1, (y - (this.lineHeight - 4)) / this.lineHeight);
					this.maxShowing = (sbyte)Math.Min(this.memory.Length, Math.Min(boxLines, this.MAX_MEMORY));
					this.memoryStart = (sbyte)(this.memory.Length - this.maxShowing);
				}

				// Each arrow strip adds s + 2 pixels. Continuing the example, s = 5. The up strip
				// is needed (memoryStart 3) and the down strip is not (3 + 5 = 8), so boxHeight =
				// 7 + 70 = 77.
				int bh = 0;
				if (this.memoryStart > 0)
					bh += s + 2;
				if (this.memoryStart + this.maxShowing < this.memory.Length)
					bh += s + 2;

				bh += this.lineHeight * this.maxShowing;
				this.boxHeight = bh;

				int tmpY = y - this.boxHeight;

				g.setClip(x, tmpY, this.width + 1, this.boxHeight);
				MCSS.fillRect(g, this.selColor, x, tmpY, this.width + 1, this.boxHeight);

				if (this.memoryStart > 0)
				{
					// The up arrow is a triangle of s lines, centred on the box, that widens by
					// two pixels per line.
					g.setColor(this.font.getColor());
					int z = 1;
					tmpY++;
					for (int i = 0; i < s; i++)
					{
						g.drawLine(x + (this.width >> 1) - (z >> 1), tmpY, x + (this.width >> 1) + (z >> 1), tmpY);
						z += 2;
						tmpY++;
					}
					tmpY++;
				}

				for (int i = this.memoryStart, j = 0; j < this.maxShowing; i++, j++)
				{
					if (i == this.wordSelected)
					{
						g.setColor(this.borderColor);
						g.fillRect(x, tmpY, this.width + 1, this.lineHeight);
					}

					this.font.drawString(g, this.memory[i], x + 2, tmpY + 1, Graphics.TOP | Graphics.LEFT);
					tmpY += this.lineHeight;
				}

				if (this.memoryStart + this.maxShowing < this.memory.Length)
				{
					g.setColor(this.font.getColor());
					// The down arrow starts 2s - 1 pixels wide and narrows by two per line.
					int z = ((s - 1) << 1) + 1;
					tmpY++;

					for (int i = 0; i < s; i++)
					{
						g.drawLine(x + (this.width >> 1) - (z >> 1), tmpY, x + (this.width >> 1) + (z >> 1), tmpY);
						z -= 2;
						tmpY++;
					}
					tmpY++;
				}

				g.setClip(cx, cy, cw, ch);
			}
			else
				this.boxShowing = false;

			// Only the box height is reported; the popup above y is not counted.
			return this.height;
		}

		/** done()
		    *
		    *	Frees the string and store into memory if needed
		*/
		public void done( )
		{
			// autoFill also drops its loaded entries and suggestions, while autoComplete keeps
			// them.
			if (this.autoComplete)
			{
				this.storeMemory();
			}
			else if (this.autoFill)
			{
				this.storeMemory();
				this.record = null;
				this.memory = null;
			}
		}

		/** isNative()
		    *
		    *	Return if box uses native input
		*/
		public bool isNative( )
		{
			return false;
		}

		/** clearMemory()
		    *
		    *	Deletes the stored memory file.*/
		public static void clearMemory( int rmsID )
		{
			// Removes the one file that holds every id's values. File.Delete raises no error when
			// the file is absent.
			File.Delete(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), storageFileName));
		}

		public void updateMemory( )
		{
			// Word-list boxes refresh from the list only outside dropdown mode, so an open
			// dropdown list survives edits.
			if (this.wordlist != null)
			{
				if (!this.dropdown)
				{
					if (this.buffer.Length == 0)
						this.memory = null;
					else
					{
						this.memory = this.wordlist.getWords(this.buffer.ToString());
						this.wordSelected = -1;
					}
				}
			}
			else if (this.record != null)
			{
				if (this.buffer.Length == 0)
				{
					this.memory = null;
				}
				else
				{
					ArrayList a = new ArrayList();
					foreach (string key in this.record.Keys)
					{
						// Keeps values of this id that begin with the text and are longer than it,
						// so the typed text itself is not offered. With "ab" typed, "abc" is
						// offered and "ab" is not.
						if (key.Substring(6).Equals(Convert.ToString(this.rmsId)) && ((String)this.record[key]).StartsWith(this.buffer.ToString()) && ((String)this.record[key]).Length != buffer.ToString().Length)
						{
							a.Add(this.record[key]);
						}
					}
					this.memory = (String[])a.ToArray(typeof(String));
					this.wordSelected = -1;
				}
			}
			// Makes paint lay out the popup again for the new list.
			this.boxShowing = false;
		}

		private void acceptComplete( )
		{
			// setString replaces the whole text, moves the cursor to the end and refreshes
			// suggestions; a dropdown list is then closed.
			this.setString(this.memory[ wordSelected]);

			if (this.dropdown)
				this.memory = null;
		}

		private void insertChar( char c )
		{
			// The character goes at cursorPos without moving the cursor. Callers advance it with
			// forwardCursor or leave it pending for acceptKey.
			if (this.cursorPos < this.buffer.Length)
				this.buffer.Insert(this.cursorPos, Convert.ToString(c));
			else
				this.buffer.Append(c);

			this.wrapString();
		}

		public void wrapString( )
		{
			int oldsize = this.wrapped.Count;
			// Wraps to width - 2 because paint draws the text two pixels in. Hidden text is
			// wrapped in its star form, which has the same length, so character counts along the
			// lines still match cursorPos. The cursor is recomputed here only when the line count
			// changes; other callers reach calcCursor through forwardCursor or backCursor.
			this.wrapped = this.font.wrap((this.hidden ? this.getPasswordString().ToString() : this.getString()), this.width - 2, false);
			if (this.wrapped.Count != oldsize && this.wrapped.Count != 0)
			{
				this.calcCursor();
			}
		}

		private void calcCursor( )
		{
			if (this.cursorPos == 0)
			{
				this.cursorX = 0;
				this.cursorY = 0;
			}
			else if (this.buffer.Length == this.cursorPos)
			{
				this.cursorY = (this.wrapped.Count - 1) * this.lineHeight;
				this.cursorX = this.font.stringWidth((String)this.wrapped[this.wrapped.Count - 1]);
			}
			else
			{
				int tmp = this.cursorPos;
				for (int i = 0; i < this.wrapped.Count; i++)
				{
					this.cursorY = i;
					int sz = ((String)this.wrapped[i]).Length;
					if (tmp < sz)
						break;

					tmp -= sz;
				}

				String s = (String)this.wrapped[this.cursorY];

				this.cursorX = this.font.stringWidth(s.Substring(0, tmp));
				this.cursorY *= this.lineHeight;
			}

			// Scrolls at most one line per call to keep the cursor inside the box. With height 30
			// and lineHeight 14, a cursor at y 28 with scroll 0 gives 28 + 12 = 40 >= 30, so
			// scroll becomes 14.
			if (this.cursorY + (this.lineHeight - 2) - this.scroll >= this.height) {
				scroll += lineHeight;
			} else if (this.cursorY - this.scroll < 0) {
				scroll -= lineHeight;
			}
		}

		public bool acceptKey( )
		{
			// A pending multi-letter key is committed by moving the cursor past its letter. Hidden
			// text is rewrapped first, after lastKey is reset, so that letter, shown in clear
			// until now, turns into a star. For -2 the cursor has already moved.
			if (this.lastKey > -1)
			{
				this.lastKey = -1;
				this.letterIdx = 0;

				if (this.hidden)
					this.wrapString();

				this.forwardCursor();

				this.count = 0;
				return true;
			}
			else if (this.lastKey == -2)
			{
				this.lastKey = -1;
				this.letterIdx = 0;
				this.count = 0;
				return true;
			}
			return false;
		}

		private void forwardCursor( )
		{
			// Clamped to the buffer, so moving right at the end only recomputes the cursor.
			this.cursorPos = Math.Min(this.cursorPos + 1, this.buffer.Length);
			this.calcCursor();
		}

		private void backCursor( )
		{
			this.cursorPos = Math.Max(this.cursorPos - 1, 0);
			this.calcCursor();
		}

		private bool upCursor( )
		{
			// With the popup open, up moves the highlight toward the first entry, starting at the
			// last entry when none is highlighted. From the first entry it clears the highlight,
			// scrolls back to the last rows and returns true. memoryStart follows the highlight so
			// it stays visible.
			if (this.boxShowing)
			{
				if (this.wordSelected == 0)
				{
					this.wordSelected = -1;
					this.memoryStart = (sbyte)(this.memory.Length - this.maxShowing);
					return true;
				}
				else
				{
					if (this.wordSelected == -1)
						this.wordSelected = (sbyte)(this.memory.Length - 1);
					else
						this.wordSelected--;

					this.memoryStart = (sbyte)Math.Min(this.memoryStart, this.wordSelected);
				}
			}
			else
			{
				int tmp = this.cursorPos;
				int tp = 0;
				for (int i = 0; i < this.wrapped.Count; i++)
				{
					tp = i;
					int sz = ((String)this.wrapped[i]).Length;
					if (tmp < sz)
						break;

					tmp -= sz;
				}

				// On the first line there is nowhere to go, which is reported by returning true.
				if (tp == 0)
				{
					return true;
				}
				else
				{
					// Moves to the start of the current line, then back to the same column on the
					// previous line, or to that line's last character when it is not longer than
					// the column. Lines "abcdef" and "gh" with cursorPos 7 go to 6, then 6 - 5 =
					// 1.
					this.cursorPos -= tmp;
					int spare = ((String)this.wrapped[tp - 1]).Length;
					if (spare > tmp)
						this.cursorPos = Math.Max(this.cursorPos - (spare - tmp), 0);
					else
						this.cursorPos--;

					this.calcCursor();
				}
			}

			return false;
		}

		private bool downCursor( )
		{
			if (this.boxShowing)
			{
				// With the popup open, down with nothing highlighted returns true. Otherwise it
				// advances the highlight, clearing it past the last entry, and scrolls one row
				// when the highlight drops below the window.
				if (this.wordSelected == -1)
				{
					return true;
				}
				else
				{
					this.wordSelected++;
					if (this.wordSelected >= this.memory.Length)
						this.wordSelected = -1;

					this.memoryStart = (sbyte)((this.wordSelected - this.memoryStart >= this.maxShowing) ? (this.memoryStart + 1) : this.memoryStart);
				}
			}
			else
			{
				int tmp = this.cursorPos;
				int tp = -1;
				int spare = 0;
				for (int i = 0; i < this.wrapped.Count; i++)
				{
					tp = i;
					int sz = ((String)this.wrapped[i]).Length;
					if (tmp < sz)
					{
						spare = (sz - tmp);
						break;
					}
					tmp -= sz;
				}

				// A cursor at the end of the text never breaks the loop, so tp ends on the last
				// line. An empty wrapped list leaves tp at -1, which equals Count - 1. Both cases
				// return true.
				if (tp == this.wrapped.Count - 1)
				{
					return true;
				}
				else
				{
					// Adding spare reaches the start of the next line; then the cursor goes to the
					// same column, or to the next line's last character if that line is shorter.
					// Lines "abcdef" and "gh" with cursorPos 4 go to 6, then 6 + 1 = 7.
					this.cursorPos += spare;
					int nextLength = ((String)this.wrapped[tp + 1]).Length;
					if (nextLength < tmp)
					{
						this.cursorPos += nextLength - 1;
					}
					else
					{
						this.cursorPos += tmp;
					}
					this.calcCursor();
				}
			}

			return false;
		}

		private void loadMemory( )
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading fetches no external resources.
			doc.XmlResolver = null;

			//Reset path
			string path = Assembly.GetExecutingAssembly().Location;
			string userpath = Path.GetDirectoryName(path);


			try
			{
				// Any failure, such as a missing file, malformed XML or a repeated element name
				// rejected by Hashtable.Add, is swallowed. record is replaced only after the root
				// named Mem3Tap is found, so a failure after that point leaves the entries read so
				// far.
				doc.Load(Path.Combine(userpath, storageFileName));
				XmlNode root = doc.DocumentElement;
				if (root.Name.Equals("Mem3Tap"))
				{
					IEnumerator child = root.GetEnumerator();
					this.record = new Hashtable();
					ArrayList ids = new ArrayList();

					while (child.MoveNext())
					{
						XmlNode c = (XmlNode)child.Current;
						string key = c.Name;
						string val = c.InnerText;

						this.record.Add(key, val);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}
		/// <summary>
		/// Rewrites the whole file, read again first so that what other fields stored since this
		/// one was set up stays. The current text goes first under a new key, followed by up to
		/// MAX_MEMORY - 1 older values for this id, skipping copies of the current text. Entries of
		/// other ids are always kept. Hashtable order, not age, decides which older values survive.
		/// An empty buffer writes nothing.
		/// </summary>
		private void storeMemory( )
		{
			// Writing XML file
			if (this.buffer.Length > 0)
			{
				// Reloads so that entries written by other boxes since this one loaded are kept.
				this.loadMemory();
				XmlDocument doc = new XmlDocument();
				string path = Assembly.GetExecutingAssembly().Location;
				string userpath = Path.GetDirectoryName(path);

				// The writer creates or overwrites the file, in UTF-16.
				XmlWriter w = new XmlTextWriter(Path.Combine(userpath, storageFileName), Encoding.Unicode);
				w.WriteStartElement("Mem3Tap");

				StringBuilder rnd = new StringBuilder();
				Random R = new Random();
				char ch; int i;
				// Six characters in 65..90, the codes of A to Z, form the key prefix that other
				// methods strip with Substring(6) to get the id.
				for (i = 0; i < 6; i++)
				{
					ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * R.NextDouble() + 65)));
					rnd.Append(ch);
				}

				// For autofill, MAX_MEMORY 1 leaves the count at 0 once the current text is
				// written, so only the else branch runs and no older value of this id is written.
				int memoryCount = this.MAX_MEMORY;
				w.WriteElementString(rnd.ToString() + Convert.ToString(this.rmsId), this.buffer.ToString());
				memoryCount--;

				if (this.record != null)
				{
					foreach (string key in this.record.Keys)
					{
						if (this.buffer.ToString().Equals(this.record[key]) && key.Substring(6).Equals(Convert.ToString(this.rmsId)))
						{
							//don't save if duplicate

						}
						else
						{
							if (memoryCount > 0)
							{
								// Entries of other ids written in this branch do not use up the
								// count.
								if (key.Substring(6).Equals(Convert.ToString(this.rmsId)))
								{
									memoryCount--;
								}
								w.WriteElementString(key, (String)this.record[key]);
							}
							else if (!key.Substring(6).Equals(Convert.ToString(this.rmsId)))
							{
								w.WriteElementString(key, (String)this.record[key]);
							}
						}
					}
				}
				w.WriteEndElement();
				w.Flush();
				w.Close();
			}
		}

		public void resize()
		{

		}
	}
}
