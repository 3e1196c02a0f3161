using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Outlook;

using SISCOMMapiLib;
using System.Windows.Forms;
using System.Drawing;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	/// <summary>
	/// SISResult holds on a collection of field/column values for one object found by 
	/// SIS.  It also interprets this data to display the result as well as performing
	/// various actions on it
	/// </summary>
	public class SISResult {
		#region Private members

        /// <summary>
        /// This is shared by every result. GetStaticNamespace creates it lazily and Cleanup logs it
        /// off.
        /// </summary>
        static private Microsoft.Office.Interop.Outlook.NameSpace staticNamespace;

        private SISResultType _resulttype = SISResultType.Uninitialised;

		private string _name;
		private string _path;
        private string _doctitle;
        private bool _bCondensed;
        private bool _bDontShowBecauseCondensed;

        private SISResults _parentResults;

        private object[] _rgValues;

		#endregion

        #region File operation stuff

		[System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		/// <summary>
		/// This is a ushort to match the native 16-bit fFlags field.
		/// </summary>
		[System.Flags()]
		private enum FILEOP_FLAGS_ENUM : ushort
		{
			FOF_MULTIDESTFILES = 0x0001,
			FOF_CONFIRMMOUSE = 0x0002,
			FOF_SILENT = 0x0004,    // don't create progress/report
			FOF_RENAMEONCOLLISION = 0x0008,
			FOF_NOCONFIRMATION = 0x0010,    // Don't prompt the user.
			FOF_WANTMAPPINGHANDLE = 0x0020, // Fill in SHFILEOPSTRUCT.hNameMappings
			FOF_ALLOWUNDO = 0x0040,
			FOF_FILESONLY = 0x0080, // on *.*, do only files
			FOF_SIMPLEPROGRESS = 0x0100,    // means don't show names of files
			FOF_NOCONFIRMMKDIR = 0x0200,    // don't confirm making any needed dirs
			FOF_NOERRORUI = 0x0400,    // don't put up error UI
			FOF_NOCOPYSECURITYATTRIBS = 0x0800, // dont copy NT file Security Attributes
			FOF_NORECURSION = 0x1000,   // don't recurse into directories.
			FOF_NO_CONNECTED_ELEMENTS = 0x2000,  // don't operate on connected file elements.
			FOF_WANTNUKEWARNING = 0x4000,   // during delete operation, warn if nuking instead of recycling (partially overrides FOF_NOCONFIRMATION)
			FOF_NORECURSEREPARSE = 0x8000   // treat reparse points as objects, not containers
		}

		private enum FILEOP_ENUM : uint
		{
			FO_MOVE = 0x0001,
			FO_COPY = 0x0002,
			FO_DELETE = 0x0003,
			FO_RENAME = 0x0004
		}
		/// <summary>
		/// The fields follow the SHFILEOPSTRUCT layout. Strings are marshalled as LPWStr to match
		/// the Unicode entry point chosen by CharSet.Unicode.
		/// </summary>
		private struct SHFILEOPSTRUCT
		{
			public System.IntPtr hwnd;
			public FILEOP_ENUM wFunc;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string pFrom;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string pTo;

			public FILEOP_FLAGS_ENUM fFlags;
			public bool fAnyOperationsAborted;
			public System.IntPtr hNameMappings;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszProgressTitle;
		}

        #endregion

		/// <summary>
		/// The low bits give the kind of result, and values from 0x20 upward are flags combined
		/// with a kind. TempInternet is stored together with File or Unknown.
		/// </summary>
		[Flags]
		public enum SISResultType {
			Uninitialised       = 0x00000000,

			File                = 0x00000001,
			Mail                = 0x00000002,
			TempInternet        = 0x00000004,
			NonCacheInternet    = 0x00000008,
			Unknown             = 0x00000010,

			// These are flags that can be added on
			Attachment			= 0x00000020,

			HasAttachment		= 0x00002000,
			Unread				= 0x00004000,
			Deleted				= 0x00008000
		}
        /// <summary>
        /// Constructor from a RecordSet
        /// </summary>
        /// <param name="fields"></param>
        public SISResult(ADODB.Fields fields, SISResults parent) {
            // Every column value is read once here, and later lookups use this array instead of
            // the recordset.
            _rgValues = new object[fields.Count];

            for (int i = 0; i < fields.Count; i++) {
                _rgValues[i] = fields[i].Value;
            }

            // This must be set before GetRowData, because the column-to-index map lives on the
            // parent.
            _parentResults = parent;
            
            object val = GetRowData(SISQuery.ColumnType.Path);
            if (val != null) {
                _path = val.ToString();
            }
            val = GetRowData(SISQuery.ColumnType.DocTitle);
            if (val != null) {
                _doctitle = val.ToString();
            }
        }

        /// <summary>
        /// Static method to be called by owner to cleanup any resources used by this class
        /// </summary>
        static public void Cleanup() {
            if (staticNamespace != null) {
                try {
                    staticNamespace.Logoff();
                }
                catch {
                }
            }
        }

        private int ColumnIndexFromType(SISQuery.ColumnType ct) {
            // A column type the query did not return maps to -1. Reads then give null and writes
            // are ignored.
            if (_parentResults.ColTypeToIndex.Contains(ct)) {
                return(int) _parentResults.ColTypeToIndex[ct];
            }
            return -1;

        }

        private void SetRowData(SISQuery.ColumnType ct, object obj) {
            int ci = ColumnIndexFromType(ct);
            if (ci != -1) {
                _rgValues[ci] = obj;
            }
        }

        private object GetRowData(SISQuery.ColumnType ct) {
            int ci = ColumnIndexFromType(ct);
            if (ci != -1) {
                return _rgValues[ci];
            }
            return null;
        }

        /// <summary>
        /// Forces an immediate update of the search URL for the path in this result
        /// </summary>
        public void ForceGatherUpdate() {
            SISControl.ForceURLUpdate(Path);
        }

        public bool Condensed {
            get {
                try {
                    return _bCondensed;
                }
                catch {
                    return false;
                }
            }
            set {
                _bCondensed = value;
            }
        }

        public bool DontShowBecauseCondensed {
            get {
                try {
                    return _bDontShowBecauseCondensed;
                }
                catch {
                    return false;
                }
            }
            set {
                _bDontShowBecauseCondensed = value;
            }

        }

        /// <summary>
        /// Works out the icon to display for this result
        /// </summary>
        /// <returns></returns>
        private Image GetResultImage() {
            // Only mail items that are not attachments get mail icons. Attachments take the file
            // branch with an ".Attach" suffix.
            if ((SISType & SISResultType.Mail) != 0 && (SISType & SISResultType.Attachment) == 0) {
                object val = this[SISQuery.ColumnType.DocFormat];
                if (val != null) {
                    return SISControl.ImageCache.ImageForMail(val.ToString(), (SISType & (SISResultType.Attachment | SISResultType.HasAttachment))!=0);
                }
            }
            else if ((SISType & SISResultType.TempInternet) != 0 || (SISType & SISResultType.NonCacheInternet) != 0) {
                return SISControl.ImageCache.ImageForIE;
            }
            else {
                object val = this[SISQuery.ColumnType.FileType];
                if (val != null && val.ToString().Length > 0) {
                    if ((SISType & SISResultType.Attachment) != 0) {
                        return SISControl.ImageCache.ImageForFile(val.ToString()+".Attach");
                    }
                    else {
                        return SISControl.ImageCache.ImageForFile(val.ToString());
                    }
                }

                // Semi stupid way of getting icon for a folder (search by name)
                val = this[SISQuery.ColumnType.DocFormat];
                // A DocFormat that is not a string compares unequal, so no folder icon is shown.
                if (String.Compare(val as string, "file/folder", true) == 0) {
                    return SISControl.ImageCache.Folder;
                }
            }
            // don't know the icon
            return null;

        }

        /// <summary>
        /// Access method for displaying results
        /// </summary>
        /// <param name="col">type of column required</param>
        /// <returns></returns>
        public object this[SISQuery.ColumnType col] {
            get {
                try {
                    switch (col) {
                        case SISQuery.ColumnType.DocTitle:
                            // The DocTitle column returns the computed display name, not the
                            // stored column value.
                            return Name;
                        case SISQuery.ColumnType.Icon:
                            return GetResultImage();
                        default:
                            return GetRowData(col);
                    }
                }
                catch (ArgumentException) {
                    return null;
                }
            }
            set {
                try {
                    switch (col) {
                        case SISQuery.ColumnType.DocTitle:
                            // Setting DocTitle overrides the computed name only. The stored column
                            // value is left alone.
                            _name = value.ToString();
                            break;
                        case SISQuery.ColumnType.Icon:
                            break;
                        default:
                            SetRowData(col, value);
                            break;
                    }
                }
                catch (ArgumentException) {
                }

            }
        }

        /// <summary>
        /// This is raw positional access and bypasses the DocTitle and Icon mapping above.
        /// </summary>
        public object this[int i] {
            get {
                return _rgValues[i];
            }
        }

		/// <summary>
		/// Internal private function for computing the name to display
		/// based on the object's URL or doctitle
		/// </summary>
		private void ComputeName() {
			// SISType is 0 only for an empty path. With no doctitle, _name stays null and is
			// recomputed on each access.
			if (SISType == 0) { // not a mail or file so don't worry
				if (_doctitle == null || _doctitle.Length == 0) {
					return;
				}
			}
			// the default for most things if to just use the doctitle
			_name = _doctitle;

			// try to get one based on path
			if (_path != null && _path.Length > 0 && SISType != SISResultType.TempInternet) {
				// try to locate a filename based on the URL
				char[] rgSep = {'\\', '/'};

				int iIndex = _path.LastIndexOfAny(rgSep);
				if (iIndex != -1) {
					string strFileName = _path.Substring(iIndex + 1);
					int iDotIndex = strFileName.LastIndexOf('.');
					if (iDotIndex != -1) {
						String strExtension = strFileName.Substring(iDotIndex + 1).ToUpper();
						// The extension is stripped only for these types. Other files keep the
						// doctitle. For example, "file:C:\x\Plan.doc" gives "Plan".
						if (strExtension == "DOC" || strExtension == "XLS" || strExtension == "PPT" ||
							strExtension == "ONE" || strExtension == "JNT") {
							_name = strFileName.Substring(0, iDotIndex);
						}
					}
				}
			}
			if ((SISType & SISResultType.Attachment) != 0) {
				// Title will have form "<msgtitle>: <attachname>"
				int iIndex = _doctitle.IndexOf(':');
				if (iIndex != -1) {
					// Adding 2 skips the first colon and the space after it. For example, "Status:
					// report.doc" gives "report.doc".
					_name = _doctitle.Substring(iIndex + 2);
				}
			}
			if ((SISType & SISResultType.TempInternet) != 0) {
				// If temporary internet file then must be form "Internet Cache (<filename>)" or "<web server>. Click for actual URL"
				int iIndex = _doctitle.IndexOf('(');
				if (iIndex != -1) {
					iIndex++;
					int iIndexEnd = _doctitle.LastIndexOf(')');

					// This uses the first '(' and the last ')'. For example, "Internet Cache
					// (page.htm)" gives "page.htm". Empty brackets leave the name unchanged.
					if (iIndexEnd > iIndex) {
						_name = _doctitle.Substring(iIndex, iIndexEnd - iIndex);
					}
				}
			}
		}

        /// <summary>
        /// Internal function for looking at the URL to work out the type
        /// </summary>
        private void ComputeResultType() {
            if (_path == null || _path.Length == 0) {
                _resulttype = SISResultType.Uninitialised;
                return;
            }

            string strUrl = _path.ToUpper();

            // if mail then check for extended type information
            if (strUrl.IndexOf("MAIL://") == 0) {
                _resulttype = SISResultType.Mail;
                
                if (strUrl.IndexOf("ATTACHID=") != -1) {
                    _resulttype |= SISResultType.Attachment;
                }
                if (strUrl.IndexOf("DELETED ITEMS") != -1) {
                    _resulttype |= SISResultType.Deleted;
                }
                // derive the extra info from the fields
                object val = this[SISQuery.ColumnType.HasAttach];
                // Only a boxed bool counts. DBNull or a missing column adds no flag.
                if (val != null && val is bool && (bool) val) {
                    _resulttype |= SISResultType.HasAttachment;
                }
                val = this[SISQuery.ColumnType.MsgRead];
                // Only an explicit false marks the item Unread. An unknown read state does not.
                if (val != null && val is bool && ((bool) val) == false) {
                    _resulttype |= SISResultType.Unread;
                }
            }
            else {
                // check for TempInternet file
                if (strUrl.IndexOf("INTERNET CACHE") != -1 || strUrl.IndexOf("TEMPORARY INTERNET FILES")!=-1) {
                    // This method only runs while the type is 0, so the |= below either adds File
                    // or Unknown to TempInternet, or sets that kind alone.
                    _resulttype = SISResultType.TempInternet;
                }
                if (strUrl.IndexOf("FILE:")==0) {
                    _resulttype |= SISResultType.File;
                }
                else {
                    _resulttype |= SISResultType.Unknown;
                }
            }
        }

		/// <summary>
		/// Type of result being shown (mail/file/url)
		/// </summary>
		public SISResultType SISType {
			get {
				// Uninitialised is 0. An empty path leaves the type at 0, so the computation runs
				// again on every access. Any non-empty path gets at least one kind bit and is
				// computed only once.
				if (_resulttype == SISResultType.Uninitialised) {
					ComputeResultType();
				}
				return _resulttype;
			}
		}

		/// <summary>
		/// Accessor for what is to be shown in the result list
		/// </summary>
		public string Name {
			get {
				if (_name == null) {
					ComputeName();
				}
				return _name;
			}
		}

		/// <summary>
		/// Accessor for what is to be shown in the result list
		/// </summary>
		public string Path {
            get {
                return _path;
            }
		}

		protected string RemoveAttachementPieceOfUrl() {
            return RemoveAttachementPieceOfUrl(_path);
		}

		private static string RemoveAttachementPieceOfUrl(string path) {
			string tmp = path.ToUpper();
			int iAttachPos = tmp.IndexOf("ATTACHID=");
			if (iAttachPos != -1) {
				// This drops the character just before "ATTACHID=" along with the rest, and
				// returns the original-cased prefix. When there is no marker, the uppercased copy
				// is returned.
				tmp = path.Substring(0, iAttachPos-1);
			}
			return(tmp);
		}

		protected static string GetFolderNameFromPath(ref string strPath) {
			int iSlashPos = 0;
			int i;
			StringBuilder strFolder = new StringBuilder();

			for (i=0; i < strPath.Length; i++) {
				if (strPath[i] == '\\') {
					// A doubled backslash is an escaped backslash inside a folder name, while a
					// single backslash ends the segment. For example, the text A\\B\C gives "A\B"
					// and leaves strPath as "C". Only '\\' is treated as a separator here, never
					// '/'.
					if (strPath[i+1] == '\\') {
						strFolder.Append("\\");
						i++;
					}
					else {
						iSlashPos = i;
						break;
					}
				}
				else {
					strFolder.Append(strPath[i]);
				}
			}
			// No separator was found, so the whole remainder was consumed. Emptying strPath ends
			// the folder descent loop in OpenOutlookItem.
			if (iSlashPos == 0) {
				strPath = "";
			}
			else {
				strPath = strPath.Substring(iSlashPos+1);
			}
			return strFolder.ToString();
		}

        public bool GetEIDsFromPath(out string strProfile, out string strStoreEID, out string strItemEID) {
            return GetEIDsFromPath(_path, out strProfile, out strStoreEID, out strItemEID);
        }

		public static bool GetEIDsFromPath(string path, out string strProfile, out string strStoreEID, out string strItemEID) {
			string strUrl;
			char[] rgSep = {'\\','/'};
			int iSep;
			int iNextSep;
			string strStoreName;
			SISControl.StoreInfo si = new SISControl.StoreInfo();
			bool bFound = false;

			strProfile = null;
			strStoreEID = null;
			strItemEID = null;

			try {
				strUrl = RemoveAttachementPieceOfUrl(path);
				strUrl = NormaliseOutlookURL(strUrl);
				iSep = strUrl.IndexOfAny(rgSep );
				if (iSep == -1) {
					return false;
				}
				strProfile = strUrl.Substring(0, iSep);
				int iOpenBracket = strProfile.LastIndexOf('(');
				if (iOpenBracket != -1) {
					// we know how to open multiple profiles...
					strProfile = strProfile.Substring(0, iOpenBracket-1);
				}
				iSep++;
				iNextSep = strUrl.IndexOfAny(rgSep , iSep);
				// This also catches -1, which means there is no separator after the profile.
				if (iNextSep < iSep) {
					return false;
				}
				strStoreName = strUrl.Substring(iSep, iNextSep-iSep);
				si.EID = "";
				foreach (SISControl.StoreInfo s in SISControl.StoreInfos) {
					// Store names are matched case-insensitively against SISControl.StoreInfos. An
					// unknown store fails the whole lookup.
					if ( System.Collections.CaseInsensitiveComparer.Default.Compare(s.name, strStoreName) == 0) {
						si = s;
						bFound = true;
						break;
					}
				}
				if (!bFound) {
					return false;
				}
				int iItemSep = strUrl.LastIndexOfAny(rgSep );
				if (iItemSep == -1) {
					return false;
				}
				strStoreEID = si.EID;
				// The item EID is whatever follows the last separator.
				strItemEID = strUrl.Substring(iItemSep + 1);
				return true;
			}
			catch {
			}
			return false;
		}

        protected static string NormaliseOutlookURL(string strUrl) {
            strUrl = strUrl.Substring("MAIL://".Length);
            CompareInfo comp = CultureInfo.InvariantCulture.CompareInfo;
            int iPos = comp.IndexOf(strUrl, "LOCALHOST/", 0, CompareOptions.IgnoreCase);
            if (iPos == 0) {
                strUrl = strUrl.Substring(iPos + "LOCALHOST/".Length);
            }
            return strUrl;
        }

		/// <summary>
		/// strUrl is passed by ref because it comes back normalised, and iStoreSlash and iEID are
		/// indexes into that normalised string. Callers that cut pieces out of strUrl must use the
		/// returned value.
		/// </summary>
		private static bool SplitURL(ref string strUrl, ref string strProfile, ref string strMsgEID,
									 ref string strStoreEID, ref int iStoreSlash, ref int iEID) {
            strUrl = NormaliseOutlookURL(strUrl);

			// split out elements of URL to work out what to open
			char[] rgSep = {'\\','/'};
			int iSep;

			iSep = strUrl.IndexOfAny(rgSep );
			if (iSep == -1) {
				return false;
			}
			strProfile = strUrl.Substring(0, iSep);
			int iOpenBracket = strProfile.LastIndexOf('(');
			if (iOpenBracket != -1) {
				// we know how to open multiple profiles...
				strProfile = strProfile.Substring(0, iOpenBracket-1);
			}

			iSep++;
			iStoreSlash = strUrl.IndexOfAny(rgSep , iSep);
			if (iStoreSlash< iSep) {
				return false;
			}

			string strStoreName = strUrl.Substring(iSep, iStoreSlash-iSep);
			SISControl.StoreInfo si = new SISControl.StoreInfo();
			si.EID = "";
			bool bFound = false;
			foreach (SISControl.StoreInfo s in SISControl.StoreInfos) {
				if ( System.Collections.CaseInsensitiveComparer.Default.Compare(s.name, strStoreName) == 0) {
					si = s;
					bFound = true;
					break;
				}
			}
			if (!bFound) {
				return false;
			}
			iEID = strUrl.LastIndexOfAny(rgSep );
			if (iEID == -1) {
				return false;
			}

			strMsgEID = strUrl.Substring(iEID + 1);
			strStoreEID = si.EID;
			return true;
		}

		protected void OpenOutlookItem(bool bContainingFolder, Microsoft.Office.Interop.Outlook.Application outlookapp) {
			string strUrl = this.RemoveAttachementPieceOfUrl(); 
			OpenOutlookItem(strUrl, bContainingFolder, outlookapp);
		}

		public static void OpenOutlookItem(string strUrl, bool bContainingFolder, Microsoft.Office.Interop.Outlook.Application outlookapp) {
			string strProfile = "";
			string strMsgEID = "";
			string strStoreEID = "";
			int iStoreSlash=0;
			int iEID=0;

			bool bSuccess = SplitURL(ref strUrl, ref strProfile, ref strMsgEID, ref strStoreEID, ref iStoreSlash, ref iEID);
			if (!bSuccess) {
				return;
			}
			
			Microsoft.Office.Interop.Outlook.NameSpace outlookNS = null;
			bool bLoggedOn=false;
			try {
				// "DEFAULT" in the URL means the default profile, which Logon takes as an empty
				// name.
				if (strProfile.ToUpper()=="DEFAULT") {
					strProfile = "";
				}
				// An empty profile with no application supplied reuses the shared namespace. Every
				// other case opens its own MAPI session.
				if (strProfile == "" && outlookapp == null) {
					outlookNS = GetStaticNamespace();
				}
				else {
					if (outlookapp == null) {
						outlookapp = new Microsoft.Office.Interop.Outlook.ApplicationClass();
					}

					outlookNS = outlookapp.GetNamespace("MAPI");

					// log into MAPI using named profile
					outlookNS.Logon(strProfile, "", 0, 0);
					bLoggedOn = true;
				}
				if (bContainingFolder == false) {
					// get the item to open and display it
					object itemTemp;
					itemTemp = outlookNS.GetItemFromID(strMsgEID, strStoreEID);

					if (itemTemp is Microsoft.Office.Interop.Outlook.MeetingItem ) {
						Microsoft.Office.Interop.Outlook.MeetingItem meetingItem;
						meetingItem = (Microsoft.Office.Interop.Outlook.MeetingItem) itemTemp;
						meetingItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.AppointmentItem ) {
						Microsoft.Office.Interop.Outlook.AppointmentItem appItem;
						appItem = (Microsoft.Office.Interop.Outlook.AppointmentItem) itemTemp;
						appItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.NoteItem ) {
						Microsoft.Office.Interop.Outlook.NoteItem noteItem;
						noteItem = (Microsoft.Office.Interop.Outlook.NoteItem) itemTemp;
						noteItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.ContactItem ) {
						Microsoft.Office.Interop.Outlook.ContactItem contactItem;
						contactItem = (Microsoft.Office.Interop.Outlook.ContactItem) itemTemp;
						contactItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.TaskItem ) {
						Microsoft.Office.Interop.Outlook.TaskItem taskItem;
						taskItem = (Microsoft.Office.Interop.Outlook.TaskItem) itemTemp;
						taskItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.MailItem) {
						Microsoft.Office.Interop.Outlook.MailItem mailItem;
						mailItem = (Microsoft.Office.Interop.Outlook.MailItem) itemTemp;
						mailItem.Display(false);
					} else if (itemTemp is Microsoft.Office.Interop.Outlook.PostItem) {
						Microsoft.Office.Interop.Outlook.PostItem postItem;
						postItem = (Microsoft.Office.Interop.Outlook.PostItem) itemTemp;
						postItem.Display(false);
					}
				}
				else {
					iStoreSlash++;
					// The folder path runs from just after the store separator up to the last
					// separator. For example, with "Prof\Store\Inbox\Sub\ABC", iStoreSlash goes
					// from 10 to 11, iEID is 20, and the result is "Inbox\Sub".
					string strFolderPath = strUrl.Substring(iStoreSlash,iEID-iStoreSlash);
					Microsoft.Office.Interop.Outlook.MAPIFolder baseFolder = null;

					// loop through root folders and check for correct Folder
					Microsoft.Office.Interop.Outlook.Folders folders = outlookNS.Folders;
					int iMax = folders.Count;
					// Outlook collections are 1-based.
					for (int i=1; i <= iMax; i++) {
						// some people get exceptions looking at stores they don't have on
						// this machine.
						try {
							if (folders[i].StoreID == strStoreEID) {
								baseFolder = folders[i];
								break;
							}
						}
						catch {
						}
					}

					// couldn't find base folder - error
					if (baseFolder == null) {
						return;
					}
                    
					// iterate down till find the actual folder to opent
					do {
						string strFindName = GetFolderNameFromPath(ref strFolderPath);
						folders = baseFolder.Folders;
						iMax = folders.Count;
						for (int i=1; i<=iMax; i++) {
							string strName = folders[i].Name;
							if (System.Collections.CaseInsensitiveComparer.Default.Compare(strName, strFindName) == 0) {
								baseFolder = folders[i];
								break;
							}

						}
					}
					while (strFolderPath.Length > 0);

					baseFolder.Display();
				}
			}
			catch (System.Exception ) {
				// avoid having to display these don't have access to a display if we get an exception
			}
			finally {
				// Only sessions logged on in this call are logged off. The shared static namespace
				// stays logged on until Cleanup.
				if (bLoggedOn && outlookNS!=null) {
					// need to log off
					outlookNS.Logoff();
				}
			}
		}

		public static void NewMessage(string recip) {
			// The application behind the shared namespace is reused when there is one. Otherwise a
			// new Outlook application object is created.
			Microsoft.Office.Interop.Outlook.Application outlookapp = 
				staticNamespace != null ? staticNamespace.Application : 
										  new Microsoft.Office.Interop.Outlook.ApplicationClass();
            object mailitem = outlookapp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            MailItem item = mailitem as MailItem;
            if (mailitem == null) {
                return;
            }
            // Set the recipient - user to fill in the rest themself
            item.To = recip;
            item.Display(false);
		}

		public static Microsoft.Office.Interop.Outlook.MAPIFolder FolderPicker() {
			Microsoft.Office.Interop.Outlook.NameSpace outlookNS = GetStaticNamespace();
            return outlookNS.PickFolder();
		}

		public enum Actions {
			Open,
			Forward,
			Reply,
			ReplyAll,
			Move,
			Copy
		}

		public static void MsgAction(string strUrl, Actions action, object param) {
			string strProfile = "";
			string strMsgEID = "";
			string strStoreEID = "";
			int iStoreSlash=0;
			int iEID=0;

			bool bSuccess = SplitURL(ref strUrl, ref strProfile, ref strMsgEID, ref strStoreEID, ref iStoreSlash, ref iEID);
			if (!bSuccess) {
				return;
			}
			
			if (strProfile.ToUpper()=="DEFAULT") {
				strProfile = "";
			}
			try {
				// get the global namespace (saved for life of SISResult to enable correct startup of Outlook from shortcut)
				Microsoft.Office.Interop.Outlook.NameSpace outlookNS = GetStaticNamespace();

				// get the item to open and display it
				object itemTemp;
				itemTemp = outlookNS.GetItemFromID(strMsgEID, strStoreEID);
					
				Microsoft.Office.Interop.Outlook.MailItem mailitem = itemTemp as Microsoft.Office.Interop.Outlook.MailItem;

				// special action based on message type
				Microsoft.Office.Interop.Outlook.MailItem outitem = mailitem;
                // Copy has no case, so like Open it shows the item itself. Move shows nothing.
                // Only MailItem is handled here, and for any other item type mailitem is null.
                switch (action) {
                    case Actions.Forward:
                        outitem = mailitem.Forward();
                        break;
                    case Actions.Reply:
                        outitem = mailitem.Reply();
                        break;
                    case Actions.ReplyAll:
                        outitem = mailitem.ReplyAll();
                        break;
                    case Actions.Move:
                        mailitem.Move(param as Microsoft.Office.Interop.Outlook.MAPIFolder);
                        outitem = null;
                        break;
                    case Actions.Open:
                        break;
                }
				if (outitem != null) {
					outitem.Display(false);
				}
			}
			catch (System.Exception ) {
				// avoid having to display these don't have access to a display if we get an exception
			}
		}

        private static Microsoft.Office.Interop.Outlook.NameSpace GetStaticNamespace() {
            try {
                if (staticNamespace == null) {
                    Microsoft.Office.Interop.Outlook.Application outlookapp = new Microsoft.Office.Interop.Outlook.ApplicationClass();

                    // get the global namespace and log into it (saved for life of SISResult to enable correct startup of Outlook from shortcut)
                    staticNamespace = outlookapp.GetNamespace("MAPI");
                    // An empty profile means the default profile, with no dialog. A failure clears
                    // the field, so the next call tries again, and callers receive null meanwhile.
                    staticNamespace.Logon("", "", 0, 0);
                }
            }
            catch {
                staticNamespace = null;
            }
            return staticNamespace;
        }

		public void DeleteOrMoveItemToWastkebasket() {
			// Mail whose URL contains "DELETED ITEMS" is deleted outright. Other mail is moved to
			// the wastebasket.
			if ((SISType & SISResultType.Mail)!=0) {
				// mapi item 
				string strProfile;
				string strStoreEID;
				string strItemEID;
				if (GetEIDsFromPath(out strProfile, out strStoreEID, out strItemEID)) {
					if ((SISType & SISResultType.Deleted)!=0) {
						SISControl.MapiWrapper.DeleteItem(strProfile, strStoreEID, strItemEID);
					}
					else {
						SISControl.MapiWrapper.MoveToWastebasket(strProfile, strStoreEID, strItemEID);
					}
				}
			}
			else {
				SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT();
				FileOp.wFunc = FILEOP_ENUM.FO_DELETE;
				// SHFileOperation reads pFrom as a list of names ended by an extra null. The
				// LPWStr marshalling adds one terminator and the appended '\0' adds the second.
				// The SISControl.__strFile prefix is cut off by length only, so Path must start
				// with it.
				FileOp.pFrom = this.Path.Substring(SISControl.__strFile.Length) + '\0';
				FileOp.pTo = null;
				// FOF_ALLOWUNDO sends files to the Recycle Bin where possible. FOF_NOCONFIRMATION
				// is not set, so the shell may prompt.
				FileOp.fFlags = FILEOP_FLAGS_ENUM.FOF_ALLOWUNDO;
				SHFileOperation(ref FileOp);
			}
		}

		public void Open(bool bAlternate, Microsoft.Office.Interop.Outlook.Application outlookapp) {
			if (_path == null || _path.Length == 0) { 
				return;
			}
			if ((SISType & SISResultType.Mail)!=0) {
				OpenOutlookItem(bAlternate, outlookapp);
			}
			else if ((SISType & SISResultType.TempInternet)!=0) {
				string strShelltoOpen = _path;
				string strActualUrl = null;
				if (!bAlternate) {
					// The alternate action skips the cache lookup and opens the cached file
					// itself.
					strActualUrl = WinINetCache.FindURLFromTempInternetFile(Path);
				}
				if (strActualUrl != null && strActualUrl.Length > 0) {
					strShelltoOpen = strActualUrl;
				}
				else {
					strShelltoOpen = strShelltoOpen.Replace('/', '\\');
					strShelltoOpen = strShelltoOpen.ToUpper();
				}
				if (String.Compare(strShelltoOpen, 0, "FILE:", 0, "FILE:".Length, true) == 0) {
					// if this has pretended it has cache file and is actually local file, need to use 
					// actual file name not the URL otherwise open will fail...
					strShelltoOpen = '"' + strShelltoOpen.Substring(SISControl.__strFile.Length) + '"';
				}
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
				psi.FileName = strShelltoOpen;
				psi.UseShellExecute = true;
				psi.ErrorDialog = true;
				System.Diagnostics.Process.Start(psi);
			}
			else if ((SISType & SISResultType.File)!=0) {
				string strShelltoOpen = _path;
				strShelltoOpen = strShelltoOpen.Replace('/', '\\');

				if (bAlternate) {
					// alternative action is too open folder, hence strip of file bit and re-add quotes
					int i=strShelltoOpen.LastIndexOf('\\');
					if (i != -1) {
						strShelltoOpen = strShelltoOpen.Substring(0, i);
					}
				}

				if (String.Compare(strShelltoOpen, 0, "FILE:", 0, "FILE:".Length, true) == 0) {
					// avoid file: protocol - pass it to shell to launch correct application
					strShelltoOpen = '"' + strShelltoOpen.Substring(SISControl.__strFile.Length) + '"';
				}
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
				psi.FileName = strShelltoOpen;
				psi.UseShellExecute = true;
				psi.ErrorDialog = true;
				System.Diagnostics.Process.Start(psi);
			}
		}

		public bool GetActualTag(string strTag, out string strValue) {
			strValue = null;
            try {
                if ((SISType & SISResultType.Mail) == SISResultType.Mail) {
                    string strProfile;
                    string strStoreEID;
                    string strItemEID;
                    if (GetEIDsFromPath(out strProfile, out strStoreEID, out strItemEID)) {
                        // For mail, true is returned even when the EIDs cannot be resolved, and
                        // strValue then stays null.
                        SISControl.MapiWrapper.GetTagFromMailItem(strProfile, strStoreEID, strItemEID, strTag, out strValue);
                    }
                }
                else {
                    SISControl.GetTagFromFile(Path, strTag, out strValue);
                }
            }
            catch {
                return false;
            }
            return true;
		}

		public bool AddTag(string strTag, string strValue, bool Replace) {
            try {
                if ((SISType & SISResultType.Mail) == SISResultType.Mail) {
                    string strProfile;
                    string strStoreEID;
                    string strItemEID;
                    if (GetEIDsFromPath(out strProfile, out strStoreEID, out strItemEID)) {
                        SISControl.MapiWrapper.AddTagToMailItem(strProfile, strStoreEID, strItemEID, strTag, strValue, Replace);
                    }
                }
                else {
                    // For files, the result comes from AddTagToFile. For mail, true is returned
                    // even if the EIDs cannot be resolved.
                    return SISControl.AddTagToFile(Path, strTag, strValue, Replace);
                }
            }
            catch {
                return false;
            }
            return true;
		}

        public ICollection Columns {
            get {
                return _parentResults.Columns;
            }
        }

	} // class SISResult
} // namespace
