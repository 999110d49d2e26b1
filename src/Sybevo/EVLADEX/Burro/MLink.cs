namespace Sybevo.EVLADEX.Burro
{
	//a link in a mobile component
	//internal only used variables are public to avoid getters and setters
	public class MLink
	{
		public int x;
		public int y;
		public int w;
		public int h;
		public short index;
		
		public MLink(int x, int y, int w, int h)
		{
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
		}
		
		public bool contains(int checkx, int checky)
		{
			// Both edges are inclusive, so a w by h link covers w+1 by h+1 points.
			return checky >= this.y && checky <= this.y+this.h && checkx >= this.x &&
				!(checkx > this.x + this.w);
			
		}
		
		public bool isAbove(int checky)
		{
			return checky < this.y;
		}
	}
}
