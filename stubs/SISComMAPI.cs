// Stand-in for the maker's native helper over MAPI and the index (SISComMAPI).
using System;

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

	public class CSISMAPIHelperClass : ISISMAPIHelper {
		public void InitializeMAPI() { throw new NotImplementedException(); }
		public void UninitializeMAPI() { throw new NotImplementedException(); }
		public IntPtr LogonProfile(string strProfile) { throw new NotImplementedException(); }
		public void LogoffProfile(IntPtr hProfile) { throw new NotImplementedException(); }
		public IntPtr OpenStore(IntPtr hProfile, string strStoreEID) { throw new NotImplementedException(); }
		public void CloseStore(IntPtr hStore) { throw new NotImplementedException(); }
		public string GetXMLStoresHashInfo(string strProfiles) { throw new NotImplementedException(); }
		public string SaveMsgToFile(IntPtr hStore, string strItemEID) { throw new NotImplementedException(); }
		public void MoveMsgToTrash(IntPtr hStore, string strItemEID) { throw new NotImplementedException(); }
		public void DeleteMsg(IntPtr hStore, string strItemEID) { throw new NotImplementedException(); }
		public void SetMailMessageUnread(IntPtr hStore, string strItemEID, int unread) { throw new NotImplementedException(); }
		public void GetTagFromMailMessage(IntPtr hStore, string strItemEID, string strTag, ref string strValue) { throw new NotImplementedException(); }
		public void AddTagToMailMessage(IntPtr hStore, string strItemEID, string strTag, string strValue, int replace) { throw new NotImplementedException(); }
		public void GetPropsFromMailMessage(IntPtr hStore, string strItemEID, int propCount, uint[] props, string[] values) { throw new NotImplementedException(); }
		public string CurrentUser(IntPtr hProfile) { throw new NotImplementedException(); }
		public void EnumerateAllMessages(IntPtr hProfile, ISISCallbacks callbacks) { throw new NotImplementedException(); }
		public int DroppedOnOutlook() { throw new NotImplementedException(); }
	}

	public interface IQueryStatsHelper {
		void Initialize();
		void SetIndex(string strIndex);
		void QueryStats(string strWord, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
		void QueryStatsWithString(string strQuery, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
		void QueryStatsForDoc(string strWord, uint docID, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence);
	}

	public class CQueryStatsHelperClass : IQueryStatsHelper {
		public void Initialize() { throw new NotImplementedException(); }
		public void SetIndex(string strIndex) { throw new NotImplementedException(); }
		public void QueryStats(string strWord, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) { throw new NotImplementedException(); }
		public void QueryStatsWithString(string strQuery, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) { throw new NotImplementedException(); }
		public void QueryStatsForDoc(string strWord, uint docID, out uint nMin, out uint nMax, out uint nTotal, out uint nConfidence) { throw new NotImplementedException(); }
	}

	public interface INTFileHelper {
		void GetPropFromFile(string strPath, string strTag, ref string strValue);
		void AddPropToFile(string strPath, string strTag, string strValue, int replace);
	}

	public class CNTFileHelperClass : INTFileHelper {
		public void GetPropFromFile(string strPath, string strTag, ref string strValue) { throw new NotImplementedException(); }
		public void AddPropToFile(string strPath, string strTag, string strValue, int replace) { throw new NotImplementedException(); }
	}
}
