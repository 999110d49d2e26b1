/*
 * A full-width text entry dialog with OK and Cancel soft keys that edits text for an MTextBox
 * passed in at construction. The caller may preset the text, a length limit, selection and masking
 * before showing it. OK hands the text back through the caller's setString; Cancel drops it. Both
 * set the caller's parent canvas Enabled again, then hide and close the form.
 */
#nullable disable
namespace Sybevo.EVLADEX.Burro
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    ///  <para>
    ///   this class was used to subvert the Soft Key line
    ///   and input devices precluding use of a System.Windows.Forms.TextBox
    ///   </para>
    ///   <para>
    ///   this class also is used when 
    ///   input devices using numerals are accompanied by Soft Key line
    ///   </para>
    /// </summary>
    public class InputForm : com.sybevo.browsercommons.NonFullscreenForm
    {
        public InputForm(Sybevo.EVLADEX.GenericReader.MTextBox caller)
        {
            _caller = caller;
            this.InitializeComponent();
            this.centered = false;
            // The form spans the primary screen's working-area width, so iLeft below always works
            // out to 0. The text box follows that width because it is anchored left and right.
            base.Width = Screen.PrimaryScreen.WorkingArea.Width;
            int iLeft = (Screen.PrimaryScreen.WorkingArea.Width - base.Width) / 2;
            int iTop = 50;
            base.Location = new Point(iLeft, iTop);
        }

        protected void closingOnResize(EventArgs e)
        {
            this.Hide();
        }

        public void highlightText()
        {
            this.txtUserName.SelectAll();
        }

        public void setMaxLength(int length)
        {
            this.txtUserName.MaxLength = length;
        }

        public void setCursorToLastPos()
        {
            // Puts the caret after the last character with nothing selected; for text "abc"
            // SelectionStart becomes 3.
            this.txtUserName.SelectionStart = this.txtUserName.Text.Length;
            this.txtUserName.SelectionLength = 0;
        }

        /// <summary>
        /// This init is merely to start entry
        /// </summary>
        private void DefaultButtonForm_Load(object sender, EventArgs e)
        {

            // Focus goes to the text box when the form loads, so typing can start at once.
            this.txtUserName.Focus();

        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
        }

        public string inputText
        {
            get
            {
                return this.txtUserName.Text;
            }
            set
            {
                this.txtUserName.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the single text box and a MainMenu whose left item is OK and right item is
        /// Cancel. The box width comes from base.Width at this point, and its left and right
        /// anchors keep it in step with later width changes.
        /// </summary>
        private void InitializeComponent()
        {

            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtUserName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtUserName.Location = new System.Drawing.Point(3, 26);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(base.Width - 6, 21);

            this.txtUserName.TabIndex = 0;
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            this.txtUserName.SelectAll();
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            base.ClientSize = new System.Drawing.Size(156, 76);
            base.ControlBox = false;
            base.Controls.Add(this.txtUserName);
            
            this.Text = "Enter Text";
            base.Load += new System.EventHandler(this.DefaultButtonForm_Load);

            #region SoftKey Config
            this.leftMenu = new MenuItem();
            this.rightMenu = new MenuItem();
            this.leftMenu.Text = "OK";
            this.rightMenu.Text = "Cancel";
            this.leftMenu.Click += new EventHandler(leftMenu_Click);
            this.rightMenu.Click += new EventHandler(rightMenu_Click);
            this.mainMenu = new MainMenu();
            this.mainMenu.MenuItems.Add(leftMenu);
            this.mainMenu.MenuItems.Add(rightMenu);
            this.Menu = mainMenu;
            #endregion

        }

        public void setHidden()
        {
            // Shows each typed character as '*', while inputText still returns the real text.
            this.txtUserName.PasswordChar = '*';
        }


        #region Fields
        Sybevo.EVLADEX.GenericReader.MTextBox _caller;
        private IContainer components;
        private MainMenu mainMenu;
        private MenuItem leftMenu;
        private MenuItem rightMenu;
        private System.Windows.Forms.TextBox txtUserName;
        #endregion

        private void leftMenu_Click(object sender, EventArgs e)
        {
            // The caller's parent canvas is enabled again before the text is handed back through
            // setString.
            _caller._parent.canvas.Enabled = true;
            _caller.setString(this.inputText);
            this.Hide();
            this.Close();
        }

        private void rightMenu_Click(object sender, EventArgs e)
        {
            // Cancel restores the canvas the same way but leaves the caller's string untouched.
            _caller._parent.canvas.Enabled = true;
            this.Hide();
            this.Close();
        }
    }
}
