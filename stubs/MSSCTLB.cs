// Stand-in for the search service's gatherer administration (MSSCTLB, MSSITLB).
using System;
using System.Collections;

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
				throw new NotImplementedException();
			}
		}
	}

	public class CGatherNotifyClass {
		public void Init(string strApplication, string strProject, object scope) {
			throw new NotImplementedException();
		}

		public void AddScope(string strScope) {
			throw new NotImplementedException();
		}

		public void OnDataChange(int code, string strURL, string strOldURL) {
			throw new NotImplementedException();
		}
	}
}

namespace MSSITLB {
	public interface IStartAddress3 {
		string URL { get; }
	}
}
