/*
 * Serializable display settings for one SISQuery column: width, an auto-fit flag, a layout
 * rectangle and a mouse-down flag. The display name falls back to the name derived from the column
 * type until one is set. ToString returns that name.
 */
using System;
using System.Drawing;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	[Serializable()]
	public class ColumnInfo {
		private SISQuery.ColumnType _colType;
		private int _nWidth;
		private bool _bAutoFit;
		private Rectangle _rc;
		private bool _bMouseDownOn;
		private string _DisplayName;


		public string DisplayName {
			get {
				// A null field means no name was assigned. Assigning null later restores the name
				// derived from the column type.
				if (_DisplayName == null)
					return SISQuery.ColumnNameFromType(_colType);

				return _DisplayName;
			}
			set {
				_DisplayName = value;
			}
		}



		public bool MouseDownOn {
			get {
				return _bMouseDownOn;
			}
			set {
				_bMouseDownOn = value;
			}
		}

		public SISQuery.ColumnType ColType {
			get {
				return _colType;
			}
			set {
				_colType = value;
			}
		}

		public int Width {
			get {
				return _nWidth;
			}
			set {
				_nWidth = value;
			}
		}

		public bool AutoFit {
			get {
				return _bAutoFit;
			}
			set {
				_bAutoFit = value;
			}
		}

		public override string ToString() {
			return DisplayName;
		}

		public Rectangle Rect {
			get {
				return _rc;
			}
			set {
				_rc = value;
			}
		}
	}
}
