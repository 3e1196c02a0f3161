using System;
using ADODB;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom
{
	/// <summary>
	/// Most apps only use one connection to SIS at a time.  However, because
	/// we can display a ResultView without a lot of extra work, we shouldn't
	/// asume only one SIS connection per Application.  This we encapsulate
	/// a connection in its own class, allowing each result view to be based off
	/// a different SIS connection
	/// </summary>
	public class SISConnection
	{
		ADODB.Connection _adocnct = null;

		public SISConnection(string strConnect)
		{
			_adocnct = new ADODB.ConnectionClass();
			_adocnct.Open(strConnect, "","",0);
		}
		public ADODB.Connection Connection { get{ return _adocnct;} }
		public void Close()
		{
			if( _adocnct != null )
			{
				_adocnct.Close();
				_adocnct = null;
			}
		}
		~SISConnection()
		{
			try
			{
				if( _adocnct != null )
				{
					_adocnct.Close();
					_adocnct = null;
				}
			}
			catch(Exception)
			{
			}
		}
	}
}
