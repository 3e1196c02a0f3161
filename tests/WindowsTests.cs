/*
 * Checks the visual pieces. Each kind of result gets its own image through the Icon column, and a
 * ResultHeader lays out, clicks and resizes its columns in response to mouse events. The Header
 * subclass feeds synthetic mouse events into the protected handlers, and Column builds a
 * ColumnInfo that auto-fits when its width is zero. The header test is a sequence whose later
 * widths and positions depend on the earlier steps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class WindowsTests {
		[Fact]
		public void ResultsHaveTheIconOfTheirKind() {
			// The rows cover appointments, contacts, tasks, notes, journal entries, a mail folder,
			// mail with and without an attachment, two file types, a mail attachment, a web cache
			// file and a file folder.
			TestData.Catalog("Icons", "Path\tDocTitle\tDOCFormat\tFileExt\tHasAttach",
				"MAIL://default/Mailbox/Calendar/0D01\ticon\tMAPI/IPM.Appointment\t\tFalse",
				"MAIL://default/Mailbox/Contacts/0D02\ticon\tMAPI/IPM.Contact\t\tFalse",
				"MAIL://default/Mailbox/Tasks/0D03\ticon\tMAPI/IPM.Task\t\tFalse",
				"MAIL://default/Mailbox/Notes/0D04\ticon\tMAPI/IPM.StickyNote\t\tFalse",
				"MAIL://default/Mailbox/Journal/0D05\ticon\tMAPI/IPM.Activity\t\tFalse",
				"MAIL://default/Mailbox/Inbox\ticon\tMAPI/IPM.Folder\t\tFalse",
				"MAIL://default/Mailbox/Inbox/0D06\ticon\tMAPI/IPM.Note\t\tFalse",
				"MAIL://default/Mailbox/Inbox/0D07\ticon\tMAPI/IPM.Note\t\tTrue",
				"FILE:C:\\docs\\plan.doc\ticon\tapplication/msword\tdoc\tFalse",
				"FILE:C:\\docs\\budget.xls\ticon\tapplication/vnd.ms-excel\txls\tFalse",
				"MAIL://default/Mailbox/Inbox/0D07/ATTACHID=1\tBudget: icon\tapplication/vnd.ms-excel\txls\tFalse",
				"FILE:C:\\Temporary Internet Files\\page.htm\ticon\ttext/html\thtm\tFalse",
				"FILE:C:\\docs\\Photos\ticon\tfile/folder\t\tFalse");
			ArrayList icons = new ArrayList();
			foreach (SISResult result in TestData.Search("Icons", "icon")) {
				Image icon = (Image) result[SISQuery.ColumnType.Icon];
				Assert.NotNull(icon);
				// No image repeats, so every one of the thirteen kinds maps to a distinct icon
				// object.
				Assert.False(icons.Contains(icon));
				icons.Add(icon);
			}
			Assert.Equal(13, icons.Count);

			// A file with neither format nor extension gets a null Icon entry.
			TestData.Catalog("NoIcon", "Path\tDocTitle\tDOCFormat\tFileExt", "FILE:C:\\docs\\README\tnoicon\t\t");
			Assert.Null(((SISResult) TestData.Search("NoIcon", "noicon")[0])[SISQuery.ColumnType.Icon]);
		}

		class Header : ResultHeader {
			public void Mouse(string strEvent, MouseButtons button, int x) {
				// The y coordinate 5 lies inside the 20-pixel-high header; only x varies between
				// events.
				MouseEventArgs e = new MouseEventArgs(button, 1, x, 5, 0);
				if (strEvent == "down")
					OnMouseDown(e);
				else if (strEvent == "move")
					OnMouseMove(e);
				else
					OnMouseUp(e);
			}
		}

		static ColumnInfo Column(SISQuery.ColumnType ct, int nWidth) {
			ColumnInfo ci = new ColumnInfo();
			ci.ColType = ct;
			ci.Width = nWidth;
			// A width of zero marks the column for auto-fit.
			ci.AutoFit = nWidth == 0;
			return ci;
		}

		[Fact]
		public void HeaderFitsClicksAndResizesItsColumns() {
			Form form = new Form();
			Header header = new Header();
			form.Controls.Add(header);
			header.Bounds = new Rectangle(0, 0, 300, 20);
			form.Show();
			ArrayList clicked = new ArrayList();
			int nWidthChanged = 0;
			header.ColumnHeaderClicked += delegate(object sender, ColumnHeaderClickedEventArgs e) { clicked.Add(e.ColumnType); };
			header.ColumnWidthChanged += delegate(object sender) { nWidthChanged++; };
			header.AutoFit = true;
			header.ColumnsShown = new ColumnInfo[] { Column(SISQuery.ColumnType.DocTitle, 0), Column(SISQuery.ColumnType.Size, 50), Column(SISQuery.ColumnType.Path, 0) };
			// Size keeps its 50 pixels, and the 250 left of the 300-pixel header split evenly
			// between the two auto-fit columns, 125 each. Size therefore starts at x = 125.
			Assert.Equal(new int[] { 125, 50, 125 }, new int[] { header.ColumnsShown[0].Width, header.ColumnsShown[1].Width, header.ColumnsShown[2].Width });
			Assert.Equal(new Rectangle(125, 0, 50, 20), header.ColumnsShown[1].Rect);

			// Pressing and releasing at x = 150, inside Size (125 to 175), counts as a click on
			// that column.
			header.Mouse("down", MouseButtons.Left, 150);
			header.Mouse("up", MouseButtons.Left, 150);
			Assert.Equal(new object[] { SISQuery.ColumnType.Size }, clicked.ToArray());

			// Pressing on the border at x = 125 and dragging to 145 widens DocTitle by 20. Path,
			// still auto-fit, shrinks by 20 to 105 so the total stays 300, and ColumnWidthChanged
			// fires once.
			header.Mouse("down", MouseButtons.Left, 125);
			header.Mouse("move", MouseButtons.Left, 145);
			header.Mouse("up", MouseButtons.Left, 145);
			Assert.Equal(new int[] { 145, 50, 105 }, new int[] { header.ColumnsShown[0].Width, header.ColumnsShown[1].Width, header.ColumnsShown[2].Width });
			Assert.Equal(1, nWidthChanged);

			header.AllowHeaderDrag = true;
			// With header dragging allowed, a press at 170 inside Size (now 145 to 195) that moves
			// before release is a drag, so no second click is recorded.
			header.Mouse("down", MouseButtons.Left, 170);
			header.Mouse("move", MouseButtons.Left, 180);
			header.Mouse("move", MouseButtons.Left, 190);
			header.Mouse("up", MouseButtons.Left, 190);
			Assert.Single(clicked);

			// This drag from near the right edge asserts nothing; the test only needs it to
			// complete before the form closes.
			header.Mouse("down", MouseButtons.Left, 299);
			header.Mouse("move", MouseButtons.Left, 290);
			header.Mouse("up", MouseButtons.Left, 290);
			form.Close();
		}
	}
}
