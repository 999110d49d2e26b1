using System;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// A text field of a form. The field and its caret are drawn by the InputBox it holds: the
    /// drawn MemoryThreeTap, or the native MTextBox, edited in an InputForm, when config asks.
    /// </summary>
    public class UserInputComp : Component
    {
        /// <summary>
        /// Bits of the server's config byte, one per setting of InputBox, in the order InputBox
        /// declares them: HIDDEN calls hideString (the text shows as '*'), NUMERIC setNumeric
        /// (digits only), AUTO_COMPLETE setAutoComplete(id) (what was typed here before is
        /// offered again), AUTO_FILL setAutoFill(id) (the field starts with what was typed here
        /// last), DROPDOWN makes the word list a pick list (setWordList(wl, true): no typing) and
        /// NATIVE picks the native box (isNative). The memory id is the component id, the id an
        /// EventCleanup names when it clears the memory.
        /// </summary>
        private const sbyte HIDDEN = 0x01;
        private const sbyte NUMERIC = 0x02;
        private const sbyte AUTO_COMPLETE = 0x04;
        private const sbyte AUTO_FILL = 0x08;
        private const sbyte DROPDOWN = 0x10;
        private const sbyte NATIVE = 0x20;

        private InputBox _box;
        private WordList _wordList;
        private Request _selected;
        private sbyte _gid;
        private sbyte _config;
        /// <summary>
        /// The last text the server was asked to complete, so each text is asked for once.
        /// </summary>
        private string _asked;

        public UserInputComp(IncomingMsgComponent comp) : base(comp)
        {
            IncomingMsgUserInputComp input = comp.getInput();
            _gid = input.getGroupid();
            _config = input.getConfig();
            _selected = Request.getRequest(input.getSelected(), _gid);

            MFont font = MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_UNSEL);
            int sel = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
            int unsel = MCSS.getColorPos(getCSSIdentifier(), MCSS.UNSELECT_COLOR);
            int border = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);
            int w = width - getBufferWidth();
            int h = height - getBufferHeight();

            if ((_config & NATIVE) != 0)
            {
                _box = new MTextBox(MIDLET, font, input.getDefaulttext(), input.getMaxlength(), h, w, sel, unsel, border);
            }
            else
            {
                _box = new MemoryThreeTap(font, input.getDefaulttext(), input.getMaxlength(), xpos + getBufferX(), ypos + getBufferY(), h, w, sel, unsel, border);
            }
            if ((_config & HIDDEN) != 0)
            {
                _box.hideString();
            }
            if ((_config & NUMERIC) != 0)
            {
                _box.setNumeric();
            }
            if ((_config & AUTO_COMPLETE) != 0)
            {
                _box.setAutoComplete(id);
            }
            if ((_config & AUTO_FILL) != 0)
            {
                _box.setAutoFill(id);
            }
            // A field has completions only when the server sent it a word list (even an empty one).
            if (input.getWordlist() != null)
            {
                _wordList = new WordList(input.getWordlist());
                _box.setWordList(_wordList, (_config & DROPDOWN) != 0);
            }
        }

        public override int draw(Graphics g, int scroll)
        {
            base.draw(g, scroll);
            int y = ypos + getBufferY() - scroll;
            _box.paint(g, xpos + getBufferX(), y, ypos + height - scroll, focused);
            return ypos + height;
        }

        /// <summary>
        /// FIRE goes to the box first (it takes a completion, opens a pick list or the native
        /// form); when the box does not use it, the selected request is followed and Page fills
        /// it. Digits, '*' and '#' go through the three-tap table; letters the table has no key
        /// for are typed as they are.
        /// </summary>
        public override Request keyPressed(Int32 gameAction, Int32 key)
        {
            if (!focused)
            {
                return null;
            }
            if (gameAction == FIRE)
            {
                if (!_box.keyPressed(key, gameAction) && _selected != null)
                {
                    resetParams(_selected);
                    return _selected;
                }
                return null;
            }
            if (typesDirectly(key))
            {
                if (_box.size() < _box.getMaxSize())
                {
                    ((MemoryThreeTap)_box).acceptKey();
                    _box.setString(_box.getString() + (char)key);
                    askForWords();
                }
            }
            else
            {
                _box.keyPressed(key, gameAction);
            }
            return null;
        }

        /// <summary>
        /// The ten-entry layout types every key itself, the seventeen-entry one also has keys for
        /// q, o, a, l and z; a numeric field, a pick list and the native box take no letters.
        /// </summary>
        private bool typesDirectly(int key)
        {
            if (_box.isNative() || (_config & (NUMERIC | DROPDOWN)) != 0 || key < 0x20 || key > 0x7e
                || MemoryThreeTap.THREE_TAP.Length == 10 || (key >= GenericReaderCanvas.KEY_NUM0 && key <= GenericReaderCanvas.KEY_NUM9) || key == KEY_STAR || key == KEY_POUND)
            {
                return false;
            }
            return MemoryThreeTap.THREE_TAP.Length != 17 || "qoalz".IndexOf((char)key) == -1;
        }

        /// <summary>
        /// Asks the server for words once the word list has none for the text.
        /// </summary>
        private void askForWords()
        {
            string s = _box.getString();
            if (_wordList != null && (_config & DROPDOWN) == 0 && s.Length > 0 && !s.Equals(_asked) && _wordList.getWords(s) == null)
            {
                _asked = s;
                MIDLET.sendWordListRequest(this, s);
            }
        }

        /// <summary>
        /// Up and down move the caret between lines and through the completions; true lets the
        /// page move to the next link.
        /// </summary>
        public override bool scrollUpToNextLink()
        {
            return _box.keyPressed(GenericReaderCanvas.UP, GenericReaderCanvas.UP);
        }

        public override bool scrollDownToNextLink()
        {
            return _box.keyPressed(GenericReaderCanvas.DOWN, GenericReaderCanvas.DOWN);
        }

        public override Request pointerPressed(Int32 x, Int32 y)
        {
            _box.pointerPressed(x, y);
            return null;
        }

        /// <summary>
        /// The completion popup above the field counts for taps; otherwise the field itself.
        /// </summary>
        public override MLink getCursor(Int32 direction)
        {
            MLink popup = _box.getCursor(direction);
            return popup != null ? popup : base.getCursor(direction);
        }

        /// <summary>
        /// Called by the draw thread: commits a three-tap letter once its time is up and keeps the
        /// caret blinking while the field has focus.
        /// </summary>
        public override bool canTick()
        {
            return true;
        }

        public override bool tick(Int32 scroll)
        {
            bool committed = _box.tick();
            if (committed)
            {
                askForWords();
            }
            return committed || focused;
        }

        /// <summary>
        /// Sends the text as id=text with every request of its group, and keeps it in the
        /// memory when the field has one.
        /// </summary>
        public override void fillRequest(Request r)
        {
            if (r.checkGid(_gid))
            {
                r.addParam(id + "=" + _box.getString());
                _box.done();
            }
        }

        /// <summary>
        /// Words the server sent for the text replace the word list.
        /// </summary>
        public override void callBack(IncomingMsgResponseUpdate update)
        {
            IncomingMsgUpdateWordlist words = update.getWordlist();
            if (words != null && words.getWordlist() != null)
            {
                _wordList = new WordList(words.getWordlist());
                _box.setWordList(_wordList, (_config & DROPDOWN) != 0);
            }
        }

        /// <summary>
        /// Deletes the character before the caret; false when there was none, so back may leave
        /// the page.
        /// </summary>
        public bool clearChar()
        {
            return _box.clearChar();
        }

        public override Request getRequest()
        {
            return _selected;
        }

        public override bool canHaveFocus()
        {
            return true;
        }

        public override bool hasCompData()
        {
            return true;
        }

        public override object getCompData()
        {
            return _box.getString();
        }

        public override void setCompData(object s)
        {
            _box.setString((string)s);
        }

        public override void resize()
        {
            _box.resize();
        }
    }
}
