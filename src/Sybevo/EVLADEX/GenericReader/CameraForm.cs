using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Sybevo.EVLADEX.GenericReader
{
	/// <summary>
	/// Opens the Windows Mobile still-camera dialog as soon as the form is built.
	/// </summary>
	public class CameraForm : System.Windows.Forms.Form
	{
		private static string fileNamePrefix = "picture";
		private Microsoft.WindowsMobile.Forms.CameraCaptureDialog _camera;
		private string _fileName;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;

		public CameraForm()
		{
			InitializeComponent();

			// Initialize the variables
			_camera = new Microsoft.WindowsMobile.Forms.CameraCaptureDialog();

			// Get camera app directory
			string appDirectory;
			// Captures default to the folder the executing assembly was loaded from.
			appDirectory = 
				Path.GetDirectoryName( System.Reflection.
				Assembly.GetExecutingAssembly().Location );

			// Create a unique file name
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			Random rand = new Random();
			for(int i=0; i<6; i++)
			{
				// floor(26 * r + 65) with r in [0,1) always gives 65..90, an uppercase letter A to
				// Z. Six of them make the name, for example "pictureKQZMTA.jpg".
				char ch = Convert.ToChar( Convert.ToInt32( Math.Floor( 26 * rand.NextDouble() + 65 ) ) );
				sb.Append( ch );
			}

			_camera.Owner = this;
			_camera.InitialDirectory = appDirectory;
			_camera.DefaultFileName = fileNamePrefix + sb.ToString() + ".jpg";
			_camera.Title = "Camera";
			_camera.Mode = Microsoft.WindowsMobile.Forms.CameraCaptureMode.Still;

			// If raising the Form on top of covering windows doesn't work, do this
			this.Focus();

			// Start the camera; a picture taken is left at InitialDirectory/DefaultFileName
			if (_camera.ShowDialog() == DialogResult.OK)
				_fileName = Path.Combine(_camera.InitialDirectory, _camera.DefaultFileName);
		}

		/// <summary>
		/// The file of the picture taken, or null when the camera was cancelled.
		/// </summary>
		public string getFileName()
		{
			return _fileName;
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

		}
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				_camera.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			//
			// CameraForm
			//
			this.Menu = this.mainMenu1;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Text = "CameraForm";
			this.AutoScroll = true;

		}
		#endregion
	}
}
