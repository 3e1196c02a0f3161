// Stand-in data of the mail store, shared by the SISComMAPI and Outlook stand-ins:
// <SISCOM_STUBS>/mail/<profile>/<store>/<folder>[/<subfolder>...]/<EID>, one message a file
// of "Name: value" lines (MessageClass, Subject, From, To, Cc, Received, Unread,
// HasAttachments and any tags). A store's entry id is the upper-case hex of its name; a
// store may hold a file UserName naming its owner. Names are compared without case.
using System;
using System.Collections;
using System.IO;
using System.Text;

internal class MailStore {
	/// <summary>
	/// The entry of a folder named without case, or null
	/// </summary>
	public static string Find(string strFolder, string strName) {
		if (strFolder != null && Directory.Exists(strFolder)) {
			foreach (string strEntry in Directory.GetFileSystemEntries(strFolder)) {
				if (String.Compare(Path.GetFileName(strEntry), strName, true) == 0) {
					return strEntry;
				}
			}
		}
		return null;
	}

	public static string ProfileFolder(string strProfile) {
		return Find(Path.Combine(Catalog.Folder, "mail"), strProfile);
	}

	/// <summary>
	/// The folders in a folder, by name: a profile's stores, a store's or a folder's folders
	/// </summary>
	public static string[] SubFolders(string strFolder) {
		string[] rgFolders = Directory.GetDirectories(strFolder);
		Array.Sort(rgFolders);
		return rgFolders;
	}

	public static string StoreEID(string strStoreFolder) {
		StringBuilder sb = new StringBuilder();
		foreach (char c in Path.GetFileName(strStoreFolder)) {
			sb.Append(((int) c).ToString("X2"));
		}
		return sb.ToString();
	}

	public static string StoreFolder(string strProfileFolder, string strStoreEID) {
		foreach (string strStore in SubFolders(strProfileFolder)) {
			if (String.Compare(StoreEID(strStore), strStoreEID, true) == 0) {
				return strStore;
			}
		}
		throw new Exception("No store with entry id " + strStoreEID);
	}

	/// <summary>
	/// The files of the messages in the folders of a store
	/// </summary>
	public static ArrayList Messages(string strStoreFolder) {
		ArrayList messages = new ArrayList();
		foreach (string strFolder in Directory.GetDirectories(strStoreFolder)) {
			messages.AddRange(Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories));
		}
		return messages;
	}

	public static string MessageFile(string strStoreFolder, string strItemEID) {
		foreach (string strFile in Messages(strStoreFolder)) {
			if (String.Compare(Path.GetFileName(strFile), strItemEID, true) == 0) {
				return strFile;
			}
		}
		throw new Exception("No message with entry id " + strItemEID);
	}

	/// <summary>
	/// A message's path as the index gives it: MAIL://profile/store/folder\subfolder/EID
	/// </summary>
	public static string MessageUrl(string strFile) {
		string strRoot = Path.GetFullPath(Path.Combine(Catalog.Folder, "mail"));
		string[] rgParts = Path.GetFullPath(strFile).Substring(strRoot.Length + 1).Split(Path.DirectorySeparatorChar);
		return "MAIL://" + rgParts[0] + "/" + rgParts[1] + "/" + String.Join("\\", rgParts, 2, rgParts.Length - 3) + "/" + rgParts[rgParts.Length - 1];
	}

	public static bool IsTrue(string strValue) {
		return String.Compare(strValue, "True", true) == 0;
	}
}

/// <summary>
/// One message file of the mail store
/// </summary>
internal class MailMessage {
	public string File;
	private ArrayList _lines;

	public MailMessage(string strFile) {
		File = strFile;
		_lines = new ArrayList(System.IO.File.ReadAllLines(strFile));
	}

	private int LineIndex(string strName) {
		for (int i = 0; i < _lines.Count; i++) {
			string strLine = (string) _lines[i];
			if (strLine.IndexOf(':') == strName.Length && String.Compare(strLine, 0, strName, 0, strName.Length, true) == 0) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A field's value, null when the message has none; setting it writes the file
	/// </summary>
	public string this[string strName] {
		get {
			int i = LineIndex(strName);
			return i == -1 ? null : ((string) _lines[i]).Substring(strName.Length + 1).Trim();
		}
		set {
			int i = LineIndex(strName);
			if (i == -1) {
				_lines.Add(strName + ": " + value);
			}
			else {
				_lines[i] = strName + ": " + value;
			}
			System.IO.File.WriteAllLines(File, (string[]) _lines.ToArray(typeof(string)));
		}
	}
}
