/*
 * Loads three names into a SelectionDialog. Because ShowDialog blocks, a 50 ms WinForms timer
 * picks an item and clicks a button from inside the dialog's message loop, and the dialog's result
 * is returned.
 */
using System.Windows.Forms;
using Xunit;
using static Server.Tests.Helpers;

namespace Server.Tests
{
	public class SelectionDialogTests
	{
		static DialogResult Pick(SelectionDialog d, int index, string button)
		{
			d.LoadList(new string[] { "ann", "bob", "cid" });
			Timer t = new Timer();
			t.Interval = 50;
			int ticks = 0;
			t.Tick += delegate
			{
				if (ticks++ > 0)
				{
					// The button left the dialog open: close it so that the test fails, not hangs.
					d.Close();
					return;
				}
				Field<ListBox>(d, "ItemListBox").SelectedIndex = index;
				Field<Button>(d, button).PerformClick();
			};
			t.Start();
			DialogResult result = d.ShowDialog();
			t.Stop();
			return result;
		}

		[Fact]
		public void OkReturnsThePickedItemAndCancelReturnsCancel()
		{
			SelectionDialog d = new SelectionDialog();
			// Index 1 of the loaded names is bob, which Selection must hold after OK.
			Assert.Equal(DialogResult.OK, Pick(d, 1, "OK_Button"));
			Assert.Equal("bob", d.Selection);
			Assert.Equal(DialogResult.Cancel, Pick(new SelectionDialog(), 2, "Cancel_Button"));
		}
	}
}
