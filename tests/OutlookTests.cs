/*
 * Checks what the interop layer displays or moves when mail results and paths are opened, answered
 * or filed. Output is captured from Console, where each shown item writes one line naming its
 * kind, subject and recipients. Calls go either through SISResult's static methods or through
 * results found by a catalog search.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class OutlookTests {
		static readonly string[] Mail = { "MessageClass: IPM.Note", "Subject: Budget review", "From: Bob Baker", "To: Alice Archer", "Cc: Carol Clark" };

		public OutlookTests() {
			SISControl.CreateMAPIWrapper();
		}

		/// <summary>
		/// What the Outlook stand-in displays while the action runs, one line each
		/// </summary>
		static string[] Displayed(ThreadStart action) {
			// The old writer is restored in finally, so a failing action doesn't leave Console
			// writing into the capture.
			TextWriter stdout = Console.Out;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			try {
				action();
			}
			finally {
				Console.SetOut(stdout);
			}
			// Empty entries are dropped, so a trailing newline adds no empty element and an action
			// that shows nothing gives an empty array.
			return writer.ToString().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void OpenDisplaysAMailResultOrItsFolder() {
			// The folder levels are joined by a backslash, which stays in the indexed path while
			// the message file sits in nested directories.
			TestData.Message("Inbox\\Projects", "0F01", Mail);
			TestData.Message("Calendar", "0F02", "MessageClass: IPM.Appointment", "Subject: Project meeting");
			TestData.Catalog("Outlook", "Path\tDocTitle",
				"MAIL://default/Mailbox/Inbox\\Projects/0F01\tBudget review",
				"MAIL://default/Mailbox/Calendar/0F02\tProject meeting");
			ArrayList results = TestData.Search("Outlook", "budget", "meeting");
			SISResult mail = (SISResult) results[0], appointment = (SISResult) results[1];

			Assert.Equal(new string[] { "MailItem: Budget review; To: Alice Archer" }, Displayed(delegate { mail.Open(false, null); }));
			// Passing true opens the folder holding the item, shown by its last level only,
			// Projects.
			Assert.Equal(new string[] { "MAPIFolder: Projects" }, Displayed(delegate { mail.Open(true, null); }));
			// The appointment has no recipient lines, so its To part is empty.
			Assert.Equal(new string[] { "AppointmentItem: Project meeting; To: " }, Displayed(delegate { appointment.Open(false, null); }));
			Assert.Equal(new string[] { "MAPIFolder: Calendar" }, Displayed(delegate { appointment.Open(true, null); }));
		}

		[Fact]
		public void MsgActionAnswersAMessage() {
			string strPath = TestData.Message("Inbox", "0F03", Mail);
			// Forward clears the recipients and Reply addresses the sender only. ReplyAll puts the
			// sender first, then the original To and Cc. Forward and the replies get FW: or RE:
			// before the subject.
			Assert.Equal(new string[] {
				"MailItem: Budget review; To: Alice Archer",
				"MailItem: FW: Budget review; To: ",
				"MailItem: RE: Budget review; To: Bob Baker",
				"MailItem: RE: Budget review; To: Bob Baker; Alice Archer; Carol Clark",
				"MailItem: ; To: dave@example.org"
			}, Displayed(delegate {
				SISResult.MsgAction(strPath, SISResult.Actions.Open, null);
				SISResult.MsgAction(strPath, SISResult.Actions.Forward, null);
				SISResult.MsgAction(strPath, SISResult.Actions.Reply, null);
				SISResult.MsgAction(strPath, SISResult.Actions.ReplyAll, null);
				SISResult.NewMessage("dave@example.org");
			}));
		}

		[Fact]
		public void MsgActionMovesAMessageToThePickedFolder() {
			string strPath = TestData.Message("Inbox", "0F04", Mail);
			Directory.CreateDirectory(Path.Combine(TestData.Folder, "mail/default/Mailbox/Archive"));
			// The picker returns the Archive folder created just above, which is then the target
			// of the Move action.
			Microsoft.Office.Interop.Outlook.MAPIFolder folder = SISResult.FolderPicker();
			Assert.Equal("Archive", folder.Name);
			SISResult.MsgAction(strPath, SISResult.Actions.Move, folder);
			Assert.False(File.Exists(TestData.MessageFile("Inbox", "0F04")));
			Assert.True(File.Exists(TestData.MessageFile("Archive", "0F04")));
			SISResult.Cleanup();
		}

		[Fact]
		public void NothingOpensOnAPathOfAnUnknownStore() {
			string strPath = "MAIL://default/Elsewhere/Inbox/0F05";
			// A path whose store is not Mailbox opens nothing, whether through MsgAction or
			// through OpenOutlookItem for the item or for its folder.
			Assert.Empty(Displayed(delegate {
				SISResult.MsgAction(strPath, SISResult.Actions.Open, null);
				SISResult.OpenOutlookItem(strPath, false, null);
				SISResult.OpenOutlookItem(strPath, true, null);
			}));
		}
	}
}
