/*
 * Event data that carries one PartInPack in a read-only field set by the constructor.
 */
using System;

namespace Telnedex.Parts.STLPacking
{
    public class PartEventArgs : EventArgs
    {
        public readonly PartInPack Part;

        public PartEventArgs(PartInPack part)
        {
            Part = part;
        }
    }
}
