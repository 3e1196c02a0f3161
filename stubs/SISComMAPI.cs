// Stand-in for the maker's native helper over MAPI and the index (SISComMAPI):
// CSISMAPIHelperClass works on the mail store of MailStore.cs, CQueryStatsHelperClass
// counts words over the catalog of Catalog.cs, CNTFileHelperClass keeps a file's tags
// in files beside it.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;

namespace SISComMAPI {
	public struct _FILETIME {
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	public class CSISRecipients {
	}

	public interface ISISCallbacks {
		void MessageSeen(int notificationType, string path, string subject, string subjectPrefix, string conversationID, CSISRecipients recipients, string sender, string to, string cc, string bcc, string internetID, string replyTo, string ipmType, _FILETIME ft, int unread, int hasAttachments, ref int cancel);
	}

	public interface ISISMAPIHelper {
		void InitializeMAPI();
		void UninitializeMAPI();
		IntPtr LogonProfile(string strProfile);
		void LogoffProfile(IntPtr hProfile);
		IntPtr OpenStore(IntPtr hProfile, string strStoreEID);
		void CloseStore(IntPtr hStore);
		string GetXMLStoresHashInfo(string strProfiles);
		string SaveMsgToFile(IntPtr hStore, string strItemEID);
		void MoveMsgToTrash(IntPtr hStore, string strItemEID);
		void DeleteMsg(IntPtr hStore, string strItemEID);
		void SetMailMessageUnread(IntPtr hStore, string strItemEID, int unread);
		void GetTagFromMailMessage(IntPtr hStore, string strItemEID, string strTag, ref string strValue);
		void AddTagToMailMessage(IntPtr hStore, string strItemEID, string strTag, string strValue, int replace);
		void GetPropsFromMailMessage(IntPtr hStore, string strItemEID, int propCount, uint[] props, string[] values);
		string CurrentUser(IntPtr hProfile);
		void EnumerateAllMessages(IntPtr hProfile, ISISCallbacks callbacks);
		int DroppedOnOutlook();
	}

	/// <summary>
	/// MAPI over the mail store of MailStore.cs. Handles are indexes into a table of the
	/// profile and store folders that LogonProfile and OpenStore opened.
	/// </summary>
	public class CSISMAPIHelperClass : ISISMAPIHelper {
		private ArrayList _folders;

		public void InitializeMAPI() {
			_folders = new ArrayList();
		}

		public void UninitializeMAPI() {
			_folders = null;
		}

		private IntPtr Handle(string strFolder) {
			_folders.Add(strFolder);
			return new IntPtr(_folders.Count);
		}

		private string Folder(IntPtr h) {
			return (string) _folders[h.ToInt32() - 1];
		}

		private MailMessage Message(IntPtr hStore, string strItemEID) {
			return new MailMessage(MailStore.MessageFile(Folder(hStore), strItemEID));
		}

		public IntPtr LogonProfile(string strProfile) {
			string strFolder = MailStore.ProfileFolder(strProfile);
			if (strFolder == null) {
				throw new Exception("No profile " + strProfile);
			}
			return Handle(strFolder);
		}

		public void LogoffProfile(IntPtr hProfile) {
			_folders[hProfile.ToInt32() - 1] = null;
		}

		public IntPtr OpenStore(IntPtr hProfile, string strStoreEID) {
			return Handle(MailStore.StoreFolder(Folder(hProfile), strStoreEID));
		}

		public void CloseStore(IntPtr hStore) {
			_folders[hStore.ToInt32() - 1] = null;
		}

		/// <summary>
		/// The stores of the profiles named one a line, as STORE elements
		/// </summary>
		public string GetXMLStoresHashInfo(string strProfiles) {
			StringBuilder sb = new StringBuilder("<STORES>");
			foreach (string strLine in strProfiles.Split('\n')) {
				string strProfile = strLine.Trim();
				string strFolder = MailStore.ProfileFolder(strProfile);
				if (strProfile.Length == 0 || strFolder == null) {
					continue;
				}
				foreach (string strStore in MailStore.SubFolders(strFolder)) {
					sb.AppendFormat("<STORE><ENTRYID>{0}</ENTRYID><NAME>{1}</NAME><PROFILE>{2}</PROFILE></STORE>",
						MailStore.StoreEID(strStore), SecurityElement.Escape(Path.GetFileName(strStore)), SecurityElement.Escape(strProfile));
				}
			}
			sb.Append("</STORES>");
			return sb.ToString();
		}

		public string SaveMsgToFile(IntPtr hStore, string strItemEID) {
			string strFile = Path.Combine(Path.GetTempPath(), strItemEID + ".msg");
			File.Copy(MailStore.MessageFile(Folder(hStore), strItemEID), strFile, true);
			return strFile;
		}

		public void MoveMsgToTrash(IntPtr hStore, string strItemEID) {
			string strFile = MailStore.MessageFile(Folder(hStore), strItemEID);
			string strTrash = MailStore.Find(Folder(hStore), "Deleted Items");
			if (strTrash == null) {
				strTrash = Directory.CreateDirectory(Path.Combine(Folder(hStore), "Deleted Items")).FullName;
			}
			File.Move(strFile, Path.Combine(strTrash, Path.GetFileName(strFile)));
		}

		public void DeleteMsg(IntPtr hStore, string strItemEID) {
			File.Delete(MailStore.MessageFile(Folder(hStore), strItemEID));
		}

		public void SetMailMessageUnread(IntPtr hStore, string strItemEID, int unread) {
			Message(hStore, strItemEID)["Unread"] = unread != 0 ? "True" : "False";
		}

		public void GetTagFromMailMessage(IntPtr hStore, string strItemEID, string strTag, ref string strValue) {
			strValue = Message(hStore, strItemEID)[strTag];
		}

		public void AddTagToMailMessage(IntPtr hStore, string strItemEID, string strTag, string strValue, int replace) {
			MailMessage msg = Message(hStore, strItemEID);
			if (replace != 0 || msg[strTag] == null) {
				msg[strTag] = strValue;
			}
		}

		/// <summary>
		/// The fields of a message asked for by property tag (the property id is its upper half)
		/// </summary>
		public void GetPropsFromMailMessage(IntPtr hStore, string strItemEID, int propCount, uint[] props, string[] values) {
			MailMessage msg = Message(hStore, strItemEID);
			for (int i = 0; i < propCount; i++) {
				string strName = null;
				switch (props[i] >> 16) {
					case 0x001A:
						strName = "MessageClass";
						break;
					case 0x0037:
						strName = "Subject";
						break;
					case 0x0C1A:
						strName = "From";
						break;
					case 0x0E03:
						strName = "Cc";
						break;
					case 0x0E04:
						strName = "To";
						break;
					case 0x0E06:
						strName = "Received";
						break;
					case 0x0E1B:
						strName = "HasAttachments";
						break;
				}
				values[i] = strName != null ? msg[strName] : null;
			}
		}

		/// <summary>
		/// The owner named in the profile's first store that names one
		/// </summary>
		public string CurrentUser(IntPtr hProfile) {
			foreach (string strStore in MailStore.SubFolders(Folder(hProfile))) {
				string strFile = Path.Combine(strStore, "UserName");
				if (File.Exists(strFile)) {
					return File.ReadAllText(strFile).Trim();
				}
			}
			return null;
		}

		public void EnumerateAllMessages(IntPtr hProfile, ISISCallbacks callbacks) {
			int cancel = 0;
			foreach (string strStore in MailStore.SubFolders(Folder(hProfile))) {
				foreach (string strFile in MailStore.Messages(strStore)) {
					MailMessage msg = new MailMessage(strFile);
					_FILETIME ft = new _FILETIME();
					if (msg["Received"] != null) {
						long ftl = DateTime.Parse(msg["Received"], CultureInfo.InvariantCulture).ToFileTime();
						ft.dwLowDateTime = (uint) ftl;
						ft.dwHighDateTime = (uint) (ftl >> 32);
					}
					callbacks.MessageSeen(0, MailStore.MessageUrl(strFile), msg["Subject"], msg["SubjectPrefix"], msg["ConversationID"], null,
						msg["From"], msg["To"], msg["Cc"], msg["Bcc"], msg["InternetID"], msg["ReplyTo"], msg["MessageClass"], ft,
						MailStore.IsTrue(msg["Unread"]) ? 1 : 0, MailStore.IsTrue(msg["HasAttachments"]) ? 1 : 0, ref cancel);
					if (cancel != 0) {
						return;
					}
				}
			}
		}

		public int DroppedOnOutlook() {
			return 0;
		}
	}

	public interface IQueryStatsHelper {
		void Initialize();
		void SetIndex(string strIndex);
		void QueryStats(string strWord, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
		void QueryStatsWithString(string strQuery, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
		void QueryStatsForDoc(string strWord, uint docID, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
	}

	/// <summary>
	/// Query statistics over the catalog of the index (Catalog.cs)
	/// </summary>
	public class CQueryStatsHelperClass : IQueryStatsHelper {
		private string _strIndex;

		public void Initialize() {
		}

		public void SetIndex(string strIndex) {
			_strIndex = strIndex;
		}

		/// <summary>
		/// nTotal the rows that hold the words, nMin and nMax the fewest and most times that
		/// they occur in one of them
		/// </summary>
		private void Stats(ArrayList rows, ArrayList words, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) {
			nMin = nMax = nTotal = 0;
			nConfidence = 100;
			foreach (string[] row in rows) {
				uint n = (uint) Catalog.Count(row, words);
				if (n > 0) {
					nMin = nTotal == 0 ? n : Math.Min(nMin, n);
					nMax = Math.Max(nMax, n);
					nTotal++;
				}
			}
		}

		public void QueryStats(string strWord, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) {
			Stats(new Catalog(_strIndex).Rows, Catalog.Words(strWord), out nMin, out nMax, out nTotal, out nConfidence);
		}

		public void QueryStatsWithString(string strQuery, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) {
			Stats(new Catalog(_strIndex).Rows, Catalog.QuotedWords(strQuery), out nMin, out nMax, out nTotal, out nConfidence);
		}

		public void QueryStatsForDoc(string strWord, uint docID, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) {
			Catalog catalog = new Catalog(_strIndex);
			int iWorkID = catalog.ColumnIndex("WorkID");
			ArrayList rows = new ArrayList();
			foreach (string[] row in catalog.Rows) {
				if (row[iWorkID] == docID.ToString()) {
					rows.Add(row);
				}
			}
			Stats(rows, Catalog.Words(strWord), out nMin, out nMax, out nTotal, out nConfidence);
		}
	}

	public interface INTFileHelper {
		void GetPropFromFile(string strPath, string strTag, ref string strValue);
		void AddPropToFile(string strPath, string strTag, string strValue, int replace);
	}

	/// <summary>
	/// A file's named tags, each kept as an NTFS stream would be: in a file beside it named file:tag
	/// </summary>
	public class CNTFileHelperClass : INTFileHelper {
		public void GetPropFromFile(string strPath, string strTag, ref string strValue) {
			if (File.Exists(strPath + ":" + strTag)) {
				strValue = File.ReadAllText(strPath + ":" + strTag);
			}
		}

		public void AddPropToFile(string strPath, string strTag, string strValue, int replace) {
			if (!File.Exists(strPath)) {
				throw new FileNotFoundException("No file " + strPath);
			}
			if (replace != 0 || !File.Exists(strPath + ":" + strTag)) {
				File.WriteAllText(strPath + ":" + strTag, strValue);
			}
		}
	}
}
