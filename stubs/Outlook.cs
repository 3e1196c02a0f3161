// Stand-in for Outlook (Microsoft.Office.Interop.Outlook).
using System;

namespace Microsoft.Office.Interop.Outlook {
	public enum OlItemType {
		olMailItem = 0
	}

	public interface Application {
		object GetNamespace(string Type);
		object CreateItem(OlItemType ItemType);
	}

	public class ApplicationClass : Application {
		public object GetNamespace(string Type) { throw new NotImplementedException(); }
		public object CreateItem(OlItemType ItemType) { throw new NotImplementedException(); }
	}

	public class NameSpace {
		public Application Application { get { throw new NotImplementedException(); } }
		public Folders Folders { get { throw new NotImplementedException(); } }
		public void Logon(object Profile, object Password, object ShowDialog, object NewSession) { throw new NotImplementedException(); }
		public void Logoff() { throw new NotImplementedException(); }
		public object GetItemFromID(string EntryIDItem, object EntryIDStore) { throw new NotImplementedException(); }
		public MAPIFolder PickFolder() { throw new NotImplementedException(); }
	}

	public class Folders {
		public int Count { get { throw new NotImplementedException(); } }
		public MAPIFolder this[object Index] { get { throw new NotImplementedException(); } }
	}

	public class MAPIFolder {
		public string Name { get { throw new NotImplementedException(); } }
		public string StoreID { get { throw new NotImplementedException(); } }
		public Folders Folders { get { throw new NotImplementedException(); } }
		public void Display() { throw new NotImplementedException(); }
	}

	public class OutlookItem {
		public void Display(object Modal) { throw new NotImplementedException(); }
	}

	public class MailItem : OutlookItem {
		public string To { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public MailItem Forward() { throw new NotImplementedException(); }
		public MailItem Reply() { throw new NotImplementedException(); }
		public MailItem ReplyAll() { throw new NotImplementedException(); }
		public object Move(MAPIFolder DestFldr) { throw new NotImplementedException(); }
	}

	public class MeetingItem : OutlookItem {
	}

	public class AppointmentItem : OutlookItem {
	}

	public class NoteItem : OutlookItem {
	}

	public class ContactItem : OutlookItem {
	}

	public class TaskItem : OutlookItem {
	}

	public class PostItem : OutlookItem {
	}
}
