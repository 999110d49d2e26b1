/*
 * Holds styled text made of parts, each with its own style id, offset and text wrapped to a width
 * by its unselected font. Drawing places every part at the shared origin plus its offset, less the
 * scroll, using the selected or unselected font as the focus flag says. An appended part sits on
 * the last part's y, just after the width of that part's first line. getHeight adds wrapped
 * heights once per run of parts sharing a y.
 */
using System;
using System.Collections;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader {
    public class MString {
        private InnerString[]   _strings;
        public MString(int cssIdentifier , IncomingMsgMString[] strings , int width) {
            _strings = new InnerString[strings.Length];
            for (int j = 0; j < strings.Length; j++) {
                
                // A part id of -1 takes the style of the whole text.
                if (strings[j].getCid() == -1) {
                    _strings[j] = new InnerString(cssIdentifier , strings[j].getXpos() , strings[j].getYpos() , strings[j].getText() , width);    
                } else {
                    _strings[j] = new InnerString(strings[j].getCid() , strings[j].getXpos() , strings[j].getYpos() , strings[j].getText() , width);    
                }            
            }
        }

        public MString (int cssIdentifier, string solo, int width) {
            _strings = new InnerString[] {new InnerString(cssIdentifier , 0 , 0 , solo, width)};    
        }



        public void drawString(Graphics g , int xpos , int yTop , int scroll , int layout , bool focused) {
            for (int i = 0; i < _strings.Length; i++) {
                // Each part gets the clip's bottom edge as its bottom, so lines below the visible
                // area are skipped.
                int y = yTop + _strings[i].getYpos() - scroll;
                _strings[i].getFont(focused).drawString(g , _strings[i].getText() , xpos + _strings[i].getXpos() , y , (g.getClipY() + g.getClipHeight()) , layout);
            }
        }

        public int getLength() {
            return (_strings[_strings.Length - 1].getXpos() + _strings[_strings.Length - 1].stringLength());
        }

        /// <summary>
        /// Adds text after the last part, on its line, in the given style.
        /// </summary>
        public void append(int cssIdentifier, string s, int width) {
            InnerString[] strings = new InnerString[_strings.Length + 1];
            Array.Copy(_strings, strings, _strings.Length);
            strings[_strings.Length] = new InnerString(cssIdentifier, (short)getLength(), _strings[_strings.Length - 1].getYpos(), s, width);
            _strings = strings;
        }

        public int getHeight() {
            int height = 0;
            int tmp = -1;
            // Only a change of y from the previous part adds height; parts at y 0, 0 and 20 add
            // the heights of the first and third.
            for (int i = 0; i < _strings.Length; i++) {
                if (tmp != _strings[i].getYpos()) {
                    height += _strings[i].getWrappedHeight();    
                    tmp = _strings[i].getYpos();
                }
            }
            return height;
        }
        
             
        private class InnerString {
            MFont    selFont;
            MFont    unselFont;

            short    xpos;
            short    ypos;
            ArrayList text;

            public InnerString(int cid , short x , short y , string text , int width) {
                unselFont = MCSS.getFont(cid , MCSS.MFONT_UNSEL);
                selFont = MCSS.getFont(cid , MCSS.MFONT_SEL);
                xpos = x;
                ypos = y;
                // The text is wrapped once here with the unselected font, and the selected font
                // draws the same lines.
                this.text = unselFont.wrap(text,width);
            }

            public short getXpos() {
                return xpos;
            }

            public short getYpos() {
                return ypos;
            }

            public ArrayList getText() {
                return text;
            }

            public MFont getFont(bool selected) {
                if (!selected)
                    return unselFont;
                return selFont;
            }

            public int stringLength() {
                return unselFont.stringWidth((String)text[0]); // Only one line.
            }

            public int getHeight() {
                return unselFont.getHeight();
            }

            public int getWrappedHeight() {
                return unselFont.getHeight(text);
            }
        }
    }
}
