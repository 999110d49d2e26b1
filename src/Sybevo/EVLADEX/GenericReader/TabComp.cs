/*
 * Draws a horizontal tab bar and turns taps at its ends, or left and right keys, into requests for
 * the previous or next tab. The constructor reads fonts and colours from the style sheet, and the
 * tab names, selected index, group id and style from the incoming message. It builds prevRequest
 * and nextRequest once; pointerPressed and keyPressed hand them back unchanged. draw paints only
 * while needsRepaint is set and then clears it. It calls drawTabBarItem for each tab to paint it
 * and advance x, and it notes where the selected tab starts and ends so that the bottom border
 * leaves a gap under it.
 */
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader {
	class TabComp : Component {
		
        protected const sbyte SINGLE = 0;
        protected const sbyte BOXED = 1;

		private const int TAB_SPACE = 1;
		private const int TAB_ARC_WIDTH = 3;
		private const int TAB_ARC_OFFSET = 3;
		
		/// <summary>
		/// This is not a constant because it depends on the component height, so the constructor
		/// sets it. It is the width kept free at each end of the bar for the triangle markers.
		/// </summary>
		private int TAB_BAR_ENDS_WIDTH;
		
		private const int TOUCH_AREA_WIDEN_FACTOR = 3;
		
		private MFont selFont;
		private MFont unselFont;
		private int borderColor;
		private int selectColor;
		private int unselectColor;
		
		private string[] tabs;
		private Request prevRequest;
		private Request nextRequest;
		private sbyte tabIndex;
		private sbyte _gid;
		
		private sbyte style;
		
		public TabComp( IncomingMsgComponent comp ) : base( comp ) {
			
			IncomingMsgTabComp icomp = comp.getTab();
						
			selFont		        = MCSS.getFont( getCSSIdentifier(), MCSS.MFONT_SEL );
			unselFont		    = MCSS.getFont( getCSSIdentifier(), MCSS.MFONT_UNSEL );
			borderColor		    = MCSS.getColor( getCSSIdentifier(), MCSS.BORDER_COLOR );
			selectColor		    = MCSS.getColorPos( getCSSIdentifier(), MCSS.SELECT_COLOR );
			unselectColor	    = MCSS.getColor( getCSSIdentifier(), MCSS.UNSELECT_COLOR );
			
			// Example: a height of 20 gives 12 pixels at each end, and the end triangles then span
			// 8 columns.
			TAB_BAR_ENDS_WIDTH	= (height / 2) + 2;
			tabs				= icomp.getShowabletabs();
			_gid					= icomp.getGroupid();
			prevRequest			= Request.getRequest( icomp.getPrevrequest(), _gid );
			nextRequest			= Request.getRequest( icomp.getNextrequest(), _gid );
			tabIndex			= icomp.getTabindex();
			style               = icomp.getStyle();
		}

		public override int draw( Graphics g, int scroll ){

			if( needsRepaint == true ){
				int sel_start=0,sel_end=0;
				// Converts the component's y position to a screen y position by taking off the
				// current scroll offset.
				int tab_y = ypos - scroll;
				
				//clear the original area
				MCSS.fillRect( g, bgcolor, xpos,  (ypos - scroll), width, height );

				int tab_base = (tab_y + (height / 2));
				int tab_next = (xpos + TAB_BAR_ENDS_WIDTH);

				int numTabs = tabs.Length;
				switch( style ){ 

					// Shows only the selected tab's name, centred both ways. For example, a width
					// of 100 and a text width of 40 put the text at xpos+30. sel_start and sel_end
					// stay 0, so the border below runs unbroken.
					case SINGLE:
						selFont.drawString(g, tabs[tabIndex], (xpos + ((width >> 1) - ( selFont.stringWidth( tabs[tabIndex] ) >> 1 ))),(  tab_y + ((height >> 1) - ( selFont.getHeight() >> 1 ))), Burro.Graphics.TOP | Burro.Graphics.LEFT );
						break;

					case BOXED:
					default:
						// Drawing starts at the selected tab and wraps round to index 0. With 4
						// tabs and tabIndex 2, the order is 2, 3, 0, 1. count stops the loop after
						// numTabs items, so no tab is drawn twice.
						int i = tabIndex;
						int count = 0;
						while( count < numTabs ){
							string item = tabs[i];
							bool selected = (i == tabIndex);

							//do we have space left for tab name, + margins + arc width?
							if( (tab_next + (TAB_ARC_OFFSET*2) + 2 + unselFont.stringWidth( item )  ) > (xpos + (width - TAB_BAR_ENDS_WIDTH))){
								// Stops at the first tab that would cross into the right end area.
								// Later tabs are not tried, even if they are shorter.
								break;
							}

							if( selected ){
								sel_start = tab_next;
							}
                    
							tab_next = tab_next + drawTabBarItem( g, item, selected, tab_next, tab_y + 1 );
                    
							if( selected ){
								sel_end = tab_next;
							}

							// Set to -1 so that the i++ below wraps the index to 0.
							if( i == (numTabs-1) ){
								i = -1;
							}
                    
							count++;
							i++;
						}
						break;
				}

		    	g.setColor( unselectColor );
				// Column grd covers tab_base±grd, so each end gets a filled triangle. The left one
				// has its point at xpos+2 and widens to the right. The right one has its point at
				// xpos+width-2 and widens to the left.
				for( int grd = 0; grd < TAB_BAR_ENDS_WIDTH - 4; grd++ ){
                	g.drawLine( xpos + 2 + grd, tab_base - grd, xpos + 2 + grd, tab_base + grd );
                	g.drawLine( (xpos + (width-2)) - grd, tab_base - grd, (xpos + (width-2)) - grd, tab_base + grd );
            	} 
            
				// The border runs along the bottom row from x 0 to sel_start and from sel_end to
				// width, leaving a gap under the selected tab. When that tab was not drawn, both
				// values are 0 and the line covers the full width.
				if(borderColor!=MCSS.TRANSPARENT){
					g.setColor( borderColor );
                	g.drawLine( 0, tab_y + height - 1, sel_start, tab_y + height-1 );
                	g.drawLine( sel_end, tab_y + height - 1, width, tab_y + height-1 );
				}

				needsRepaint=false;
			}

			// Returns the y just below the component, whether or not anything was painted.
			return ypos + height;
		}
			
		
		/// <summary>
		/// Returns the horizontal space used, which is 2*TAB_ARC_OFFSET + 2 + the text width; a
		/// 30-pixel name takes 38. Only the selected tab gets a background and border, while other
		/// tabs are text only. draw never calls this for style SINGLE, so the stepped-corner branch
		/// runs only for styles other than SINGLE and BOXED.
		/// </summary>
		private int drawTabBarItem( Graphics g, string theTab, bool selected, int left, int top ){
			MFont tabFont;
			int v_margin = height - 2;

			if(selected){
				tabFont = selFont;
			}else{
				tabFont = unselFont;
			}
			
			int tabwidth = tabFont.stringWidth( theTab );
			
			int arcd;
			switch( style ){

				case BOXED:
					if( selected == true){
						MCSS.fillRect( g, selectColor, left, top + 1, tabwidth + 2 + 2*TAB_ARC_OFFSET, v_margin   );
						
						g.setColor( borderColor );
						
						g.drawLine( left,  top + 1,   left,     top + v_margin );
						g.drawLine( left,  top,   left + (TAB_ARC_OFFSET*2) + tabwidth + 2, top );
						g.drawLine( left + (TAB_ARC_OFFSET*2) + tabwidth + 2, top + 1, left + (TAB_ARC_OFFSET*2) + tabwidth + 2, top + v_margin );
						
					}
					break;

				case SINGLE:
				default:
					if( selected == true){
						
						MCSS.fillRect( g, selectColor, left, (top + TAB_ARC_OFFSET + 1), tabwidth + 2 + 2*TAB_ARC_OFFSET, v_margin - TAB_ARC_OFFSET  );
						MCSS.fillRect( g, selectColor, left + TAB_ARC_OFFSET, top , tabwidth + 2, TAB_ARC_OFFSET+1   );
						
						g.setColor( borderColor );
						
						g.drawLine( left,  top + TAB_ARC_OFFSET + 1,   left,     top + v_margin );
						g.drawLine( left + TAB_ARC_OFFSET,  top,   left + TAB_ARC_OFFSET+tabwidth+2, top );
						g.drawLine( left + (TAB_ARC_OFFSET*2) + tabwidth + 2, top + TAB_ARC_OFFSET+1, left + (TAB_ARC_OFFSET*2) + tabwidth + 2, top+v_margin );
						
						// Paints one 1-pixel row per step for the rounded top, with a border pixel
						// at each end. Row arcd sits at top+3-arcd and starts arcd pixels in. With
						// a tab width tw, row 0 is 8+tw wide and row 2 is 4+tw wide, so higher
						// rows are narrower.
						for( arcd = 0; arcd < TAB_ARC_OFFSET; arcd++ ){
							MCSS.fillRect( g, selectColor, left+arcd, (top + TAB_ARC_OFFSET - arcd), (((TAB_ARC_OFFSET - arcd) + 1) << 1) + tabwidth, 1 );
							g.setColor( borderColor );
							g.drawLine( left+arcd, (top + TAB_ARC_OFFSET - arcd), left+arcd,     (top + TAB_ARC_OFFSET - arcd) );
							g.drawLine( left + TAB_ARC_OFFSET + (TAB_ARC_OFFSET - arcd)+ tabwidth+2, (top + TAB_ARC_OFFSET - arcd), left + TAB_ARC_OFFSET + (TAB_ARC_OFFSET - arcd)+ tabwidth+2, (top + TAB_ARC_OFFSET - arcd) );
						}
					}
					break;
			}
            	
            tabFont.drawString( g, theTab, left + (TAB_ARC_OFFSET + 1), top + TAB_ARC_OFFSET, Burro.Graphics.TOP | Burro.Graphics.LEFT );

			return ((TAB_ARC_OFFSET << 1) + 2) + tabwidth;
		}

		/// <summary>
		/// The end touch zones are TOUCH_AREA_WIDEN_FACTOR times the drawn end width. With a height
		/// of 20, taps left of xpos+38 select the previous tab. Taps in the middle, or on the
		/// exclusive top and bottom edges, return null.
		/// </summary>
		public override Request pointerPressed( int x, int y ){
			if( y > ypos && y < ypos + height ){
				if( x < (xpos + TAB_BAR_ENDS_WIDTH * TOUCH_AREA_WIDEN_FACTOR)+2){
					return prevRequest;
				}else if( x > (xpos + (width - 2) - (TAB_BAR_ENDS_WIDTH * TOUCH_AREA_WIDEN_FACTOR) )  ){
					return nextRequest;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Only LEFT and RIGHT game actions map to requests; every other key returns null.
		/// </summary>
		public override Request keyPressed( int gameAction, int key ){
            if ( gameAction == GenericReaderCanvas.LEFT ) {
                return prevRequest;
            } else if( gameAction == GenericReaderCanvas.RIGHT ){
                return nextRequest;
            }
			return null;
		}

		public override void printInfo(){
		}
	}
}     
