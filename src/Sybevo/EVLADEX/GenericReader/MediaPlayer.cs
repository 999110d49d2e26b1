/*
 * Abstract media player that subclasses implement to load media from a byte array plus a MIME type
 * or from a source string, and to play it a given number of loops. The static factory builds an
 * EVLADEXMediaPlayer. Subclasses report progress through updateStatus, and a poller reads each
 * change back through statusUpdate.
 */
namespace Sybevo.EVLADEX.GenericReader
{
	using Sybevo.EVLADEX.Burro;
	using Sybevo.EVLADEX.Jci;
	using System;

	internal abstract class MediaPlayer
	{
		public const sbyte CONTROL = 1;
		public const sbyte CONTROL_NOVOL = 2;
		public const sbyte CONTROL_NOPROGRESS = 4;
		public const sbyte NO_CONTROL = (sbyte) (- 1);
	
		public bool BACK_ON_LEFT;

		protected sbyte _style;
		protected string _playerStatus;
		protected bool _statusUpdate;
		
		public abstract void  loadPlayer(byte[] data, string mime);
		public abstract void  loadPlayer(string source);
		public abstract void  play(int loops);

		//-------------------------------------------------------------------------------------
		// Abstract and Static
		//-------------------------------------------------------------------------------------
		public static MediaPlayer createMediaPlayer(sbyte style)
		{
            return new EVLADEXMediaPlayer(style);
		}

		/// <summary>
		/// A style of 0 is decremented to -1, which equals NO_CONTROL; any other value is stored
		/// unchanged.
		/// </summary>
		protected MediaPlayer(sbyte style)
		{
			if (style == 0)
			{
				style--;
			}
			_style = style;
		}
		
		/// <summary>
		/// Reads and clears the flag: it returns true only for the first call after updateStatus,
		/// so each status change is seen once.
		/// </summary>
		public bool statusUpdate()
		{
			bool isUpdated = _statusUpdate;
			_statusUpdate = false;
			return isUpdated;
		}
		
		protected void  updateStatus(string status)
		{
			_playerStatus = status;
			_statusUpdate = true;
		}
		
		public static System.String[] getSupportedHttp()
		{
			return null;
		}
		
		public static string[] getSupportedRTSP()
		{
			return null;
		}

        public static string[] getSupportedProtocol()
        {
            return null;
        }

        /// <summary>
        /// Fills the box with unselectColor and paints color over it only when enabled, then draws
        /// the outline. The outline uses w-1 and h-1 so it stays inside the w by h area.
        /// </summary>
        protected void drawButton(Graphics g, int x, int y, int w, int h, int color, int unselectColor, int borderColor,
            bool enabled)
        {
            MCSS.fillRect(g, unselectColor, x, y, w, h);
            if (enabled)
            {
                MCSS.fillRect(g, color, x, y, w, h);
            }
            g.setColor(borderColor);
            g.drawRect(x, y, w-1, h-1);
        }
	}
}
