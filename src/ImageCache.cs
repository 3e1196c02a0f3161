/*
 * Supplies small images for items in a list: mail items are matched by their format string, and
 * files by their extension. The constructor loads fixed icons from embedded resources, and
 * ImageForMail, ImageForIE and Folder return them. ImageForFile asks the Windows shell for the
 * icon registered for an extension and turns it into a bitmap. It caches two copies in _htImages,
 * one plain and one with the attachment image drawn over it, so later calls for either form skip
 * the shell.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	public class ImageCache {
		/// <summary>
		/// Each of these stays null if its resource did not load.
		/// </summary>
		private Image _imageMail, _imageAppt, _imageContact, _imageTask, _imageNote, _imageIE, _imageMailAttach, _imageMailFolder, _imageJournal, _imageFolder;

		private Image _imageAttachment;

		/// <summary>
		/// Maps keys such as ".pdf" and ".pdf.Attach" to the images built by ImageForFile.
		/// </summary>
		private Hashtable _htImages;


		/// <summary>
		/// Reads the embedded resource "SISCom.Resources." plus str. The stream is not disposed,
		/// because Image.FromStream needs it to stay open for the image's lifetime.
		/// </summary>
		private Image LoadImage(string str) {
			Stream st = this.GetType().Assembly.GetManifestResourceStream("SISCom.Resources."+str);
			return Image.FromStream(st);
		}

		/// <summary>
		/// The field layout and fixed string sizes (260 and 80) must match the structure that
		/// SHGetFileInfo fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct SHFILEINFO  
		{  
			public IntPtr hIcon;  
			public IntPtr iIcon;  
			public uint   dwAttributes;  
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)] 
			public string szDisplayName;  
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)] 
			public string szTypeName;
		}  
		protected class Win32  
		{  
			public const uint SHGFI_ICON = 0x100;  
			public const uint SHGFI_LARGEICON = 0x0; // 'Large icon  
			public const uint SHGFI_SMALLICON = 0x1; // 'Small icon  
			public const uint SHGFI_USEFILEATTRIBUTES = 0x10;
	
			public const uint FILE_ATTRIBUTE_READONLY = 0x00000001;  
			public const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;  
			public const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;  
			public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;  
			public const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;  
			public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;  
			public const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;  
			public const uint FILE_ATTRIBUTE_COMPRESSED = 0x00000800;   
			[DllImport("shell32.dll")]   
			public static extern IntPtr SHGetFileInfo(string pszPath,uint  dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint  uFlags);   
			[DllImport("user32.dll")]   
			public static extern bool DestroyIcon(IntPtr hIcon);
		}

		/// <summary>
		/// Draws the icon onto a new 32bpp ARGB bitmap of the same size, which keeps transparency
		/// and gives an image that Graphics can draw over.
		/// </summary>
		private Image ImageFromIcon(Icon icon) {
			Bitmap bmp = new Bitmap(
				icon.Width, icon.Height, 
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			using (Graphics g = Graphics.FromImage(bmp)) {
				g.DrawIcon(icon, 0, 0);
			}
			return bmp;
		}

		public ImageCache() {
			// _htImages is created first, so it exists even if a load fails. Any failure is
			// swallowed, and that image and every one loaded after it stay null.
			try {
				_htImages = new Hashtable();
				_imageAppt = LoadImage("appt.ico");           
				_imageContact = LoadImage("contact.ico");       
				_imageIE = LoadImage("Explorer.ico");                
				_imageJournal = LoadImage("journal.ico");        
				_imageMail = LoadImage("mail.ico");              
				_imageMailAttach = LoadImage("mailattach.ico");          
				_imageAttachment = LoadImage("Attachment.ico");    
				_imageMailFolder = LoadImage("mailfolder.ico");          
				_imageNote = LoadImage("note.ico");             
				_imageTask = LoadImage("task.ico"); 
				_imageFolder = LoadImage("folder.ico"); 
			} catch (Exception) { }
		}

		/// <summary>
		/// All comparisons ignore case, so "mapi/ipm.task" returns the task image. A null or
		/// unmatched format falls through to the mail image, or to its attachment form when
		/// fHasAttach is set.
		/// </summary>
		public Image ImageForMail(string strDocFormat, bool fHasAttach) {
			if (strDocFormat != null) {
				if (	0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Appointment", strDocFormat) ||
					0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Schedule", strDocFormat)) {
					return _imageAppt;
				} else if (0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Folder", strDocFormat)) {
					return _imageMailFolder;
				} else if ( 0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.StickyNote", strDocFormat) ||
					0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Ink", strDocFormat)) {
					return _imageNote;
				} else if (0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Contact", strDocFormat)) {
					return _imageContact;
				} else if (0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Task", strDocFormat)) {
					return _imageTask;
				} else if (0 == CaseInsensitiveComparer.Default.Compare("MAPI/IPM.Activity", strDocFormat)) {
					return _imageJournal;
				}
			}

			if (fHasAttach)
				return _imageMailAttach;
			else
				return _imageMail;
		}

		public Image ImageForIE {
			get {
				return _imageIE;
			}
		}

		public Image Folder {
			get {
				return _imageFolder;
			}
		}
		public Image ImageForFile(string strFileType) {
			if (strFileType == null)
				return null;
            
			// The cache is checked with the full key before any ".Attach" is removed. For example,
			// "pdf.Attach" becomes ".pdf.Attach", which a first call for "pdf" already stored.
			string strExt = "." + strFileType;

			if (_htImages.Contains(strExt)) {
				return (Image) _htImages[strExt];
			}

			SHFILEINFO shinfo = new SHFILEINFO();
			bool fAttach = false;
			// A ".Attach" suffix asks for the overlaid image, and the shell is queried with only
			// the part before it.
			int indexAttach = strExt.IndexOf(".Attach");
			if (-1 != indexAttach) {
				fAttach = true;
				strExt = strExt.Substring(0, indexAttach);
			}

			// SHGFI_USEFILEATTRIBUTES makes the shell go by the extension and the given attribute
			// alone, so no real file is needed. A non-zero return means shinfo.hIcon holds the
			// small icon.
			IntPtr hImgSmall = Win32.SHGetFileInfo(strExt, Win32.FILE_ATTRIBUTE_NORMAL, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON|Win32.SHGFI_SMALLICON|Win32.SHGFI_USEFILEATTRIBUTES);

			if (hImgSmall != IntPtr.Zero) {
				IntPtr hIcon = shinfo.hIcon;
				Icon icon = Icon.FromHandle(hIcon);
				Image iconNormal = ImageFromIcon(icon);
				_htImages.Add(strExt, iconNormal);


				// A second bitmap of the same icon gets _imageAttachment drawn at its top-left
				// corner and is cached under the ".Attach" key.
				Image iconAttach = ImageFromIcon(icon);
				using(Graphics g = Graphics.FromImage(iconAttach)) {
					g.DrawImage(_imageAttachment, 0, 0);
				}
				_htImages.Add(strExt+".Attach", iconAttach);
            
				if (!fAttach)
					return iconNormal;
				else
					return iconAttach;
			} else {
				return null;
			}
		}
	}
}
