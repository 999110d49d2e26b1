using System;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// The native text box: the field shows its text on the page, and FIRE or a tap edits it in a
    /// Burro.InputForm, which enables the canvas again and hands the text back through setString.
    /// It has no caret, no completions and no memory.
    /// </summary>
    public class MTextBox : InputBox
    {
        public GenericReader _parent;
        private string text;
        private MFont font;
        private int len;
        private int height;
        private int width;
        private int selColor;
        private int unselColor;
        private int borderColor;
        private bool hidden;

        public MTextBox(GenericReader parent, MFont font, string s, int len, int h, int w, int sel, int unsel, int border)
        {
            _parent = parent;
            this.font = font;
            this.text = s;
            this.len = len;
            this.height = h;
            this.width = w;
            this.selColor = sel;
            this.unselColor = unsel;
            this.borderColor = border;
        }

        /// <summary>
        /// Opens the form; the canvas takes no input until the form is closed.
        /// </summary>
        private void edit()
        {
            _parent.canvas.Enabled = false;
            InputForm form = new InputForm(this);
            form.setMaxLength(len);
            if (hidden)
            {
                form.setHidden();
            }
            form.inputText = text;
            form.setCursorToLastPos();
            form.Show();
        }

        public void setString(string s)
        {
            text = s;
        }

        public string getString()
        {
            return text;
        }

        public void hideString()
        {
            hidden = true;
        }

        public int size()
        {
            return text.Length;
        }

        /// <summary>
        /// The form's text box has no numeric mode.
        /// </summary>
        public void setNumeric()
        {
        }

        public void setAutoComplete(int id)
        {
        }

        public void setAutoFill(int id)
        {
        }

        public void setWordList(WordList wl, bool dropdown)
        {
        }

        public int getMaxSize()
        {
            return len;
        }

        public bool tick()
        {
            return false;
        }

        public void done()
        {
        }

        public bool clearChar()
        {
            if (text.Length == 0)
            {
                return false;
            }
            text = text.Substring(0, text.Length - 1);
            return true;
        }

        public int paint(Graphics g, int x, int y, int bottom, bool focused)
        {
            MCSS.fillRect(g, focused ? selColor : unselColor, x, y, width, height);
            g.setColor(borderColor);
            g.drawRect(x, y, width, height);

            int cx = g.getClipX();
            int cy = g.getClipY();
            int cw = g.getClipWidth();
            int ch = g.getClipHeight();
            g.clipRect(x, y + 1, width, height - 1);
            font.drawString(g, hidden ? new string('*', text.Length) : text, x + 2, y + 3, Graphics.TOP | Graphics.LEFT);
            g.setClip(cx, cy, cw, ch);
            return height;
        }

        /// <summary>
        /// FIRE opens the form and is used; up and down let the page move on.
        /// </summary>
        public bool keyPressed(int keyCode, int gameAction)
        {
            if (gameAction == GenericReaderCanvas.FIRE)
            {
                edit();
                return true;
            }
            return gameAction == GenericReaderCanvas.UP || gameAction == GenericReaderCanvas.DOWN;
        }

        public bool isNative()
        {
            return true;
        }

        public void resize()
        {
        }

        public void pointerPressed(int x, int y)
        {
            edit();
        }

        public MLink getCursor(int direction)
        {
            return null;
        }

        public void setWidth(int width)
        {
            this.width = width;
        }

        public void wrapString()
        {
        }

        public int getWidth()
        {
            return width;
        }
    }
}
