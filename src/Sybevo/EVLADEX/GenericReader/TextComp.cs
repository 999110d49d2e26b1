/*
 * Turns an incoming text component into a drawable piece of text that may carry a link. The
 * constructor wraps the text and works out its offsets from the alignment once. Draw repaints only
 * when flagged, and focus, touch and fire return the link request.
 */
using System;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;


namespace Sybevo.EVLADEX.GenericReader {
    public class TextComp : Component {

        private MString niceText;
        private Request linkID;
        private Int32 focusedColor;
        private Int16 xoffset;
        private Int16 yoffset;

        public TextComp(IncomingMsgComponent comp) : base(comp) {

            IncomingMsgTextComp text = comp.getText();

            focusedColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);

            // check for nicetext
            if (text.getText() != null)
                niceText = new MString(getCSSIdentifier(), text.getText(), width - 2);
            else
                niceText = new MString(getCSSIdentifier(), text.getNicetext(), width - 2);

            linkID = Request.getRequest(text.getSelect(), text.getGroupid());

            focused = false;
            xoffset = (Int16)getBufferX();
            yoffset = (Int16)getBufferY();

            // Horizontal anchor: e.g. width 100 adds 1 for left, 98 for right and 50 for centre,
            // and draw anchors the text at that x.
            switch (align & Component.ALIGN_H) {
                case LEFT: default: xoffset++; break;
                case RIGHT: xoffset += (Int16)(width - 2); break;
                case HCENTER: xoffset += (Int16)(width >> 1); break;
            }
            int textHeight = niceText.getHeight() - 2;
            // Vertical offset is at least 2 for bottom and centre; e.g. height 40 and text height
            // 18 centre at (40 - 16) >> 1 = 12.
            switch (align & Component.ALIGN_V) {
                case TOP: default: yoffset += 2; break;
                case BOTTOM: yoffset += (Int16)Math.Max(2, height - getBufferHeight() - niceText.getHeight() - 2); break;
                case VCENTER: yoffset += (Int16)Math.Max(2, (height - textHeight) >> 1); break;
            }
        }

        public override int draw(Graphics g, int scroll) {
            if (needsRepaint) {
                base.draw(g, scroll);

                if (focused)
                    MCSS.fillRect(g, focusedColor, xpos, ypos - scroll, width, height);
                niceText.drawString(g, xpos + xoffset, ypos + yoffset, scroll, TOP|(align&ALIGN_H), focused);

                needsRepaint = false;
            }
            // Returns the bottom edge whether or not it repainted.
            return ypos + height;
        }

        public override bool canHaveFocus() {
            return linkID != null;
        }
        public override Request pointerPressed(int x, int y) {
            resetParams(linkID);
            return linkID;
        }
        public override Request keyPressed(int gameAction, int key) {
            // Fire returns the link only when this component has focus; any other key returns it
            // when it matches the link's shortcut.
            if (gameAction == GenericReaderCanvas.FIRE) {
                resetParams(linkID);
                if (focused)
                    return linkID;
            }
            else if (linkID != null && linkID.checkShortcut(key)) {
                resetParams(linkID);
                return linkID;
            }
            return null;
        }
        public override Request getRequest() {
            return linkID;
        }

        public override void printInfo() {
        }
    }
}
