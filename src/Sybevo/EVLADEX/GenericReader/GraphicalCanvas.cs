namespace Sybevo.EVLADEX.GenericReader
{
	/// <summary>
	/// Screen ids beside those of GenericReaderCanvas. This reader has no screen of its own for
	/// video (a video plays over the page screen), so no screen ever has this id.
	/// </summary>
	public class GraphicalCanvas
	{
		public const int VIDEO_SCREEN = 8;
	}
}
