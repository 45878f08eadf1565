/*
 * Keeps six boolean option flags, all false at construction, each read through a getter and
 * changed only through its own Set method. Every setter compares against the stored value and,
 * only on a real change, stores it and then raises that flag's own event with the caller's owner,
 * so handlers already read the new value and repeat calls with an unchanged value stay silent. No
 * setter touches another flag or another flag's event.
 */
using System.Windows.Forms;


namespace commonnet
{
	public class RandDOptions
	{
		public delegate void AllowTClassDownloadEventHandler( object sub, object owner);
		public event AllowTClassDownloadEventHandler AllowTClassDownloadChangeEvent;
		private bool _allowTClassDownload ;
		public bool AllowTClassDownload {get {return _allowTClassDownload;}}
		private bool _allowUnknownMaterialDownload;
		public bool AllowUnknownMaterialDownload {get {return _allowUnknownMaterialDownload;}}


		/// <summary>
		/// The owner argument is not stored; it is only forwarded to handlers so they can tell
		/// which caller made the change.
		/// </summary>
		public void SetAllowTClassDownload ( object owner, bool newval)
		{
			if ((_allowTClassDownload != newval)){
				_allowTClassDownload  =  newval;
				// The null check skips raising when nothing is subscribed, since invoking a null
				// event would throw.
				if ( this.AllowTClassDownloadChangeEvent != null)
				{
					this.AllowTClassDownloadChangeEvent ( this, owner);
				}
			}
		}

		public delegate void AllowUnknownMaterialDownloadEventHandler( object sub, object owner);
		public event AllowUnknownMaterialDownloadEventHandler AllowUnknownMaterialDownloadChangeEvent;
		/// <summary>
		/// Setting the same value twice raises the event only the first time: false to true raises,
		/// a second true does not.
		/// </summary>
		public void SetAllowUnknownMaterialDownload ( object owner, bool newval)
		{
			if ((_allowUnknownMaterialDownload!= newval)){
				_allowUnknownMaterialDownload  =  newval;
				if ( this.AllowUnknownMaterialDownloadChangeEvent != null)
				{
					this.AllowUnknownMaterialDownloadChangeEvent ( this, owner);
				}
			}
		}



		public delegate void AllowTClassPMDAcroSharingEventHandler( object sub, object owner);
		/// <summary>
		/// Like AllowVT2SharingEvent, this event name lacks the Change suffix of the others, but it
		/// is raised under the same compare-then-notify rule.
		/// </summary>
		public event AllowTClassPMDAcroSharingEventHandler AllowTClassPMDAcroSharingEvent;
		private bool _allowTClassPMDAcroSharing ;
		public bool AllowTClassPMDAcroSharing {get {return _allowTClassPMDAcroSharing;}}


		public void SetAllowTClassPMDAcroSharing ( object owner, bool newval)
		{
			if ((_allowTClassPMDAcroSharing != newval)){
				_allowTClassPMDAcroSharing  =  newval;
				if ( this.AllowTClassPMDAcroSharingEvent != null)
				{
					this.AllowTClassPMDAcroSharingEvent ( this, owner);
				}
			}
		}


		public delegate void AllowVT2SharingEventHandler( object sub, object owner);
		public event AllowVT2SharingEventHandler AllowVT2SharingEvent;
		private bool _allowVT2Sharing ;
		public bool AllowVT2Sharing {get {return _allowVT2Sharing;}}

		public void SetAllowVT2Sharing ( object owner, bool newval)
		{
			if ((_allowVT2Sharing != newval)){
				_allowVT2Sharing  =  newval;
				if ( this.AllowVT2SharingEvent != null)
				{
					this.AllowVT2SharingEvent ( this, owner);
				}
			}
		}


		public delegate void AllowOverlapDownloadEventHandler( object sub, object owner);
		public event AllowOverlapDownloadEventHandler AllowOverlapDownloadChangeEvent;
		private bool _allowOverlapDownload ;
		public bool AllowOverlapDownload {get {return _allowOverlapDownload;}}

		public void SetAllowOverlapDownload ( object owner, bool newval)
		{
			if ((_allowOverlapDownload != newval)){
				_allowOverlapDownload  =  newval;
				if ( this.AllowOverlapDownloadChangeEvent != null)
				{
					this.AllowOverlapDownloadChangeEvent ( this, owner);
				}
			}
		}

		public delegate void AllowNoneRequiredTowerEventHandler( object sub, object owner);
		public event AllowNoneRequiredTowerEventHandler AllowNoneRequiredTowerChangeEvent;
		private bool _allowNoneRequiredTower ;
		public bool AllowNoneRequiredTower {get {return _allowNoneRequiredTower;}}

		public void SetAllowNoneRequiredTower ( object owner, bool newval)
		{
			if ((_allowNoneRequiredTower != newval)){
				_allowNoneRequiredTower  =  newval;
				if ( this.AllowNoneRequiredTowerChangeEvent != null)
				{
					this.AllowNoneRequiredTowerChangeEvent ( this, owner);
				}
			}
		}

		/// <summary>
		/// Bool fields already default to false; these assignments spell out the starting state
		/// every handler sees before the first change.
		/// </summary>
		public RandDOptions()
		{
            _allowTClassDownload = false;
            _allowTClassPMDAcroSharing = false;
            _allowVT2Sharing = false;
            _allowOverlapDownload = false;
            _allowNoneRequiredTower = false;
            _allowUnknownMaterialDownload = false;
        }

	}

}
