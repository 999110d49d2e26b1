using System;
using System.Collections;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{

	#region ImageMapComp
	/// <summary>
	/// Shows a window of visibleCols by visibleRows square tiles from a larger grid. Grid Y grows
	/// upward, so a tile is visible only when startx &lt;= gridX &lt; startx + visibleCols and
	/// starty - visibleRows &lt; gridY &lt;= starty.
	/// </summary>
	public class ImageMapComp:Component
	{
		//! ArrayList with the k ImagePieces which are currently being drawn on the virtual screen (cF is mostron x mostrom virtual screen square)
		private System.Collections.ArrayList pics;
        //! ArrayList of tiles that have to be cached
        private System.Collections.ArrayList queue;
        //! starting grid X in relation to WAP gridX = 0 ( = jmp.width/2/img.width)
        private sbyte startx;
		//! starting grid Y in relation to WAP gridY = 0 ( = jmp.height/2/img.height)
		private sbyte starty;
		//! image pieces dimensions
		private short pieceDim; //les pics sÃ³n quadrats
		//! image grid vertical ends
		private sbyte visibleRows;
		//! image grid horizontal ends
		private sbyte visibleCols;
		//! limit in vertical positivism
		private sbyte xMin;
		//! limit in vertical negativism
		private sbyte xMax;
		//! limit in horizontal positivism
		private sbyte yMin;
		//! limit in horizontal negativism
		private sbyte yMax;
        //!group id for subedit submits
        private sbyte _gid;
        /*! xitxa request */
        private Request fireReq;

        public void Dispose()
        {

        }

		//  /**
		//  * NEW image mapping component constructor
		//  */
		public ImageMapComp(IncomingMsgComponent comp)
			: base(comp)
		{
			//max i min deberan estar a la mitad por los cortes en la interfaz -1
			//JMP imageMap comp constructor
			IncomingMsgImageMapComp imageMapComp =comp.getImagemap();
			queue=new System.Collections.ArrayList();
			this.visibleRows = imageMapComp.getVisiblerows();
			this.visibleCols = imageMapComp.getVisiblecolumns();
			this.xMin = imageMapComp.getXmin();
			this.xMax = imageMapComp.getXmax();
			this.yMin = imageMapComp.getYmin();
			this.yMax = imageMapComp.getYmax();
			this.pieceDim = imageMapComp.getPiecedim();
            this._gid = imageMapComp.getGroupid();
            fireReq = Request.getRequest(imageMapComp.getSelect(), this._gid);

            //starting map position, which is being shown
            startx = (sbyte)(-(visibleCols >> 1) - ((visibleCols & 1) == 0?1:0));
			starty = (sbyte)((visibleRows >> 1) - ((visibleRows & 1) == 0?1:0));
            
			this.pics = new System.Collections.ArrayList(this.visibleRows * this.visibleCols);
			//initial pics, this.maxPics=jmp.height/img.height + 2 * jmp.width/img.width
			for (int j = startx; j < startx + this.visibleCols; j++)
			{
				// Fills columns left to right and each column top to bottom, one piece per visible
				// cell.
				for (int k = starty; k > starty - this.visibleRows; k--)
				{
                    pics.Add(new ImagePiece(j, k, this));
				}
			}
		}
		
		//at REQUESTWAP time, cache the first few pics
		//easier (for now) to init the vector pics to the beginning of tilemap than to wait for the
		//onidle imageCallback to fill the starting tiles
		public void cacheImages(System.Collections.ArrayList v)
		{
			for (int q = 0; q < this.pics.Count; q++)
			{
                ImagePiece img = (ImagePiece)this.pics[q];
                v.Add(img);
			}
		}

        // Called by midlet.idle to request pieces to be drawn to screen
        public System.Collections.ArrayList getQueue()
		{
            System.Collections.ArrayList q = new System.Collections.ArrayList();
			int i = 0;
			// Hands out at most four pieces per call. Pieces that have scrolled out of the window
			// are dropped from the queue without counting toward the four.
			while (i < 4 && this.queue.Count != 0)
			{
                ImagePiece im = (ImagePiece)this.queue[0];
				this.queue.RemoveAt(0);
				if (!(im.getGridX() < this.startx || im.getGridX() >= this.startx + this.visibleCols))
					if (!(im.getGridY() > this.starty || im.getGridY() <= this.starty - this.visibleRows))
					{
                        q.Add(im);
						i++;
					}
			}
			return q;
		}

		//we need to load all viewable tiles via sendImageMap that might be in the queue,
		//with one request at a time
		private void queueImages()
		{
			for (int i = 0; i < this.pics.Count; i++)
			{
                ImagePiece im = (ImagePiece)this.pics[i];
				// ImagePiece does not override Equals, so this check is by reference. A piece is
				// queued once however often the window moves, but a new piece for the same cell is
				// a separate entry.
				if (!this.queue.Contains(im))
					this.queue.Add(im);
			}
			MIDLET.sendImageMap(this);
		}

        //this is called by midlet in idle
        public void imageCallback()
		{
            if (this.queue.Count != 0)
				MIDLET.sendImageMap(this);
		}

		public override void resume()
		{
			// The queue is rebuilt from the current window only.
			this.queue.Clear();
            queueImages();
		}

		public override void pause()
		{
		}

		public override void shutDown()
		{
			this.queue.Clear();
			//shuts down every image map component
			MIDLET.cleanMapCache(this.id);
		}

		/**
		* shows the visible picture window
		*/
		public override int draw(Graphics g, int scroll)
		{
			MCSS.fillRect(g, this.bgcolor, xpos, ypos - scroll, width, height);
			int clipWidth = g.getClipWidth();
			int clipHeight = g.getClipHeight();
			int clipx = g.getClipX();
			int clipy = g.getClipY();
			// Narrows the clip so edge tiles cannot spill over neighbouring components; the saved
			// clip is restored after drawing.
			g.clipRect(xpos, ypos - scroll, width, height);
			
            for (int i = 0; i < this.pics.Count; i++)
			{
                ImagePiece aux = (ImagePiece)this.pics[i];
				// Unloaded pieces are skipped and leave the background showing. The row offset is
				// starty - gridY because grid Y grows upward while screen y grows downward.
				if (aux.isLoaded())
					g.drawImage(aux.getPic(), xpos + (aux.getGridX() - this.startx) * this.pieceDim, ypos - scroll + (this.starty - aux.getGridY()) * this.pieceDim, Graphics.TOP | Graphics.LEFT);
			}
			g.setClip(clipx, clipy, clipWidth, clipHeight);
			return ypos + height;
		}

		public override Request pointerPressed(int x, int y)
		{
            // A tap within one tile of an edge scrolls toward that edge. Horizontal edges are
            // tested first, so a corner tap scrolls sideways. Any other tap fires.
            if (x < (xpos + this.pieceDim))
                return keyPressed(GenericReaderCanvas.LEFT, 0);
            if(x > xpos + width - pieceDim)
                return keyPressed(GenericReaderCanvas.RIGHT, 0);
            if (y < (ypos + this.pieceDim))
                return keyPressed(GenericReaderCanvas.UP, 0);
            if(y > ypos + height - pieceDim)
                return keyPressed(GenericReaderCanvas.DOWN, 0);
            return keyPressed(GenericReaderCanvas.FIRE, 0);
		}

		/** called when arrows or numbers are pressed. if the weededYpos&weededXpos coords are in the canvas, 
		* the virtual canvas is moved left right up or down
		*/
        public override Request keyPressed(int gameAction, int key)
		{
			if (gameAction == GenericReaderCanvas.FIRE)
			{
                if (fireReq != null)
                {
                    resetParams(fireReq);
                    // Sends the centre tile as "x,y". With a 5 by 5 window in its starting
                    // position this is "0,0".
                    fireReq.addParam((startx + (visibleCols >> 1)) + "," + (starty - (visibleRows >> 1)));
                    return fireReq;
                }
			}
			else if (gameAction == GenericReaderCanvas.LEFT && this.startx > this.xMin)
			{
                // The entering column is added before startx moves. v holds x,y pairs, hence twice
                // visibleRows entries. cleanVector runs after the shift, so the column leaving on
                // the other side is the one removed.
                sbyte[] v = new sbyte[this.visibleRows << 1];
				for (int i = 0; i < v.Length; i = i + 2)
				{
					v[i] = (sbyte)(this.startx - 1);
					v[i + 1] = (sbyte)(this.starty - i / 2); //it contains a new column or row of pics
					this.pics.Add(new ImagePiece(v[i], v[i + 1], this));
				}
				this.startx--;
				queueImages();
				cleanVector();
			}
			else if (gameAction == GenericReaderCanvas.RIGHT && this.startx + this.visibleCols - 1 < this.xMax)
			{
                // The guard keeps the rightmost column, startx + visibleCols - 1, within xMax.
                sbyte[] v = new sbyte[this.visibleRows << 1];
				for (int i = 0; i < v.Length; i = i + 2)
				{
					v[i] = (sbyte)(this.startx + this.visibleCols);
					v[i + 1] = (sbyte)(this.starty - i / 2); //it contains a new column or row of pics
					this.pics.Add(new ImagePiece(v[i], v[i + 1], this));
				}
				this.startx++;
				queueImages();
				cleanVector();
			}
			else if (gameAction == GenericReaderCanvas.UP && this.starty < this.yMax)
			{
                sbyte[] v = new sbyte[this.visibleCols << 1];
				for (int i = 0; i < v.Length; i = i + 2)
				{
					v[i] = (sbyte)(this.startx + i / 2);
					v[i + 1] = (sbyte)(this.starty + 1); //it contains a new column or row of pics
					this.pics.Add(new ImagePiece(v[i], v[i + 1], this));
				}
				this.starty++;
				queueImages();
				cleanVector();
			}
			else if (gameAction == GenericReaderCanvas.DOWN && this.starty - (this.visibleRows - 1) > this.yMin)
			{
                // The guard keeps the bottom row, starty - visibleRows + 1, above yMin.
                sbyte[] v = new sbyte[this.visibleCols << 1];
				for (int i = 0; i < v.Length; i = i + 2)
				{
					v[i] = (sbyte)(this.startx + i / 2);
					v[i + 1] = (sbyte)(this.starty - this.visibleRows); //it contains a new column or row of pics
					this.pics.Add(new ImagePiece(v[i], v[i + 1], this));
				}
				this.starty--;
				queueImages();
				cleanVector();
			}
            return null;
		}

		//	/**
		//	* Image map has no Caret 
		//	*/
		public override bool canHaveFocus()
		{
			return false;
		}

        public override Request getRequest()
		{
			return fireReq;
		}

        //* once the virtual screen has moved, clean the vector pics from old components
        private void cleanVector()
		{
			for (int i = 0; i < this.pics.Count; i++)
			{
                ImagePiece a = (ImagePiece)this.pics[i];
				if (a.getGridX() < this.startx || a.getGridX() >= this.startx + this.visibleCols || a.getGridY() > this.starty || a.getGridY() <= this.starty - this.visibleRows)
				{
					this.pics.RemoveAt(i);
					// Steps back after a removal so the element moved into slot i is not skipped.
					i--;
				}
			}
		}
        public override void fillRequest(Request r)
        {
            // The fire request receives the centre on FIRE itself, so only other requests of the
            // same group get it here.
            if(r.checkGid(_gid) && fireReq != r) {
                r.addParam((startx + (visibleCols >> 1)) + "," + (starty - (visibleRows >> 1)));
            }

        }

        public void printInfo()
        {

        }

		//internal objects
        private class ImagePiece : Image2Pass, IDisposable
		{
			//! comp id
			private int pieceId;
			//! real image
			private Image img;
			//! tile x position from (0,0) tile
			private sbyte gridX;
			//! tile y position from (0,0) tile
			private sbyte gridY;
			private ImageMapComp _parent;

            public void Dispose()
            {

            }

			//! image pass constructor
			public ImagePiece(int x, int y,ImageMapComp parent)
			{
				// Coordinates are truncated to sbyte, so the grid has to stay within -128..127.
				this.gridX = (sbyte)x;
				this.gridY = (sbyte)y;
                // + binds tighter than <<, so this is (x+128)<<8 plus (y+128). Each cell in
                // -128..127 gets a distinct id; for example, tile (0,0) gives 32896.
                this.pieceId = (x + 128 << 8) + (y + 128);
				_parent = parent;
			}

			//!fake x origin
			public sbyte getGridX()
			{
				return this.gridX;
			}

			//!fake y origin
			public sbyte getGridY()
			{
				return this.gridY;
			}

			//interface methods
			public void swapWith(Image2Pass img)
			{
				this.img = img.getPic(); //theres no selected image in a component, so we dont need to load it
			}

			public Image getPic()
			{
				return this.img;
			}

			public Image getSelPic()
			{
				return null;
			}

			public bool isLoaded()
			{
				return this.img != null;
			}

			public void loadImage(sbyte[] b, int start, int len)
			{
				this.img = Image.createImage(b, start, len);
			}

			public void loadSelImage(sbyte[] b, int start, int len)
			{
			}

            public int getHeight()
            {
                return _parent.id;
            }

            public int getWidth()
            {
                return _parent.pieceDim;
            }

			
			public int getId()
			{
				return this.pieceId;
			}

            public bool alwaysRefresh()
            {
                return false;
            }

            public bool cacheImage()
            {
                return true;
            }

      
		}
	}
	#endregion
}
