using System;
using System.IO;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// Takes a picture with the phone's camera and sends it to the server. FIRE while focused, or
    /// a tap, opens the camera; the picture goes out as "jpeg" data, then the selected request is
    /// followed with the parameters of the components in the same group.
    /// </summary>
    public class CameraComp : Component
    {
        private Request linkID;
        private Int32 focusedColor;
        private Int32 iconColor;

        public CameraComp(IncomingMsgComponent comp) : base(comp)
        {
            IncomingMsgCameraComp camera = comp.getCamera();
            focusedColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
            iconColor = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);
            linkID = Request.getRequest(camera.getSelected(), camera.getGroupid());
        }

        public override int draw(Graphics g, int scroll)
        {
            if (needsRepaint)
            {
                base.draw(g, scroll);
                if (focused)
                    MCSS.fillRect(g, focusedColor, xpos, ypos - scroll, width, height);

                // A camera in the border colour, centred: a 4:3 body two thirds of the space, the
                // viewfinder on top and the lens in the middle.
                int w = Math.Min(width, height * 4 / 3) * 2 / 3;
                int h = w * 3 / 4;
                int x = xpos + ((width - w) >> 1);
                int y = ypos - scroll + ((height - h) >> 1);
                int lens = h >> 1;
                g.setColor(iconColor);
                g.fillRect(x + w / 3, y, w / 3, h / 6);
                g.drawRect(x, y + h / 6, w, h - h / 6);
                g.fillArc(x + ((w - lens) >> 1), y + ((h + h / 6 - lens) >> 1), lens, lens, 0, 360);

                needsRepaint = false;
            }
            return ypos + height;
        }

        public override bool canHaveFocus()
        {
            return true;
        }

        public override Request getRequest()
        {
            return linkID;
        }

        public override Request keyPressed(Int32 gameAction, Int32 key)
        {
            if (gameAction == GenericReaderCanvas.FIRE && focused)
                return takePicture();
            return null;
        }

        public override Request pointerPressed(int x, int y)
        {
            return takePicture();
        }

        /// <summary>
        /// Opens the camera and sends the picture; a cancelled camera sends nothing and stays on
        /// the page, a picture that cannot be read is reported to the server in its place.
        /// </summary>
        private Request takePicture()
        {
            string file;
            using (CameraForm form = new CameraForm())
                file = form.getFileName();
            if (file == null)
                return null;

            sbyte[] data = null;
            string mess = null;
            try
            {
                data = (sbyte[])(Array)File.ReadAllBytes(file);
            }
            catch (Exception e)
            {
                mess = e.Message;
            }
            MIDLET.sendCameraData(data, mess);
            resetParams(linkID);
            return linkID;
        }
    }
}
