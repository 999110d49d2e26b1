using System;
using System.Windows.Forms;

namespace Sybevo.EVLADEX.GenericReader
{
	static class Program
	{
		/// <summary>
		/// Windows Forms expects its UI thread to run in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new GenericReaderCanvas());
		}
	}
}
