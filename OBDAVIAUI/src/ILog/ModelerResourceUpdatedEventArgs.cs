/*
 * Carries the Modeler that an update event reports; it is set by the constructor and is read-only
 * afterward.
 */
using System;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog {
    public class ModelerResourceUpdatedEventArgs : EventArgs {
        private Modeler modeler;

        public ModelerResourceUpdatedEventArgs(Modeler modeler) {
            this.modeler = modeler;
        }
        public Modeler Modeler{
            get { return modeler; }
        }
    }
}
