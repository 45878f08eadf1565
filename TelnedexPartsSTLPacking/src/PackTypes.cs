/*
 * Declares four event-handler delegate signatures, each taking a sender object and an
 * event-argument type specific to that event.
 */
using System;

namespace Telnedex.Parts.STLPacking
{


    public delegate void RequiresRepackEventHandler(object sender, EventArgs e);
    public delegate void PartCopyEventHandler(object sender, PartCopyEventArgs e);
    public delegate void PartEventHandler(object sender, PartEventArgs e);
    public delegate void PackEventHandler(object sender, PackEventArgs e);

}
