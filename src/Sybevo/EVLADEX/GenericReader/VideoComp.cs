/*
 * Stands for a video on a page. It reads the source and style from the incoming message and its
 * fonts and colors from the style sheet by its style id. When shown it hands the source to the
 * canvas media control, and on shutDown it clears that control.
 */
using System;
using Sybevo.EVLADEX.Jci;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;
using System.Windows.Forms;

namespace Sybevo.EVLADEX.GenericReader {
	class VideoComp : Component {
		private String _source;
		private MFont _font;
		private MFont _volfont;
		private int _controlYPos;
		private int _borderColor;
		private int _unselectColor;
		private int _selectColor;
		private bool _bgPaint;
		private sbyte _style;

		public VideoComp (IncomingMsgComponent comp ) : base( comp ) {
			IncomingMsgVideoComp video = comp.getVideo();
			_source = video.getSource();
			_style = video.getStyle();
			// The controls sit below the video: the component's y plus the source height.
			_controlYPos = ypos + video.getSourceheight();

			_font =  MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_SEL);
			_volfont =  MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_UNSEL);
			_borderColor = MCSS.getColor(getCSSIdentifier() , MCSS.BORDER_COLOR);
			_unselectColor = MCSS.getColorPos(getCSSIdentifier() , MCSS.UNSELECT_COLOR);
            _selectColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
		}

		
		/// <summary>
		/// Draws nothing itself and returns -1; the video appears only through the media control
		/// started in show.
		/// </summary>
		public override int draw(Graphics g , int scroll) {
		    return -1;
		}

		/// <summary>
		/// Key presses are not handled here and produce no request.
		/// </summary>
		public override Request keyPressed(int gameAction , int keyCode) {
            return null;
		}
        public override void show() {
            MIDLET.canvas.showMediaControl(true, this._source);
        }
        public override void shutDown() {
            MIDLET.canvas.clearMediaControl();
        }

	}
}
