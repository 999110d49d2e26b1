/*
 * Runs the two soft keys at the bottom of the canvas; each side is built from a protocol footer
 * message (a menu or a request per side) or from labels and requests passed in directly. Pointer
 * taps in the footer band are turned into soft-key codes and routed through keyPressed. keyPressed
 * toggles a side's menu, returns that side's request, or forwards other keys to the open menu.
 * After a soft or back key, resetMenuLabels pushes the current labels to the canvas, with CLOSE on
 * the open side. drawFooter draws only an open menu; the labels themselves are shown through the
 * canvas.
 */
namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// Soft-key footer. Each side holds either a pop-up menu or a direct request, never both, and
    /// at most one menu handles input at a time.
    /// </summary>
    public class Footer : System.IDisposable
    {
        private GenericReaderCanvas _canvas;
        private short _height;
        private int _width;
        private string _lskLabel;
        private string _rskLabel;
        private Request _rskRequest;
        private Request _lskRequest;
        private Menu _lskMenu;
        private Menu _rskMenu;
        /// <summary>
        /// Vertical threshold for taps: a y strictly greater than this value is treated as a
        /// soft-key tap rather than a menu tap.
        /// </summary>
        private int footerTop;
        /// <summary>
        /// Half-width unit of the dead band at the centre of the footer; the band spans
        /// arrowHeight*4 on each side of the middle.
        /// </summary>
        private int arrowHeight;
        private int arrowLeft;
        private int arrowRight;
        private Sybevo.EVLADEX.Burro.MFont font;
        private int bgColor;
        private int borderColor;
        private int arrowSel;
        private int arrowUnsel;

        public void Dispose()
        {
            // Both menus are disposed independently, since either side may have no menu.
            if (_lskMenu != null)
            {
                _lskMenu.Dispose();
            }
            if (_rskMenu != null)
            {
                _rskMenu.Dispose();
            }
            if (font != null)
            {
                font.Dispose();
            }
        }

        public void resetMenuLabels(string left, string right)
        {
            // Passes the labels straight to the canvas without storing them, so a later call to
            // the no-argument overload restores _lskLabel and _rskLabel.
            _canvas.resetMenuLabels(left, right);
        }

        /// <summary>
        /// Shows CLOSE on the side whose menu is open. Nothing changes while the canvas popup is
        /// showing.
        /// </summary>
        public void resetMenuLabels()
        {
            if (!_canvas.isPopupShowing())
            {
                // The right menu is checked first; if both menus were open, only the right side
                // would show CLOSE.
                if (_rskMenu != null && _rskMenu.isShowing())
                {
                    _canvas.resetMenuLabels(null, "CLOSE");
                    return;
                }
                if (_lskMenu != null && _lskMenu.isShowing())
                {
                    _canvas.resetMenuLabels("CLOSE", null);
                    return;
                }
                _canvas.resetMenuLabels(_lskLabel, _rskLabel);
            }
        }

        /// <summary>
        /// _height is still 0 in this constructor, so the menus get 0 and footerTop equals the full
        /// canvas height.
        /// </summary>
        public Footer(GenericReaderCanvas canvas, com.sybevo.protocol.IncomingMsgPageFooter footer)
        {
            _canvas = canvas;
            // When a menu is given for this side, the footer's request for that side is ignored,
            // and the label is kept even if it is null.
            if (footer.getRskmenu() != null)
            {
                _rskMenu = new Menu(canvas, _height, footer.getRskmenu());
                _rskRequest = null;
                _rskLabel = footer.getRsklabel();
            }
            else
            {
                _rskRequest = Request.getRequest(footer.getRskrequest(), -1);
                // With no request the label is cleared, so the key shows no action.
                if (_rskRequest == null)
                {
                    _rskLabel = null;
                }
                else
                {
                    _rskLabel = footer.getRsklabel();
                }
                _rskMenu = null;
            }
            if (footer.getLskmenu() != null)
            {
                _lskMenu = new Menu(canvas, _height, footer.getLskmenu());
                _lskRequest = null;
                _lskLabel = footer.getLsklabel();
            }
            else
            {
                _lskRequest = Request.getRequest(footer.getLskrequest(), -1);
                if (_lskRequest == null)
                {
                    _lskLabel = null;
                }
                else
                {
                    _lskLabel = footer.getLsklabel();
                }
                _lskMenu = null;
            }
            // The full canvas height is used here, so the soft-key branch in pointerPressed is
            // reached only for y values past the canvas height.
            footerTop = canvas.pp_canvas_height;
        }

        public Footer(GenericReaderCanvas canvas, string lskLabel, string rskLabel, Request lsk, Request rsk)
        {
            _canvas = canvas;
            _lskLabel = lskLabel;
            _rskLabel = rskLabel;
            _rskRequest = rsk;
            _rskMenu = null;
            _lskRequest = lsk;
            _lskMenu = null;
            // The system menu bar height is reused as the footer height, and the cast to short
            // keeps it in the field's range.
            _height = (short)getHeight();
            _width = canvas.pp_canvas_width;
            // Example: with a canvas height of 320 and a menu height of 26, footerTop is 294.
            footerTop = canvas.pp_canvas_height - _height;
            // Must run after _canvas and the labels are set, because it reads the popup state from
            // the canvas and pushes both labels to it.
            resetMenuLabels();
        }

        public int getHeight()
        {
            return System.Windows.Forms.SystemInformation.MenuHeight;
        }

        /// <summary>
        /// Collects the menus that are not yet loaded into v, so the caller can load their images;
        /// a menu that is already loaded is not added.
        /// </summary>
        public void cacheImages(System.Collections.ArrayList v)
        {
            if (_lskMenu != null && !_lskMenu.isLoaded())
            {
                v.Add(_lskMenu);
            }
            if (_rskMenu != null && !_rskMenu.isLoaded())
            {
                v.Add(_rskMenu);
            }
        }

        public void drawFooter(Sybevo.EVLADEX.Burro.Graphics g, bool up, bool down)
        {
            // Only one open menu is drawn, the right one first; the up and down flags are not
            // used. The right menu is drawn on the side opposite backOnLeft.
            if (_rskMenu != null && _rskMenu.isShowing())
            {
                _rskMenu.draw(g, !_canvas.backOnLeft());
                return;
            }
            if (_lskMenu != null && _lskMenu.isShowing())
            {
                _lskMenu.draw(g, _canvas.backOnLeft());
            }
        }

        public Request keyPressed(int keyCode, int gameAction)
        {
            // One soft key is ignored while the other side's menu is open, so only one menu is
            // ever showing.
            if (_canvas.getRSK() == keyCode && !isLSKMenuOpen())
            {
                // A menu key toggles its menu and returns null; a request key returns the request
                // at once, skipping the label refresh below.
                if (_rskMenu != null)
                {
                    if (_rskMenu.isShowing())
                    {
                        _rskMenu.hide();
                    }
                    else
                    {
                        _rskMenu.show();
                    }
                }
                else if (_rskRequest != null)
                {
                    return _rskRequest;
                }
            }
            else if (_canvas.getLSK() == keyCode && !isRSKMenuOpen())
            {
                if (_lskMenu != null)
                {
                    if (_lskMenu.isShowing())
                    {
                        _lskMenu.hide();
                    }
                    else
                    {
                        _lskMenu.show();
                    }
                }
                else if (_lskRequest != null)
                {
                    return _lskRequest;
                }
            }
            else if (_canvas.getBackKey() == keyCode)
            {
                // The back key only closes an open menu, the right one first, and never returns a
                // request.
                if (_rskMenu != null && _rskMenu.isShowing())
                {
                    _rskMenu.hide();
                }
                else if (_lskMenu != null && _lskMenu.isShowing())
                {
                    _lskMenu.hide();
                }
            }
            else
            {
                // Other keys go to whichever menu is open, and that menu's result is returned
                // directly, so labels are not refreshed on this path.
                if (_rskMenu != null && _rskMenu.isShowing())
                {
                    return _rskMenu.keyPressed(keyCode, gameAction);
                }
                if (_lskMenu != null && _lskMenu.isShowing())
                {
                    return _lskMenu.keyPressed(keyCode, gameAction);
                }
            }
            // Labels are refreshed only for soft or back keys, since only those can open or close
            // a menu.
            if (_canvas.getRSK() == keyCode || _canvas.getLSK() == keyCode || _canvas.getBackKey() == keyCode)
            {
                resetMenuLabels();
            }
            return null;
        }

        public void updateFooter(Footer f)
        {
            // Only sides that already have a menu are updated; the other footer's menu for that
            // side is passed as is and may be null.
            if (_lskMenu != null)
            {
                _lskMenu.updateMenu(f._lskMenu);
            }
            if (_rskMenu != null)
            {
                _rskMenu.updateMenu(f._rskMenu);
            }
        }

        public void menuPointerDragged(int amount, int y)
        {
            // The left menu is checked first here, while drawFooter and pointerPressed check the
            // right first; this only matters if both were open.
            if (_lskMenu != null && _lskMenu.isShowing())
            {
                _lskMenu.menuPointerDragged(amount, y);
                return;
            }
            if (_rskMenu != null && _rskMenu.isShowing())
            {
                _rskMenu.menuPointerDragged(amount, y);
            }
        }

        /// <summary>
        /// Returns null for a tap in the centre dead band, for a tap above the footer with no menu
        /// open, and when the tap only toggles a menu.
        /// </summary>
        public Request pointerPressed(int x, int y)
        {
            Request request = null;
            // Taps below footerTop map to soft keys. A band of arrowHeight*4 on each side of the
            // centre maps to nothing. Example: width 240 and arrowHeight 5 give left below 100 and
            // right above 140.
            if (y > footerTop)
            {
                if (x < (_width >> 1) - (arrowHeight << 2))
                {
                    // The key a side maps to depends on backOnLeft, so the tapped side matches the
                    // on-screen label.
                    request = keyPressed(_canvas.backOnLeft() ? _canvas.getLSK() : _canvas.getRSK(), 0);
                }
                else if (x > (_width >> 1) + (arrowHeight << 2))
                {
                    request = keyPressed(_canvas.backOnLeft() ? _canvas.getRSK() : _canvas.getLSK(), 0);
                }
            }
            else if (_rskMenu != null && _rskMenu.isShowing())
            {
                // Taps above the footer go to the open menu with the same side flag drawFooter
                // used, so hit testing matches what is drawn.
                request = _rskMenu.pointerPressed(x, y, !_canvas.backOnLeft());
            }
            else if (_lskMenu != null && _lskMenu.isShowing())
            {
                // The side given is the one drawFooter draws the left menu on.
                request = _lskMenu.pointerPressed(x, y, _canvas.backOnLeft());
            }
            return request;
        }

        public void pointerReleased(int x, int y)
        {
        }

        public bool isLSKPress(int x, int y)
        {
            // Uses the same bounds as pointerPressed but ignores backOnLeft, so the left region is
            // always reported as LSK. Example: width 240 and arrowHeight 5 make any x below 100 in
            // the footer band count.
            return y > footerTop && x < (_width >> 1) - (arrowHeight << 2);
        }

        public bool isRSKPress(int x, int y)
        {
            // Mirror of isLSKPress: with width 240 and arrowHeight 5, x must be above 140.
            return y > footerTop && x > (_width >> 1) + (arrowHeight << 2);
        }

        /// <summary>
        /// Hides both menus without refreshing the labels, so a CLOSE label may remain until
        /// resetMenuLabels is called.
        /// </summary>
        public void close()
        {
            if (_rskMenu != null)
            {
                _rskMenu.hide();
            }
            if (_lskMenu != null)
            {
                _lskMenu.hide();
            }
        }

        public bool menuOpen()
        {
            // True if either side's menu is showing; a side with no menu counts as closed.
            return isRSKMenuOpen() || isLSKMenuOpen();
        }

        private bool isLSKMenuOpen()
        {
            return _lskMenu != null && _lskMenu.isShowing();
        }

        private bool isRSKMenuOpen()
        {
            return _rskMenu != null && _rskMenu.isShowing();
        }

        public string getLSKLabel()
        {
            // Null when this side was built from a message with neither a menu nor a usable
            // request.
            return _lskLabel;
        }

        public string getRSKLabel()
        {
            return _rskLabel;
        }
    }
}
