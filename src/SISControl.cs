/*
 * Exposes static helpers over a search gatherer's COM admin objects, a MAPI wrapper and a
 * file-property helper. Gatherer start addresses are read once into a cached array. The mail start
 * pages in it are passed to the MAPI wrapper, and its XML reply is parsed into StoreInfo values.
 * Change notices for single URLs go through a notifier that is created on first use and scoped to
 * those same start pages. Stop words come from a per-culture noise file, and file tags are read
 * and written through a helper created on first use. CreateMAPIWrapper must run before StoreInfos
 * can return stores.
 */
namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	using System;
	using System.Xml;
	using System.Text;
	using System.IO;
	using System.Threading;
	using System.Globalization;
	using System.Collections;
	using System.Windows.Forms;
	using MSSCTLB;
	using SISComMAPI;
	using System.Runtime.InteropServices;

	public class SISControl {
        public const string __strLocalHost = "LOCALHOST/";
        public const string __strMail = "MAIL://";
        public const string __strFile = "FILE:";
        public const string __strAttachID = "ATTACHID=";

        /// <summary>
        /// Cached gatherer start addresses. The cache stays null after a failed read, so the next
        /// StartPages call tries again.
        /// </summary>
        private static string[] _startpages;
		/// <summary>
		/// Cached store list built by GetStoreInfo. It stays null until a parse succeeds.
		/// </summary>
		private static StoreInfo[] _storeinfos;
		/// <summary>
		/// Shared by StopWords and PrivateStopWords. Whichever runs first fills it, and the other
		/// then returns that same list without reading its own file.
		/// </summary>
		private static ArrayList _stopwords;
		private static MAPIWrapper _mapiwrapper;
		private static INTFileHelper _ntfilehelper;
		/// <summary>
		/// Created in the static constructor, so it is non-null before any member of the class is
		/// used.
		/// </summary>
		public static ImageCache _imagecache;
		private static CGatherNotifyClass _notify;


		public static ImageCache ImageCache {
			get {
				return _imagecache;
			}
		}


		/// <summary>
		/// Builds a new gathering manager and pauses every project of every gather application.
		/// ResumeIndexing walks the same objects and resumes them.
		/// </summary>
		public static void PauseIndexing(){
			CGatheringManagerClass manager = new CGatheringManagerClass();
			IGatherApplications ga = manager.GatherApplications;
			foreach(IGatherApplication app in ga){
				IProjects projects = app.GatherProjects;
				foreach(IGatherProjectAdmin project in projects){
					project.Pause();
				}
			}			
		}

		public static void ResumeIndexing(){
			CGatheringManagerClass manager = new CGatheringManagerClass();
			IGatherApplications ga = manager.GatherApplications;
			foreach(IGatherApplication app in ga){
				IProjects projects = app.GatherProjects;
				foreach(IGatherProjectAdmin project in projects){
					project.Resume(); 
				}
			}						
		}

		/// <summary>
		/// Registers the notifier under fixed application and index names, then adds each start
		/// page as a scope so that later change notices fall inside it.
		/// </summary>
		public static void StartGatherNotifications(){
			_notify=new CGatherNotifyClass();
			_notify.Init("RSApp","MyIndex",null);
			string[] sps = StartPages;
			foreach( string strPage in sps ) {
				_notify.AddScope( strPage );
			}
		}

		/// <summary>
		/// Sends a delete notice and then an add notice for the same URL. The notifier is started
		/// on the first call.
		/// </summary>
		public static void ForceURLUpdate(string strURL)
		{
			if(_notify==null){
				StartGatherNotifications();	
			}	
			
			_notify.OnDataChange((int)ChangeAdviseCodes.GTHR_CA_DELETE,strURL,strURL);
			_notify.OnDataChange((int)ChangeAdviseCodes.GTHR_CA_ADD,strURL,strURL);
		}

		/// <summary>
		/// Sends one modify notice for the URL. This is the lighter form of ForceURLUpdate.
		/// </summary>
		public static void TellGatherURLChanged(string strURL)
		{
			if(_notify==null){
				StartGatherNotifications();	
			}		
			_notify.OnDataChange((int)ChangeAdviseCodes.GTHR_CA_MODIFY,strURL,strURL);
		}

		public static string[] StartPages {
			get {
				// Walks every start address of every project in every gather application and casts
				// each one to IStartAddress3 to read its URL. Any failure returns null without
				// caching.
				if( _startpages == null ) {
					try{
						ArrayList spList = new ArrayList();
						CGatheringManagerClass manager = new CGatheringManagerClass();
						IGatherApplications ga = manager.GatherApplications;
						foreach( IGatherApplication app in ga ) {
							IProjects projects = app.GatherProjects;
							foreach( IGatherProjectAdmin project in projects ) {
								IGatherAdmin gather = project.Gather;
								IStartAddresses sa = gather.StartAddresses;
								foreach( MSSCTLB.IStartAddress address in sa ) {
									MSSITLB.IStartAddress3 address3 = (MSSITLB.IStartAddress3)address;
									spList.Add( address3.URL );
								}
							}
						}
						_startpages = new string[spList.Count];
						spList.CopyTo( _startpages );
					}catch(Exception){
						return null;
					}
				}
				return _startpages;
			}
		}

		/// <summary>
		/// Builds a newline-separated list of mail store names from the start pages, sends it to
		/// the MAPI wrapper and collects each STORE element of the reply. Any exception, including
		/// a null MapiWrapper, is swallowed, so _storeinfos stays null.
		/// </summary>
		private static void GetStoreInfo() {
			try{
				if( _storeinfos == null ) {
					string[] pages = StartPages;
					StringBuilder builder = new StringBuilder();
					if( pages != null ) {
						for( int i = 0; i < pages.Length; ++i ) {
							string strPage = pages[i].ToUpper();
							if( strPage.IndexOf( "MAIL:" ) == 0 ) {
								builder.Append( pages[i].Substring( __strMail.Length ) );
								builder.Append( "\n" );
							}
						}
					} else {
						// With no start pages available, the wrapper is asked for the store named
						// "default".
						builder.Append( "default\n" );
					}

					string info = MapiWrapper.GetXMLStoresHashInfo( builder.ToString() );
					XmlTextReader reader = new XmlTextReader( info, XmlNodeType.Element, null );
					// A null resolver stops the reader from fetching external resources named in
					// the reply.
					reader.XmlResolver = null;
					ArrayList el = new ArrayList();
					while( reader.Read() ) {
						if( XmlNodeType.Element == reader.NodeType && "STORE" == reader.Name ) {
							StoreInfo sInfo = StoreInfo.ParseFromXMLReader( reader, "STORE" );
							el.Add( sInfo );
						}
					}
					reader.Close();

					_storeinfos = new StoreInfo[el.Count];
					el.CopyTo( _storeinfos );
				}
			}catch(Exception){
			}
		}

		public static StoreInfo[] StoreInfos {
			get {
				GetStoreInfo();
				return _storeinfos;
			}
		}

		private SISControl() {}

		static SISControl() {
			_imagecache=new ImageCache();
		}

		/// <summary>
		/// Creates and initialises the wrapper only once. DisposeMAPIWrapper resets the field so
		/// that a later call creates a fresh one.
		/// </summary>
		public static void CreateMAPIWrapper() {
			if( _mapiwrapper == null ) {
				_mapiwrapper = new MAPIWrapper();
				if( _mapiwrapper != null ) {
					_mapiwrapper.Init();
				}

			}
		}

		public static void DisposeMAPIWrapper(){
			if( _mapiwrapper != null ) {
				_mapiwrapper.Dispose();
			}
			_mapiwrapper = null;	
		}

		public static MAPIWrapper MapiWrapper {
			get {
				return _mapiwrapper;
			}
			set {
				_mapiwrapper = value;
			}
		}

		private class Win32API{
			[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
			public static extern Boolean GetFileTime(IntPtr Handle,ref FILETIME CreationTime,ref FILETIME LastAccessTime,ref FILETIME LastWriteTime);


			[DllImport("kernel32.dll", SetLastError=true)]
			public static extern int SetFileTime(IntPtr hFile,ref FILETIME lpCreationTime,ref FILETIME lpLastAccessTime,ref FILETIME lpLastWriteTime);

			/// <summary>
			/// Adds one tick to a 64-bit time split across two ints. When the low word wraps from
			/// -1 (all bits set) to 0, the carry goes to the high word. For example, low -1 and
			/// high 5 become low 0 and high 6.
			/// </summary>
			public static void IncrementFiletime(ref FILETIME ft) {
				if( 0 == ++ft.dwLowDateTime ) {
					++ft.dwHiDateTime;
				}
			}

			public struct FILETIME {
				public int dwLowDateTime;
				public int dwHiDateTime;
			}

		}

		/// <summary>
		/// Action codes sit in the low 16 bits (GTHR_CA_ACTION_MASK) and semantic flags sit above
		/// them. The shown code sends only ADD, DELETE and MODIFY.
		/// </summary>
		private enum ChangeAdviseCodes {
			GTHR_CA_ADD				= 0x00000000,
			GTHR_CA_DELETE				= 0x00000001,
			GTHR_CA_MODIFY				= 0x00000002,
			GTHR_CA_MOVE_RENAME			= 0x00000003,
			GTHR_CA_ACTION_MASK			= 0x0000ffff,

			GTHR_CA_SEMANTICS_WILDCARD		= 0x00010000,
			GTHR_CA_SEMANTICS_CHECKPOINT		= 0x00020000,
			GTHR_CA_SEMANTICS_DIRECTORY		= 0x00040000,
			GTHR_CA_SEMANTICS_SHALLOW		= 0x00080000,
			GTHR_CA_SEMANTICS_NO_CONTENT_FILTER	= 0x00100000,
			GTHR_CA_SEMANTICS_EXTENDED_DIRLINKS	= 0x00200000,
			GTHR_CA_SEMANTICS_UPDATE_SECURITY	= 0x00400000			
		}

		/// <summary>
		/// Maps the current culture's LCID to a three-letter suffix, falling back to ENU for
		/// unlisted cultures, and loads the noise file under the install directory taken from the
		/// registry. For LCID 1031 the file is InstallDirectory\data\config\noiseDEU.txt. If the
		/// key is absent, the list stays empty.
		/// </summary>
		private static void CreateStopWordsList() {
			CultureInfo cultureinfo = Thread.CurrentThread.CurrentCulture;
			_stopwords = new ArrayList();


			string strLanguage="";
			switch (cultureinfo.LCID){
				case 1033:
					strLanguage="ENU";
					break;

				case 2057:
					strLanguage="ENG";
					break;

				case 3082:
					strLanguage="ESN";
					break;

				case 1028:
					strLanguage="CHT";
					break;

				case 2052:
					strLanguage="CHS";
					break;

				case 1031:
					strLanguage="DEU";
					break;

				case 1036:
					strLanguage="FRA";
					break;

				case 1040:
					strLanguage="ITA";
					break;

				case 1041:
					strLanguage="JPN";
					break;

				case 1042:
					strLanguage="KOR";
					break;

				case 1043:
					strLanguage="NLD";
					break;

				case 1053:
					strLanguage="SVE";
					break;

				case 1054:
					strLanguage="THA";
					break;

				default:
					strLanguage="ENU";
					break;
			}

			Microsoft.Win32.RegistryKey objkey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\RSSearch");
			if(objkey!=null){

				string strRSInfo=objkey.GetValue("InstallDirectory").ToString();
				if(strRSInfo!=null && strRSInfo.Length > 0){
					StringBuilder nsFile = new StringBuilder();
						nsFile.AppendFormat("{0}\\data\\config\\noise{1}.txt",
							strRSInfo,strLanguage);

					GetStopWordsFromPath(nsFile.ToString());
				}
			}
		}

	

		/// <summary>
		/// Uses the same LCID mapping as CreateStopWordsList but reads the noise file next to the
		/// executing assembly. For an assembly at D:\bin\a.dll with LCID 1036, it reads
		/// D:\bin\noiseFRA.txt.
		/// </summary>
		private static void CreateIQStopWordsList() {
			CultureInfo cultureinfo = Thread.CurrentThread.CurrentCulture;
			_stopwords = new ArrayList();

			string strLanguage="";
			switch (cultureinfo.LCID){
				case 1033:
					strLanguage="ENU";
					break;

				case 2057:
					strLanguage="ENG";
					break;

				case 3082:
					strLanguage="ESN";
					break;

				case 1028:
					strLanguage="CHT";
					break;

				case 2052:
					strLanguage="CHS";
					break;

				case 1031:
					strLanguage="DEU";
					break;

				case 1036:
					strLanguage="FRA";
					break;

				case 1040:
					strLanguage="ITA";
					break;

				case 1041:
					strLanguage="JPN";
					break;

				case 1042:
					strLanguage="KOR";
					break;

				case 1043:
					strLanguage="NLD";
					break;

				case 1053:
					strLanguage="SVE";
					break;

				case 1054:
					strLanguage="THA";
					break;

				default:
					strLanguage="ENU";
					break;
			}
			string strIQPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			if(strIQPath!=null && strIQPath.Length > 0){
				// The last backslash or slash marks where the directory part of the assembly path
				// ends.
				int iLastSeparator=strIQPath.LastIndexOfAny(new char[] {'\\', '/'});
				StringBuilder nsFile = new StringBuilder();
				nsFile.AppendFormat("{0}\\noise{1}.txt",
					strIQPath.Substring(0,iLastSeparator),strLanguage);

				GetStopWordsFromPath(nsFile.ToString());
			}
		}

		/// <summary>
		/// Splits each line on single spaces and adds every piece to _stopwords. Two spaces in a
		/// row add an empty entry. A missing or unreadable file leaves whatever was already added,
		/// and the reader is closed in every case.
		/// </summary>
		private static void GetStopWordsFromPath(string strPath) {
			StreamReader reader = null;
			try {

				reader = new StreamReader( strPath );
				String wline;
				while( ( wline = reader.ReadLine() ) != null ) {
				
					int cp = wline.IndexOf( ' ' );
					while( cp != -1 ) {
						_stopwords.Add( wline.Substring( 0, cp ) );
						if( cp < wline.Length ) {
							wline = wline.Substring( cp + 1 );
							cp = wline.IndexOf( ' ' );
						}
					}
					// Adds the text after the last space, or the whole line when it has no space.
					if( wline.Length > 0 ) {
						_stopwords.Add( wline );
					}
				}
			} catch(Exception) {
			} finally {
				if( reader != null ) {
					reader.Close();
				}
			}
		}

		public static ICollection StopWords {
			get {
				if( _stopwords == null ) {
					CreateStopWordsList();
				}
				return _stopwords;
			}
		}
		public static ICollection PrivateStopWords {
			get {
				if( _stopwords == null ) {
					CreateIQStopWordsList();
				}
				return _stopwords;
			}
		}

		public struct StoreInfo {
			public string profile;
			public string name;
			public string EID;

			/// <summary>
			/// Expects the reader to be on the start tag and reads child elements until the
			/// matching end tag. For each child it advances to the text node, or stops at an end
			/// tag, and stores the value by upper-cased name. Unknown names are ignored. Reaching
			/// the end of input first throws.
			/// </summary>
			public static StoreInfo ParseFromXMLReader( XmlTextReader xmlReader, string endTagName ) {
				StoreInfo info = new StoreInfo();
				while( xmlReader.Read() ) {
					if( XmlNodeType.EndElement == xmlReader.NodeType && endTagName == xmlReader.Name ) {
						return info;
					}
					if( XmlNodeType.Element == xmlReader.NodeType ) {
						string name = xmlReader.Name;
						while( XmlNodeType.Text != xmlReader.NodeType ) {
							if( !xmlReader.Read() ) {
								throw new ApplicationException( "Error parsing OutlookContacts XML" );
							}
							if( XmlNodeType.EndElement == xmlReader.NodeType ) {
								break;
							}
						}
						switch( name.ToUpper() ) {
							case "ENTRYID": {
								info.EID = xmlReader.Value; 
								break;
							}
							case "NAME": {
								info.name = xmlReader.Value;
								break;
							}
							case "PROFILE": {
								info.profile = xmlReader.Value;
								break;
							}
						}
					}
				}
				throw new ApplicationException( "Error parsing OutlookContacts XML" );
			}
		}

		/// <summary>
		/// Strips the "FILE:" prefix, so "FILE:C:\a.txt" becomes "C:\a.txt", and asks the shared
		/// helper for the named property. On any exception strValue stays null.
		/// </summary>
		public static void GetTagFromFile(string strPath,string strTag,out string strValue){
			strValue=null;
            try 
            {
                string strFullPath=strPath.Substring(__strFile.Length);
                if( _ntfilehelper == null ) 
                {
                    _ntfilehelper = new CNTFileHelperClass();
                }
                _ntfilehelper.GetPropFromFile( strFullPath, strTag, ref strValue );
            }catch(Exception ){}
            return ;
		}

        /// <summary>
        /// Uses the same prefix stripping and shared helper as GetTagFromFile. fReplace is passed
        /// as 1 or 0, and the method returns false if any step throws.
        /// </summary>
        public static bool AddTagToFile(string strPath, string strTag, string strValue, bool fReplace)
        {
            try
            {
                string strFullPath = strPath.Substring(__strFile.Length);
                if (_ntfilehelper == null)
                {
                    _ntfilehelper = new CNTFileHelperClass();
                }

                _ntfilehelper.AddPropToFile(strFullPath, strTag, strValue, fReplace ? 1 : 0);
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

	}
}
