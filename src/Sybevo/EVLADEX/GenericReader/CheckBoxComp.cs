/*
 * Shows a check box or radio button built from an incoming protocol component and keeps its
 * checked state. The constructor reads colors and the box font from MCSS, and the label, style,
 * group and behavior id from the message; the box side equals the font height. A pointer press or
 * the FIRE key runs the box's behavior on the showing page and then toggles the state. The state
 * leaves through fillRequest as a request parameter, or through getCompData and setCompData as a
 * bool string.
 */
namespace Sybevo.EVLADEX.GenericReader
{
    public class CheckBoxComp : Component
    {
        private MString niceText;
        private int _focusedColor;
        private bool _isChecked;
        private int _boxHeight;
        private sbyte _gid;
        private int _boxColor;
        private int _checkColor;
        private sbyte _style;
        private sbyte _behaviorId;

        /// <summary>
        /// Only style 0 draws an X when checked; every other style value draws a filled square.
        /// </summary>
        private static sbyte CHECKBOX = 0;
        private static sbyte RADIO = 1;

        public CheckBoxComp(com.sybevo.protocol.IncomingMsgComponent comp)
            : base(comp)
        {
            com.sybevo.protocol.IncomingMsgCheckBoxComp checkBox = comp.getCheckbox();
            Sybevo.EVLADEX.Burro.MFont boxFont = MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_SEL);
            _focusedColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
            _boxColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.UNSELECT_COLOR);
            _checkColor = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);
            _isChecked = checkBox.getIschecked();
            _style = checkBox.getStyle();
            _gid = checkBox.getGroupid();
            _boxHeight = boxFont.getHeight();
            _behaviorId = checkBox.getBehaviorid();
            // Plain text wins over nice text when present; the label width leaves room for the box
            // and a 4-pixel gap, so width 100 with a 16-pixel box gives 80.
            if (checkBox.getText() != null)
            {
                niceText = new MString(getCSSIdentifier(), checkBox.getText(), width - 4 - _boxHeight);
                return;
            }
            niceText = new MString(getCSSIdentifier(), checkBox.getNicetext(), width - 4 - _boxHeight);
        }

        public override int draw(Sybevo.EVLADEX.Burro.Graphics g, int scroll)
        {
            if (focused)
            {
                // The focus highlight covers only the label area to the right of the box.
                MCSS.fillRect(g, _focusedColor, xpos + 4 + _boxHeight, ypos - scroll, width - 4 - _boxHeight, height);
            }
            MCSS.fillRect(g, _boxColor, xpos, ypos - scroll, _boxHeight, _boxHeight);
            g.setColor(_checkColor);
            g.drawRect(xpos, ypos - scroll, _boxHeight, _boxHeight);
            if (_isChecked)
            {
                if (_style == CHECKBOX)
                {
                    // The two corner-to-corner diagonals form the X.
                    g.drawLine(xpos, ypos - scroll, xpos + _boxHeight, ypos - scroll + _boxHeight);
                    g.drawLine(xpos + _boxHeight, ypos - scroll, xpos, ypos - scroll + _boxHeight);
                }
                else
                {
                    // The mark starts 3 pixels inside and is boxHeight minus 4 wide, so a 16-pixel
                    // box gets a 12-pixel square.
                    g.fillRect(xpos + 3, ypos + 3 - scroll, _boxHeight - 4, _boxHeight - 4);
                }
            }
            niceText.drawString(g, xpos + 4 + _boxHeight, ypos + 2, scroll, align & ALIGN_H | TOP, focused);
            return ypos + height;
        }

        public override Request pointerPressed(int x, int y)
        {
            // Behavior ids of zero or below, including the message default of minus one, run no
            // behavior.
            if (_behaviorId > 0)
            {
                Component.MIDLET.canvas.showing.doBehavior(_behaviorId);
            }
            // Any press toggles regardless of where it lands, and no Request is returned.
            _isChecked = !_isChecked;
            return null;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            // Only FIRE toggles, and only while this control has focus.
            if (gameAction == GenericReaderCanvas.FIRE && focused)
            {
                if (_behaviorId > 0)
                {
                    Component.MIDLET.canvas.showing.doBehavior(_behaviorId);
                }
                _isChecked = !_isChecked;
            }
            return null;
        }

        public override void doBehavior(sbyte id)
        {
            if (id == _behaviorId)
            {
                _isChecked = false;
            }
        }

        public override void fillRequest(Request r)
        {
            // With id agree and the box checked, the parameter is agree=True, since bool formats
            // as True or False.
            if (r.checkGid(_gid))
            {
                r.addParam(id + "=" + _isChecked);
            }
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
            if (!_isChecked)
            {
                return bool.FalseString;
            }
            return bool.TrueString;
        }

        public override void setCompData(object s)
        {
            // Only the exact string True checks the box; s must not be null.
            _isChecked = s.Equals(bool.TrueString);
        }

        public override void printInfo()
        {
        }
    }
}
