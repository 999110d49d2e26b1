/*
 * Holds the source and HTML for a web view, and each constructor registers the component with the
 * canvas so that the canvas can show it. The parameterless constructor sets a fixed box at y 50,
 * the full canvas width and 300 pixels high, with a built-in page that has a link and a URL form.
 * The message constructor takes the source, HTML and group id from the incoming message.
 */
using System.Text;

using com.sybevo.protocol; 
using Sybevo.EVLADEX.Burro;
using Sybevo.EVLADEX.Jci;

namespace Sybevo.EVLADEX.GenericReader {
	public class WebViewComp : Component {
		
		private string _source;
		private string _htmlCode;
		private sbyte gid;		

		public WebViewComp() {
			xpos = 0;
			ypos = 50;
			width = Component.MIDLET.canvas.getWidth();
			height = 300;
			
			StringBuilder sb = new StringBuilder();
			sb.Append( "<html><body>" );
			sb.Append( "<a href=" );
			sb.Append( "\"" );
			sb.Append( "http://www.microsoft.com" );
			sb.Append( "\"" );
			sb.Append( ">Microsoft</a><p>" );
			sb.Append( "Specify a URL:<br>" );
			sb.Append( "<form action=''><input type='text' name='address'/>" );
			sb.Append( "<br><input type='submit'>" );
			sb.Append("</form></body></html>");
            _htmlCode = sb.ToString();			
			Component.MIDLET.canvas.addWebViewComponent(this);
		}
		
		public WebViewComp( IncomingMsgComponent comp ):base( comp ) {
		
			IncomingMsgWebComp icomp = comp.getWeb();
			_source = icomp.getSource();
			_htmlCode = icomp.getHtmlcode();
			gid = icomp.getGroupid();
			Component.MIDLET.canvas.addWebViewComponent(this);
		}

		/// <summary>
		/// Every key returns null, so this component sends no request from key input.
		/// </summary>
		public override Request keyPressed( int gameAction, int key ){
            return null;
        }			
		
		public string getSource(){
			return _source;
		}
		
	    public string getHtmlCode(){	
	    	return _htmlCode;	
	    }
	}
}
