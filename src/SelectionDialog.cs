/*
 * Dialog form for picking one item. The caller fills the list with LoadList, shows the form, and
 * then reads Selection, which follows the list box's current text. OK and Cancel only set the
 * DialogResult, so the caller must check that result before using Selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Server
{
	/// <summary>
	/// Dialog that lets the user pick one item from a list.
	/// </summary>
	public class SelectionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.ListBox ItemListBox;

		private System.ComponentModel.Container components = null;
		private string curSelection = "";

		public SelectionDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.ItemListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// OK_Button
			// 
			this.OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK_Button.Location = new System.Drawing.Point(4, 100);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.Size = new System.Drawing.Size(52, 23);
			this.OK_Button.TabIndex = 0;
			this.OK_Button.Text = "OK";
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(76, 100);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Size = new System.Drawing.Size(52, 23);
			this.Cancel_Button.TabIndex = 1;
			this.Cancel_Button.Text = "Cancel";
			// 
			// ItemListBox
			// 
			this.ItemListBox.Location = new System.Drawing.Point(0, 0);
			this.ItemListBox.Name = "ItemListBox";
			this.ItemListBox.Size = new System.Drawing.Size(132, 95);
			this.ItemListBox.TabIndex = 2;
			this.ItemListBox.SelectedIndexChanged += new System.EventHandler(this.ItemListBox_SelectedIndexChanged);
			// 
			// SelectionDialog
			// 
			this.AcceptButton = this.OK_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(134, 127);
			this.ControlBox = false;
			this.Controls.Add(this.ItemListBox);
			this.Controls.Add(this.Cancel_Button);
			this.Controls.Add(this.OK_Button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SelectionDialog";
			this.Text = "Select Item";
			this.Load += new System.EventHandler(this.SelectionDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Dialog Load
		private void	SelectionDialog_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		public void LoadList(object list)
		{
			ItemListBox.DataSource = list;
			curSelection = ItemListBox.Text; // just in case they try and press return
		}

		private void ItemListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The text is kept in a field so Selection still returns it after the form is closed.
			curSelection = ItemListBox.Text;
		}

		/// <summary>
		/// Empty when no list was loaded or the loaded list has no items.
		/// </summary>
		public string Selection{ get { return curSelection; }}
	}
}
