/*
 * Event data carrying a Pack and its PackView3D in read-only fields, both set once by the
 * constructor.
 */
using System;

namespace Telnedex.Parts.STLPacking
{
    public class PackEventArgs : EventArgs
    {
        public readonly PackView3D PackView;
        public readonly Pack Pack;

        public PackEventArgs(Pack pack, PackView3D packView)
        {
            Pack = pack;
            PackView = packView;
        }
    }
}
