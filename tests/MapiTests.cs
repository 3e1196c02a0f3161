/*
 * Exercises the MAPI wrapper against message files kept under mail/default/Mailbox in the test
 * folder, each file a list of "Name: value" header lines. The constructor creates the wrapper
 * before every test. Enumeration raises OnNewMessage per message, and the path-based calls read,
 * mark, move, save and tag those files. A path names the profile, store, folder and entry ID in
 * turn. A path whose store is not Mailbox makes the lookups fail rather than throw.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class MapiTests {
		/// <summary>
		/// Header lines shared by the messages; their values reappear in the event fields and
		/// properties asserted below.
		/// </summary>
		static readonly string[] Mail = { "MessageClass: IPM.Note", "Subject: Budget review", "From: Bob Baker", "To: Alice Archer",
			"Received: 2005-03-01 09:30:00", "Unread: True", "HasAttachments: True" };

		public MapiTests() {
			SISControl.CreateMAPIWrapper();
		}

		[Fact]
		public void EnumOutlookRaisesOnNewMessageForEachMessage() {
			string strPath = TestData.Message("Inbox", "0E01", Mail);
			// A 240-character folder name pushes the full path past the length the event carries.
			string strLong = TestData.Message(new string('x', 240), "0E02", Mail);
			ArrayList seen = new ArrayList();
			SISControl.MapiWrapper.OnNewMessage += delegate(object source, MailEventArgs e) { seen.Add(e); };
			SISControl.MapiWrapper.EnumOutlook();

			// Every file under the store raises an event except one, the UserName file written at
			// setup, which accounts for the minus one; messages left by other tests count too.
			Assert.Equal(Directory.GetFiles(Path.Combine(TestData.Folder, "mail/default/Mailbox"), "*", SearchOption.AllDirectories).Length - 1, seen.Count);
			MailEventArgs mail = null, longer = null;
			foreach (MailEventArgs e in seen) {
				if (e.path == strPath)
					mail = e;
				if (e.path.EndsWith("/0E02"))
					longer = e;
			}
			Assert.Equal(MAPIWrapper.NotificationType.Enum, mail.notificationType);
			Assert.Equal("Bob Baker", mail.sender);
			Assert.Equal("Budget review", mail.subject);
			Assert.Equal("IPM.Note", mail.ipmType);
			Assert.Equal(new DateTime(2005, 3, 1, 9, 30, 0), mail.time);
			Assert.True(mail.unread && mail.hasAttachments);
			// An over-long path is cut to 255 characters: the first 247 characters of the path,
			// then "..." and the last segment "/0E02" (247 + 3 + 5 = 255).
			Assert.Equal(255, longer.path.Length);
			Assert.Equal(strLong.Substring(0, 247) + ".../0E02", longer.path);
		}

		[Fact]
		public void CancelStopsTheEnumeration() {
			TestData.Message("Inbox", "0E03", Mail);
			TestData.Message("Inbox", "0E04", Mail);
			int nSeen = 0;
			// Setting cancel in the first handler call stops EnumOutlook, so exactly one message
			// is seen although at least two exist.
			SISControl.MapiWrapper.OnNewMessage += delegate(object source, MailEventArgs e) { nSeen++; e.cancel = true; };
			SISControl.MapiWrapper.EnumOutlook();
			Assert.Equal(1, nSeen);
		}

		[Fact]
		public void ReadsAMessageThroughItsPath() {
			string strPath = TestData.Message("Inbox", "0E05", Mail);
			string strProfile, strStoreEID, strItemEID;
			// The path is upper-cased and still resolves, so profile and folder matching ignores
			// case; the profile comes back upper-cased as DEFAULT.
			Assert.True(SISResult.GetEIDsFromPath(strPath.ToUpper(), out strProfile, out strStoreEID, out strItemEID));
			Assert.Equal("DEFAULT", strProfile);
			Assert.Equal("0E05", strItemEID);
			SISControl.StoreInfo store = SISControl.StoreInfos[0];
			Assert.Equal("Mailbox", store.name);
			Assert.Equal("default", store.profile);
			Assert.Equal(store.EID, strStoreEID);

			// The tags ask for subject and sender name; the third tag has no matching header and
			// yields null in its slot.
			Assert.Equal(new string[] { "Budget review", "Bob Baker", null }, SISControl.MapiWrapper.GetPropsFromMailItem(strPath, new uint[] { 0x0037001E, 0x0C1A001E, 0x12340003 }));
			// SaveItemToFile writes a copy whose text equals the message file.
			Assert.Equal(File.ReadAllText(TestData.MessageFile("Inbox", "0E05")), File.ReadAllText(SISControl.MapiWrapper.SaveItemToFile(strProfile, strStoreEID, strItemEID)));
			// The user name is the text of the UserName file written in the store at setup.
			Assert.Equal("Alice Archer", SISControl.MapiWrapper.GetUserName());
			Assert.False(SISControl.MapiWrapper.FDroppedOnOutlook());

			string strUnknown = "MAIL://default/Elsewhere/Inbox/0E05";
			Assert.False(SISResult.GetEIDsFromPath(strUnknown, out strProfile, out strStoreEID, out strItemEID));
			// For an unknown store the whole result is null, not an array of nulls.
			Assert.Null(SISControl.MapiWrapper.GetPropsFromMailItem(strUnknown, new uint[] { 0x0037001E }));
		}

		[Fact]
		public void MarksAndMovesAMessageThroughItsPath() {
			string strPath = TestData.Message("Inbox", "0E06", Mail);
			SISControl.MapiWrapper.MarkMessageUnread(strPath, false);
			Assert.Contains("Unread: False", File.ReadAllLines(TestData.MessageFile("Inbox", "0E06")));
			SISControl.MapiWrapper.MoveToWastebasket(strPath);
			Assert.False(File.Exists(TestData.MessageFile("Inbox", "0E06")));
			Assert.True(File.Exists(TestData.MessageFile("Deleted Items", "0E06")));
			// The next test's constructor calls CreateMAPIWrapper again.
			SISControl.DisposeMAPIWrapper();
		}

		[Fact]
		public void SearchResultsOfMailAreTaggedAndDeleted() {
			TestData.Message("Inbox", "0E07", Mail);
			TestData.Message("Deleted Items", "0E08", Mail);
			TestData.Catalog("Mail", "Path\tDocTitle",
				"MAIL://default/Mailbox/Inbox/0E07\tBudget review",
				"MAIL://default/Mailbox/Deleted Items/0E08\tBudget review");
			ArrayList results = TestData.Search("Mail", "budget");
			SISResult inbox = (SISResult) results[0], deleted = (SISResult) results[1];

			string strValue;
			Assert.True(inbox.AddTag("Project", "Search", true));
			Assert.True(inbox.AddTag("Project", "Other", false));
			Assert.True(inbox.GetActualTag("Project", out strValue));
			Assert.Equal("Search", strValue);
			Assert.True(inbox.AddTag("Project", "Index", true));
			inbox.GetActualTag("Project", out strValue);
			Assert.Equal("Index", strValue);

			// Deleting from Inbox moves the file into Deleted Items, while deleting an item
			// already in Deleted Items removes it outright.
			inbox.DeleteOrMoveItemToWastkebasket();
			Assert.False(File.Exists(TestData.MessageFile("Inbox", "0E07")));
			Assert.True(File.Exists(TestData.MessageFile("Deleted Items", "0E07")));
			deleted.DeleteOrMoveItemToWastkebasket();
			Assert.False(File.Exists(TestData.MessageFile("Deleted Items", "0E08")));
		}
	}
}
