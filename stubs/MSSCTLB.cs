// Stand-in for the search service's gatherer administration (MSSCTLB, MSSITLB): one
// application with one project, whose start addresses are the lines of
// <SISCOM_STUBS>/startaddresses.txt. Pause and Resume write the project's state, Paused or
// Running, to <SISCOM_STUBS>/projectstate.txt, where the next manager finds it.
// CGatherNotifyClass adds each change notification to <SISCOM_STUBS>/notify.log: its code,
// a tab and its URL.
using System;
using System.Collections;
using System.IO;

namespace MSSCTLB {
	public interface IGatherApplications : IEnumerable {
	}

	public interface IGatherApplication {
		IProjects GatherProjects { get; }
	}

	public interface IProjects : IEnumerable {
	}

	public interface IGatherProjectAdmin {
		IGatherAdmin Gather { get; }
		void Pause();
		void Resume();
	}

	public interface IGatherAdmin {
		IStartAddresses StartAddresses { get; }
	}

	public interface IStartAddresses : IEnumerable {
	}

	public interface IStartAddress {
	}

	public class CGatheringManagerClass {
		public IGatherApplications GatherApplications {
			get {
				return new GatherList(new GatherApplication());
			}
		}
	}

	public class CGatherNotifyClass {
		public void Init(string strApplication, string strProject, object scope) {
		}

		public void AddScope(string strScope) {
		}

		public void OnDataChange(int code, string strURL, string strOldURL) {
			File.AppendAllText(Path.Combine(Catalog.Folder, "notify.log"), code + "\t" + strURL + Environment.NewLine);
		}
	}

	internal class GatherList : IGatherApplications, IProjects, IStartAddresses {
		private ArrayList _items;

		public GatherList(ArrayList items) {
			_items = items;
		}

		public GatherList(object item) {
			_items = new ArrayList();
			_items.Add(item);
		}

		public IEnumerator GetEnumerator() {
			return _items.GetEnumerator();
		}
	}

	internal class GatherApplication : IGatherApplication {
		public IProjects GatherProjects {
			get {
				return new GatherList(new GatherProject());
			}
		}
	}

	internal class GatherProject : IGatherProjectAdmin, IGatherAdmin {
		public IGatherAdmin Gather {
			get {
				return this;
			}
		}

		public IStartAddresses StartAddresses {
			get {
				ArrayList addresses = new ArrayList();
				foreach (string strLine in File.ReadAllLines(Path.Combine(Catalog.Folder, "startaddresses.txt"))) {
					if (strLine.Trim().Length > 0) {
						addresses.Add(new StartAddress(strLine.Trim()));
					}
				}
				return new GatherList(addresses);
			}
		}

		public void Pause() {
			File.WriteAllText(Path.Combine(Catalog.Folder, "projectstate.txt"), "Paused");
		}

		public void Resume() {
			File.WriteAllText(Path.Combine(Catalog.Folder, "projectstate.txt"), "Running");
		}
	}

	internal class StartAddress : IStartAddress, MSSITLB.IStartAddress3 {
		private string _strURL;

		public StartAddress(string strURL) {
			_strURL = strURL;
		}

		public string URL {
			get {
				return _strURL;
			}
		}
	}
}

namespace MSSITLB {
	public interface IStartAddress3 {
		string URL { get; }
	}
}
