/*
 * Stores a three-component size array and a scale value, each with its own change event. The
 * string SetSize parses three space-separated numbers and hands them to the array SetSize, which
 * copies them into the existing array and raises StlSizeChangeEvent only if any component differs.
 * SetScale can also send a set stlScale command through Module1.doInsightCmd before raising
 * StlScaleChangeEvent.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;

using System.Globalization;


namespace commonnet
{
	public class StlSize
	{
		public delegate void StlSizeEventHandler( object subj, object owner);
		public event StlSizeEventHandler StlSizeChangeEvent;

		private float[] _stlSize ;
		public float[] Size {get {return _stlSize;}}

		public StlSize()
		{
            _stlSize = new float[3];
            _stlSize[0] = 0.0f;
            _stlSize[1] = 0.0f;
            _stlSize[2] = 0.0f;
            _stlScale = 0.0f;
		}


		public void SetSize ( object owner, String newval)
		{
			float[] floatVal = new float[3];
			// Splits on runs of spaces, so "10.5 20 30" gives {10.5, 20, 30}; fewer than three
			// tokens throws an index error, and a leading space yields an empty first token that
			// fails to convert.
			string [] TokenSize = System.Text.RegularExpressions.Regex.Split (newval, "[ ]+" );
			float Z = (float) Convert.ToDouble( TokenSize[0], CultureInfo.InvariantCulture );  
			floatVal[0] = Z;
			float Y = (float) Convert.ToDouble( TokenSize[1], CultureInfo.InvariantCulture ); 
			floatVal[1] = Y; 
			float X = (float) Convert.ToDouble( TokenSize[2], CultureInfo.InvariantCulture ); 
			floatVal[2] = X; 

			SetSize( owner, floatVal);
		}
		
		public void SetSize ( object owner, float[] newval)
		{

			float[] thisSize;
			float tmp = newval[0];
			// Writes into the same array that Size returns, so callers holding that reference see
			// the new values.
			thisSize = _stlSize;
			if (tmp != thisSize[0]
				|| newval[1] != thisSize[1]
				|| newval[2] != thisSize[2]
				){


                thisSize[0] = tmp;
                thisSize[1] = newval[1];
                thisSize[2] = newval[2];

				if ( this.StlSizeChangeEvent != null)
				{
					this.StlSizeChangeEvent ( this, owner);
				}
				 
			} 
		}

		private float _stlScale = 0f;
		public float Scale {get {return _stlScale;}}

		public delegate void StlScaleEventHandler( object sub, object owner);
		public event StlScaleEventHandler StlScaleChangeEvent;

		public void SetScale ( object owner, float newval, bool updateInsight)
		{
			float oldval = _stlScale;
			if ((float) newval != oldval ){

				_stlScale = newval;
				if ( updateInsight){
                    StringBuilder updateScale = new StringBuilder();
                    updateScale.AppendFormat("set stlScale {0}", Convert.ToString(_stlScale, CultureInfo.InvariantCulture));
                
				    Module1.doInsightCmd ( updateScale.ToString(),null,0);
                }

				if ( this.StlScaleChangeEvent != null)
				{
					this.StlScaleChangeEvent ( this, owner);
				}

			}
		}
    }
}
