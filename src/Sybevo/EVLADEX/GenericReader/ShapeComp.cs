using Microsoft.WindowsMobile.PocketOutlook;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary> used to show different geometric shapes
    /// </summary>
    public class ShapeComp : Component
    {
        private const sbyte RECTANGLE = 0;
        private int color;
        private sbyte type;
        private int sWidth;
        private int sHeight;

        public ShapeComp(com.sybevo.protocol.IncomingMsgComponent comp) : base(comp)
        {
            com.sybevo.protocol.IncomingMsgShapeComp shape = comp.getShape();
            // The shape is filled with colour slot 4 of this element's style, the slot the base
            // class uses for borders.
            this.color = MCSS.getColorPos(this.getCSSIdentifier(), MCSS.BORDER_COLOR);

            this.type = shape.getType();
            int sw = shape.getWidth();
            int sh = shape.getHeight();
            // A shape size of zero or less falls back to the element's own size.
            this.sWidth = sw > 0 ? sw : this.width;
            this.sHeight = sh > 0 ? sh : this.height;
        }

        public override int draw(Sybevo.EVLADEX.Burro.Graphics g, int scroll)
        {

            // Draws only once per needsRepaint; later calls leave the screen as is but still
            // return the bottom edge.
            if (this.needsRepaint)
            {
                MCSS.fillRect(g, this.bgcolor, xpos, ypos - scroll, width, height);

                // Only rectangles are drawn; any other type leaves just the background.
                switch (this.type)
                {
                    case ShapeComp.RECTANGLE:
                        MCSS.fillRect(g, this.color, this.xpos, this.ypos - scroll, this.sWidth, this.sHeight);
                        break;
                }
                this.needsRepaint = false;
            }
            return ypos + height;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            return null;
        }

        public override void printInfo()
        {
        }
    }
}
