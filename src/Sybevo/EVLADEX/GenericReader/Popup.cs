/*
 * Shows a modal popup along the bottom of the reader canvas as a confirm, message, error or
 * resuming box. The private constructor wraps the text, picks the footer's soft-key labels and
 * requests by kind, and sizes the panel; the public constructors choose the kind. Input goes to
 * the footer first: a returned request is sent to the midlet after the popup hides, and otherwise
 * the kind decides whether the press dismisses it.
 */
using System;
using System.Collections;
using Sybevo.EVLADEX.Burro;


namespace Sybevo.EVLADEX.GenericReader {
    public class Popup : Screen {
        /// <summary>
        /// Popup kinds stored in type; they select the footer in the constructor and the reaction
        /// to key, pointer, timer and pause events.
        /// </summary>
        public const sbyte POPUP_CONFIRM = 0;
        public const sbyte POPUP_MESSAGE = 1;
        public const sbyte POPUP_ERROR = 2;
        public const sbyte POPUP_RESUMING = 3;
        public const sbyte POPUP_DELTA = 15;

        private Int32 height;
        private sbyte type;
        private Int32 borderColor;
        private Int32 bgColor;
        private ArrayList message;
        private string text;
        private MFont font;
        private Int32 ypos;
        private Footer footer;

        public void resetMenuLabels() {
            footer.resetMenuLabels();
        }
        public override void Dispose() {
            font.Dispose();
            footer.Dispose();

            
        }


        private Popup(GenericReaderCanvas canvas, sbyte type, string message, string quitURL, Request req) :
                base(canvas) {
            font = MCSS.getFont(-3, 2);
            // Wraps to the canvas width minus 8, which leaves the 4-pixel left margin used in draw
            // and the same on the right.
            this.message = font.wrap(message, getCanvasWidth() - 8);
            text = message;

            borderColor = MCSS.getColor(-3, 4);
            bgColor = MCSS.getColorPos(-3, 3);
            this.type = type;

            _canvas.hideLoading();

            switch (type) {
                case POPUP_CONFIRM:
                    footer = new Footer(canvas, "YES", "NO", req, null);
                    break;
                case POPUP_MESSAGE:
                    // With no quit URL the right key reads OK and carries no request, so
                    // keyPressed treats it as a plain dismiss. An http or https URL becomes a
                    // LAUNCH request and anything else an EXIT request, both labelled EXIT.
                    string rsk;
                    Request quit;
                    if (quitURL == null) {
                        rsk = "OK";
                        quit = null;
                    }
                    else if (quitURL.StartsWith("http:") || quitURL.StartsWith("https:")) {
                        quit = new Request(Request.LAUNCH, 0, quitURL, 0);
                        rsk = "EXIT";
                    }
                    else {
                        quit = new Request(Request.EXIT, 0, null, 0);
                        rsk = "EXIT";
                    }
                    footer = new Footer(canvas, null, rsk, null, quit);
                    break;
                // Error popups ask YES or NO: YES has no request and is handled in keyPressed by
                // resuming, while NO carries an EXIT request.
                case POPUP_ERROR:
                    Request req_quit = new Request(Request.EXIT, 0, null, 0);
                    footer = new Footer(canvas, "YES", "NO", null, req_quit);
                    break;
                // Resuming popups, and any other type value, get a single EXIT key with an EXIT
                // request.
                default:
                    Request req_resuming = new Request(Request.EXIT, 0, null, 0);
                    footer = new Footer(canvas, null, "EXIT", null, req_resuming);
                    break;
            }
            // Panel height is the wrapped text plus the footer plus one spare font line; e.g. text
            // 48, footer 30 and font 16 give 94, so on a 320-high canvas ypos is 226.
            height = font.getHeight(this.message) + footer.getHeight() + font.getHeight();
            ypos = getCanvasHeight() - height;
        }

        public Popup(GenericReaderCanvas canvas, string errorMess) :
            this(canvas, POPUP_ERROR, errorMess, null, null) {
            _canvas.pause();
        }
        public Popup(GenericReaderCanvas canvas, String message, String quitURL) :
            this(canvas, POPUP_MESSAGE, message, quitURL, null) {
        }
        public Popup(GenericReaderCanvas canvas, Request r) :
            this(canvas, POPUP_CONFIRM, r._confirm, null, r) {
        }
        /// <summary>
        /// Same parameter types as the error constructor but in reverse order; this order makes a
        /// resuming popup, whose timer of 30*1000 ends in timerExpired.
        /// </summary>
        public Popup(string errorMess, GenericReaderCanvas canvas) :
            this(canvas, POPUP_RESUMING, errorMess, null, null) { 
                startTimer(30*1000); 
        }
        
        public override void exit() {
            stopTimer();
        }


        public override void draw(Graphics g) {
            g.setClip(0, 0, getCanvasWidth(), getCanvasHeight());
            greyoutScreen(g);
            MCSS.fillRect(g, bgColor, 0, ypos, getCanvasWidth(), height);
            
            g.setColor(borderColor);
            g.drawLine(0, ypos, getCanvasWidth(), ypos);

            int fontHeight = font.getHeight();
            // Text starts half a font line plus one below the border; with ypos 226 and font
            // height 16 that is 235, at x 4.
            int y = ypos + (fontHeight >> 1) + 1;
            y += font.drawString(g, message, 4, y, getCanvasHeight(), Graphics.TOP | Graphics.LEFT);
        
            footer.drawFooter(g, false, false);
        }
        public override void keyPressed(int keyCode, int gameAction) {
            // A non-null result is a request the footer holds for this key; null means the key
            // carried no request, and the popup kind decides what happens.
            Request ret = footer.keyPressed(keyCode, gameAction);
            if (ret == null) {
                switch (type) {
                    case POPUP_CONFIRM:
                        //Ignore popup
                        if (getRSK() == keyCode)
                            _canvas.hidePopup();
                        break;
                    case POPUP_MESSAGE:
                        //Ignore popup
                        if (getRSK() == keyCode)
                            _canvas.hidePopup();
                        break;
                    case POPUP_ERROR:
                        // On an error popup YES is the left key with no request, so it dismisses
                        // the popup and resumes the midlet.
                        if (getLSK() == keyCode) {
                            _canvas.hidePopup();
                            _canvas.ppMIDlet.resume();
                        }
                        break;
                    case POPUP_RESUMING:
                        if (getRSK() == keyCode)
                            _canvas.hidePopup();
                        break;
                }
            } else {
                switch (type) {

                    // A confirm popup marks its request as confirmed before dispatch; in every
                    // case the popup is hidden first, then the request goes to getPage with its
                    // own keep-in-back flag.
                    case POPUP_CONFIRM:
                        ret.confirm(true);
                        break;
                    default:
                        break;
                }

                _canvas.hidePopup();
                _canvas.ppMIDlet.getPage(ret, ret.keepInBack());
            }
        }
        public override void pointerPressed(int xPos, int yPos) {
            Request ret = footer.pointerPressed(xPos, yPos);
            if (ret == null) {
                switch (type) {
                    // Unlike the key path, any touch on a confirm popup that yields no request
                    // dismisses it, not only the right key.
                    case POPUP_CONFIRM:
                        _canvas.hidePopup();
                        break;
                    case POPUP_MESSAGE:
                        //Ignore popup
                        if (footer.isRSKPress(xPos, yPos))
                            _canvas.hidePopup();
                        break;
                    case POPUP_ERROR:
                        // The touch path resumes the midlet before hiding the popup, the reverse
                        // of the key path.
                        if (footer.isLSKPress(xPos, yPos)) {
                            _canvas.ppMIDlet.resume();
                            _canvas.hidePopup();
                        }
                        break;
                    case POPUP_RESUMING:
                        if (footer.isRSKPress(xPos, yPos))
                            _canvas.hidePopup();
                        break;
                }
            } else {
                switch (type) {
                    case POPUP_CONFIRM:
                        ret.confirm(true);
                        break;
                }

                _canvas.hidePopup();
                _canvas.ppMIDlet.getPage(ret, ret.keepInBack());
            }
        }
        public override void timerExpired() {
            // Only a resuming popup reacts: it replaces itself with a connection-message popup and
            // pauses the midlet with true.
            if (type == POPUP_RESUMING) {
                _canvas.hidePopup();
                _canvas.POPUP_show("No connection currently available.  Please try again later.(3)", "");
                getMidlet().pause(true);
            }
        }
        protected override void doPause() {
            // A resuming popup counts as fatal, so pausing while it shows quits the midlet.
            if (isFatal()) {
                getMidlet().quit();
            }
        }
        protected override void doResume() {
        }

        public bool isError() {
            return (type == POPUP_ERROR);
        }
        public bool isFatal() {
            return (type == POPUP_RESUMING);
        }

        public override void sizeChanged() {
            // Wraps the text again, as given, for the new width.
            message = font.wrap(text, getCanvasWidth() - 8);

            height = font.getHeight(message) + footer.getHeight() + font.getHeight();
            ypos = getCanvasHeight() - height;
        }
    }
}
