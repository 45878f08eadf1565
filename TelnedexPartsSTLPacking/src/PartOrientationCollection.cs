/*
 * Holds a part's list of orientations plus a default thumbnail, and finds an orientation's list
 * position from its three angles.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Telnedex.Parts.STLPacking
{
    public class PartOrientationCollection
    {
        public ObservableCollection<OrientationInfo> OrientList;
        public System.Windows.Media.Imaging.BitmapSource DefaultThumbnail;

        public PartOrientationCollection()
        {
            this.OrientList = new ObservableCollection<OrientationInfo>();
        }

        /// <summary>
        /// Compares all three angles by exact equality and keeps scanning after a match, so the
        /// last match wins; returns -1 when nothing matches or the list is empty.
        /// </summary>
        public int FindIndexOfOrientation(double orientX, double orientY, double orientZ)
        {
            int res = -1;
            for (int i = 0; i < OrientList.Count; i++)
            {
                if (OrientList[i].OrientX == orientX && OrientList[i].OrientY == orientY && OrientList[i].OrientZ == orientZ)
                {
                    res = i;
                }
            }
            return res;
        }
    }
}
