/*
 * Holds a layer-resolution string and raises SliceHeightChangeEvent, with the caller's owner,
 * whenever SetLayerResolution stores a different value.
 */
using System;
using System.Windows.Forms;



namespace commonnet
{
	public class LayerResolution
	{
		public delegate void LayerResolutionEventHandler( object subj, object owner);
		public event LayerResolutionEventHandler SliceHeightChangeEvent;

		private string _layerResolution = "";
		public string layerResolution {get {return _layerResolution;}}

		public LayerResolution()
		{
            _layerResolution = "";
        }


		public void SetLayerResolution ( object owner, String newval)
		{
			// A stored null counts as changed, so after a null is stored every call reassigns and
			// raises the event.
			if ( (_layerResolution == null)
				||(!_layerResolution.Equals(newval))
				)
			{
                _layerResolution = newval;
				if ( this.SliceHeightChangeEvent != null)
				{
					this.SliceHeightChangeEvent ( this, owner);
				}

			}
		}


	}
}
