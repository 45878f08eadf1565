/*
 * Event data that carries a single PartCopyInPack, fixed at construction in a read-only field.
 */
using System;

namespace Telnedex.Parts.STLPacking
{
    public class PartCopyEventArgs : EventArgs
    {
        public readonly PartCopyInPack PartCopy;

        public PartCopyEventArgs(PartCopyInPack partCopy)
        {
            PartCopy = partCopy;
        }
    }
}
