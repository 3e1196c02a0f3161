// Stand-in for Outlook (Microsoft.Office.Interop.Outlook), a host program these machines
// lack: its namespace, folders and items over the mail store of MailStore.cs. Display prints
// one line: the item's kind, subject and recipients, or the folder's name. PickFolder stands
// for the folder dialog: it picks the first folder, by name, of the first store.
using System;
using System.Collections;
using System.IO;

namespace Microsoft.Office.Interop.Outlook {
	public enum OlItemType {
		olMailItem = 0
	}

	public interface Application {
		NameSpace GetNamespace(string Type);
		object CreateItem(OlItemType ItemType);
	}

	public class ApplicationClass : Application {
		/// <summary>
		/// Type is ignored in this stub, unlike Outlook, which accepts only "MAPI".
		/// </summary>
		public NameSpace GetNamespace(string Type) {
			return new NameSpace(this);
		}

		public object CreateItem(OlItemType ItemType) {
			return new MailItem();
		}
	}

	public class NameSpace {
		private Application _app;
		private string _strProfile = "default";

		internal NameSpace(Application app) {
			_app = app;
		}

		public Application Application {
			get {
				return _app;
			}
		}

		/// <summary>
		/// Logs on to a profile, the default one when its name is empty
		/// </summary>
		public void Logon(object Profile, object Password, object ShowDialog, object NewSession) {
			string strProfile = (string) Profile;
			if (strProfile.Length == 0) {
				strProfile = "default";
			}
			if (MailStore.ProfileFolder(strProfile) == null) {
				throw new Exception("No profile " + strProfile);
			}
			_strProfile = strProfile;
		}

		public void Logoff() {
			_strProfile = "default";
		}

		public object GetItemFromID(string EntryIDItem, object EntryIDStore) {
			string strStore = MailStore.StoreFolder(MailStore.ProfileFolder(_strProfile), (string) EntryIDStore);
			return OutlookItem.FromFile(MailStore.MessageFile(strStore, EntryIDItem));
		}

		/// <summary>
		/// The top folder of each store
		/// </summary>
		public Folders Folders {
			get {
				ArrayList folders = new ArrayList();
				foreach (string strStore in MailStore.SubFolders(MailStore.ProfileFolder(_strProfile))) {
					folders.Add(new MAPIFolder(strStore, MailStore.StoreEID(strStore)));
				}
				return new Folders(folders);
			}
		}

		public MAPIFolder PickFolder() {
			return Folders[1].Folders[1];
		}
	}

	public class Folders {
		private ArrayList _folders;

		internal Folders(ArrayList folders) {
			_folders = folders;
		}

		public int Count {
			get {
				return _folders.Count;
			}
		}

		public MAPIFolder this[object Index] {
			get {
				return (MAPIFolder) _folders[(int) Index - 1];
			}
		}
	}

	public class MAPIFolder {
		internal string _strFolder;
		private string _strStoreID;

		internal MAPIFolder(string strFolder, string strStoreID) {
			_strFolder = strFolder;
			_strStoreID = strStoreID;
		}

		public string Name {
			get {
				return Path.GetFileName(_strFolder);
			}
		}

		public string StoreID {
			get {
				return _strStoreID;
			}
		}

		public Folders Folders {
			get {
				ArrayList folders = new ArrayList();
				foreach (string strFolder in MailStore.SubFolders(_strFolder)) {
					folders.Add(new MAPIFolder(strFolder, _strStoreID));
				}
				return new Folders(folders);
			}
		}

		public void Display() {
			Console.WriteLine("MAPIFolder: " + Name);
		}
	}

	/// <summary>
	/// What the kinds of item share: a message of the store, or a new one with no file
	/// </summary>
	public class OutlookItem {
		internal string _strFile, _strSubject, _strFrom, _strTo, _strCc;

		/// <summary>
		/// The item of the kind that the message's class names
		/// </summary>
		internal static OutlookItem FromFile(string strFile) {
			MailMessage msg = new MailMessage(strFile);
			string strClass = ("" + msg["MessageClass"]).ToUpper();
			OutlookItem item;
			if (strClass.StartsWith("IPM.SCHEDULE.MEETING")) {
				item = new MeetingItem();
			}
			else if (strClass.StartsWith("IPM.APPOINTMENT")) {
				item = new AppointmentItem();
			}
			else if (strClass.StartsWith("IPM.CONTACT")) {
				item = new ContactItem();
			}
			else if (strClass.StartsWith("IPM.TASK")) {
				item = new TaskItem();
			}
			else if (strClass.StartsWith("IPM.STICKYNOTE")) {
				item = new NoteItem();
			}
			else if (strClass.StartsWith("IPM.POST")) {
				item = new PostItem();
			}
			else {
				item = new MailItem();
			}
			item._strFile = strFile;
			item._strSubject = msg["Subject"];
			item._strFrom = msg["From"];
			item._strTo = msg["To"];
			item._strCc = msg["Cc"];
			return item;
		}

		/// <summary>
		/// Modal is ignored in this stub and the item is printed to the console, unlike Outlook,
		/// which opens it in a window, modal when asked.
		/// </summary>
		public void Display(object Modal) {
			Console.WriteLine("{0}: {1}; To: {2}", GetType().Name, _strSubject, _strTo);
		}
	}

	public class MailItem : OutlookItem {
		public string To {
			get {
				return _strTo;
			}
			set {
				_strTo = value;
			}
		}

		private MailItem Answer(string strPrefix, string strTo) {
			MailItem item = new MailItem();
			item._strSubject = strPrefix + _strSubject;
			item._strTo = strTo;
			return item;
		}

		public MailItem Forward() {
			return Answer("FW: ", null);
		}

		public MailItem Reply() {
			return Answer("RE: ", _strFrom);
		}

		public MailItem ReplyAll() {
			ArrayList recipients = new ArrayList();
			foreach (string strRecipient in new string[] { _strFrom, _strTo, _strCc }) {
				if (strRecipient != null && strRecipient.Length > 0) {
					recipients.Add(strRecipient);
				}
			}
			return Answer("RE: ", String.Join("; ", (string[]) recipients.ToArray(typeof(string))));
		}

		public object Move(MAPIFolder DestFldr) {
			string strFile = Path.Combine(DestFldr._strFolder, Path.GetFileName(_strFile));
			File.Move(_strFile, strFile);
			_strFile = strFile;
			return this;
		}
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
