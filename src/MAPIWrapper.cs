/*
 * Wraps a COM MAPI helper and caches profile logon handles by profile name and open store handles
 * by store entry ID, so each is opened once and released in Dispose. Item operations take a
 * profile/store/item ID triple, either passed in or parsed from a path by
 * SISResult.GetEIDsFromPath, and resolve it to a store handle before calling the helper. Init must
 * run before any other member, since it creates the helper and both caches. EnumOutlook passes
 * this object as the callback target, and the helper calls MessageSeen once per message.
 * MessageSeen turns each message into a MailEventArgs, raises OnNewMessage and returns the
 * handler's cancel choice.
 */
using System;
using System.Collections;

using Microsoft.Research.ASI.Adapt;
using SISComMAPI;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	public class MAPIWrapper : IDisposable, ISISCallbacks {
		public delegate void MailHandler(object source, MailEventArgs mailInfo);
		public event MailHandler OnNewMessage;

		public enum NotificationType {
			Enum = 0,
			Add = 1,
			Delete = 2,
			Modify = 3,
			EndEnum = 4
		};

		ISISMAPIHelper _mapihelper;
		/// <summary>
		/// Profile name maps to the LogonProfile handle; store entry ID maps to the OpenStore
		/// handle. Stores are keyed by entry ID alone, so the same ID reached through a second
		/// profile reuses the first handle.
		/// </summary>
		private Hashtable _htProfiles, _htStores;

		public MAPIWrapper() {
			_mapihelper = null;
		}

		/// <summary>
		/// Stores are closed before their profiles are logged off, and errors in either loop are
		/// swallowed so UninitializeMAPI still runs. Clearing the helper makes a second Dispose do
		/// nothing.
		/// </summary>
		public void Dispose() {
			if (_mapihelper != null) {
				try {
					if (_htStores != null) {
					foreach (IntPtr h in _htStores.Values)
						_mapihelper.CloseStore(h);
					}
				} catch (Exception) { }
				try {
					if (_htProfiles != null) {
					foreach (IntPtr h in _htProfiles.Values)
						_mapihelper.LogoffProfile(h);
					}
				} catch (Exception) { }
				_mapihelper.UninitializeMAPI();

				_mapihelper = null;
			}

			GC.SuppressFinalize(this);
		}
		public void Init() {
			_mapihelper = new CSISMAPIHelperClass();
			if (_mapihelper == null) {
				throw new Exception("Failed to initialize MAPI helper class");
				
			}
			_mapihelper.InitializeMAPI();
			_htProfiles = new Hashtable();
			_htStores = new Hashtable();
		}

		public string GetXMLStoresHashInfo(string strProfiles) {
			return _mapihelper.GetXMLStoresHashInfo(strProfiles);
		}

		/// <summary>
		/// Logs on lazily, on the first request for each profile name.
		/// </summary>
		public IntPtr ProfilePtr(string strProfile) {
			if (!_htProfiles.ContainsKey(strProfile))
				_htProfiles.Add(strProfile, _mapihelper.LogonProfile(strProfile));
			return (IntPtr) _htProfiles[strProfile];
		}

		/// <summary>
		/// Opening a store first ensures its profile is logged on through ProfilePtr.
		/// </summary>
		public IntPtr StorePtr(string strProfile, string strEID) {
			if (!_htStores.ContainsKey(strEID))
				_htStores.Add(strEID, _mapihelper.OpenStore(ProfilePtr(strProfile), strEID));
			return (IntPtr) _htStores[strEID];
		}

		public string SaveItemToFile(string strProfile, string strStoreEID, string strItemEID) {
			return _mapihelper.SaveMsgToFile(StorePtr(strProfile, strStoreEID), strItemEID);
		}

		public void MoveToWastebasket(string strProfile, string strStoreEID, string strItemEID) {
			_mapihelper.MoveMsgToTrash(StorePtr(strProfile, strStoreEID), strItemEID);
		}

		/// <summary>
		/// Does nothing when the path cannot be split into its three IDs.
		/// </summary>
		public void MoveToWastebasket(string path) {
			string strProfile, strStoreEID, strItemEID;

			if (SISResult.GetEIDsFromPath(
				path,
				out strProfile, out strStoreEID, out strItemEID
				)) {
				MoveToWastebasket(strProfile, strStoreEID, strItemEID);
			}
		}


		public void MarkMessageUnread(string path, bool unread) {
			string strProfile, strStoreEID, strItemEID;

			if (SISResult.GetEIDsFromPath(
				path,
				out strProfile, out strStoreEID, out strItemEID
				)) {
				_mapihelper.SetMailMessageUnread(StorePtr(strProfile, strStoreEID), strItemEID, unread?1:0);
			}
		}


		public void DeleteItem(string strProfile, string strStoreEID, string strItemEID) {
			_mapihelper.DeleteMsg(StorePtr(strProfile, strStoreEID), strItemEID);
		}

		public void GetTagFromMailItem(string strProfile, string strStoreEID, string strItemEID, string strTag, out string strValue) {
			// The out value needs an initial assignment before it can be passed by ref to the
			// helper.
			strValue = null;
			_mapihelper.GetTagFromMailMessage(StorePtr(strProfile, strStoreEID), strItemEID, strTag, ref strValue);
		}

		public void AddTagToMailItem(string strProfile, string strStoreEID, string strItemEID, string strTag, string strValue, bool fReplace) {
			_mapihelper.AddTagToMailMessage(StorePtr(strProfile, strStoreEID), strItemEID, strTag, strValue, fReplace?1:0);
		}

		public string GetUserName() {
			return _mapihelper.CurrentUser(ProfilePtr("default"));
		}

		public string[] GetPropsFromMailItem(string path, uint[] props) {
			return GetPropsFromMailItem(path, props, props.Length);
		}

		/// <summary>
		/// Returns null when the path does not parse or any call throws. propCount sizes the result
		/// array and is passed on as the number of properties to read.
		/// </summary>
		public string[] GetPropsFromMailItem(string path, uint[] props, int propCount) {
			try {
				string strProfile, strStoreEID, strItemEID;

				if (SISResult.GetEIDsFromPath(
					path,
					out strProfile, out strStoreEID, out strItemEID
					)) {
					string[] rgRes = new string[propCount];
					_mapihelper.GetPropsFromMailMessage(StorePtr(strProfile, strStoreEID), strItemEID, propCount, props, rgRes);
					return rgRes;
				}
			} catch {
			}
			return null;
		}

		public void EnumOutlook() {
			_mapihelper.EnumerateAllMessages(ProfilePtr("default"), this);
		}

		public void MessageSeen(int notificationType, string path, string subject, string subjectPrefix, string conversationID, CSISRecipients recipients, string sender, string to, string cc, string bcc, string internetID, string replyTo, string ipmType, _FILETIME ft, int unread, int hasAttachments, ref int cancel) {
			if (OnNewMessage != null) {
				// Joins the FILETIME halves into one 64-bit value for DateTime.FromFileTime.
				long ftl = (((long) ft.dwHighDateTime) << 32) + ft.dwLowDateTime;

				// Long paths are cut to 255 characters, keeping the last segment when it fits.
				// Example: length 300, last '/' at 280 gives a 20-character tail, so 232 prefix
				// chars + "..." + 20 = 255. The tail limit of 252 keeps the prefix length from
				// going negative.
				if (path.Length > 255) {
					int index = path.LastIndexOf('/');
					if (index >= 14 && path.Length - index <= 252) {
						string strPrePath = path.Substring(0, index);
						string strRelPath = path.Substring(index);
						int newLength = 255 - 3 - strRelPath.Length;
						path = strPrePath.Substring(0, newLength)+"..."+strRelPath;
					} else {
						path = path.Substring(0, 255);
					}
				}

				// Any code other than 1 to 3, including 0 and 4, is reported as Enum.
				MAPIWrapper.NotificationType nt = MAPIWrapper.NotificationType.Enum;
				if (1 == notificationType)
					nt = MAPIWrapper.NotificationType.Add;
				else if (2 == notificationType)
					nt = MAPIWrapper.NotificationType.Delete;
				else if (3 == notificationType)
					nt = MAPIWrapper.NotificationType.Modify;

				MailEventArgs e = new MailEventArgs(nt, path, subject, subjectPrefix, conversationID, recipients, sender, to, cc, bcc, internetID, replyTo, ipmType, DateTime.FromFileTime(ftl), !(0 == unread), !(0 == hasAttachments));
				OnNewMessage(this, e);
				// The handler asks to stop by setting e.cancel, which goes back to the helper as 1
				// or 0.
				cancel = e.cancel?1:0;
			}
		}

		public bool FDroppedOnOutlook() {
			return _mapihelper.DroppedOnOutlook() != 0;
		}

	}

	/// <summary>
	/// Public-field message record passed to OnNewMessage handlers; cancel is the one field the
	/// wrapper reads back.
	/// </summary>
	public class MailEventArgs : EventArgs {
		public MAPIWrapper.NotificationType notificationType;
		public CSISRecipients recipients;

		public string 
			path, 
			subject, 
			subjectPrefix, 
			conversationID, 
			sender, 
			to, 
			cc, 
			bcc, 
			replyTo, 
			ipmType;

		/// <summary>
		/// Only previousUnread starts true; deleted stays false, and the constructors set neither.
		/// </summary>
		public bool deleted, previousUnread = true;
		public bool unread, hasAttachments, cancel = false;
		public DateTime time;
		public string internetID;

		public MailEventArgs(
			MAPIWrapper.NotificationType notificationType, 
			string path,
			string subject,
			string subjectPrefix,
			string conversationID,
			CSISRecipients recipients,
			string sender,
			string to,
			string cc,
			string bcc,
			string internetID,
			string replyTo,
			string ipmType,
			DateTime time,
			bool unread, bool hasAttachments) {

			this.notificationType = notificationType;
			this.path = path;
			this.subject = subject;
			this.subjectPrefix = subjectPrefix;
			this.conversationID = conversationID;
			this.recipients = recipients;
			this.sender = sender;
			this.to = to;
			this.cc = cc;
			this.bcc = bcc;

			this.internetID = internetID;

			this.replyTo = replyTo;
			this.ipmType = ipmType;
			this.time = time;
			this.unread = unread;
			this.hasAttachments = hasAttachments;
		}


		/// <summary>
		/// Builds a record with empty strings, null recipients, the current time and both flags
		/// false.
		/// </summary>
		public MailEventArgs(MAPIWrapper.NotificationType nt) : this(nt, "", "", "", "", null, "", "", "", "", "", "", "", DateTime.Now, false, false){
		}

	}
}
