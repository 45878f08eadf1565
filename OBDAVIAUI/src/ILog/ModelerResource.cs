using System.Text;
using ILOG.Views.Gantt.Data;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog
{
    /// <summary>
    /// One row of the schedule: a modeler. The table columns are bound by name to the string
    /// properties below (SystemView's MappingNames), which read the modeler's last status.
    /// </summary>
    public class ModelerResource : SimpleResource
    {
        private Modeler modeler;

        public ModelerResource(SimpleGanttModel model, Modeler modeler) : base(model)
        {
            this.Modeler = modeler;
        }

        public Modeler Modeler
        {
            get { return modeler; }
            set
            {
                modeler = value;
                this.ID = modeler.Name;
                this.Name = modeler.Name;
            }
        }

        public string Status { get { return modeler.Status; } }
        public string JobName { get { return modeler.JobName; } }
        public string JobOwner { get { return modeler.JobOwner; } }
        public string StartTime { get { return modeler.StartTime; } }
        public string EndTime { get { return modeler.EndTime; } }
        public string ElapsedTime { get { return modeler.ElapsedTime; } }
        public string TimeRemaining { get { return modeler.TimeRemaining; } }
        public string Layer { get { return modeler.Layer; } }
        public string ModelMaterial { get { return modeler.ModelMaterial; } }
        public string PartTip { get { return modeler.PartTip; } }
        public string SupportMaterial { get { return modeler.SupportMaterial; } }
        public string SupportTip { get { return modeler.SupportTip; } }
        public string Location { get { return modeler.Location; } }
        public string Type { get { return modeler.Type; } }
        public string IPAddress { get { return modeler.IPAddress; } }
        public string UDN { get { return modeler.UDN; } }

        // Volumes in the user's display units: "<number> <unit>", the form SortRowComparer parses.
        public string ModelMaterialTotalPart { get { return Volume(modeler.ModelMaterialTotalPart); } }
        public string ModelMaterialRemainingPart { get { return Volume(modeler.ModelMaterialRemainingPart); } }
        public string ModelMaterialRemainingSpool { get { return Volume(modeler.ModelMaterialRemainingSpool); } }
        public string SupportMaterialTotalPart { get { return Volume(modeler.SupportMaterialTotalPart); } }
        public string SupportMaterialRemainingPart { get { return Volume(modeler.SupportMaterialRemainingPart); } }
        public string SupportMaterialRemainingSpool { get { return Volume(modeler.SupportMaterialRemainingSpool); } }

        private static string Volume(float volume)
        {
            commonnet.DisplayUnits units = OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits;
            return string.Format("{0} {1}", units.VolumeToDisplayUnits(volume).ToString("N2"), units.CubicVolumeUnits);
        }

        /// <summary>
        /// What of the job does not match this modeler: its system type and the materials and
        /// tips loaded. Empty when everything matches; otherwise one line per mismatch, each
        /// starting on a new line.
        /// </summary>
        public string GetTargetMismatches(Job job)
        {
            StringBuilder sb = new StringBuilder();
            if (job.JobFile != null && job.JobFile.MachineType.Length > 0 && !modeler.IsCompatibleModeler(job.JobFile.MachineType))
                sb.AppendFormat("\nSystem type: job {0}, modeler {1}", job.JobFile.MachineType, modeler.Type);
            Mismatch(sb, "Model material", job.PartMaterial, modeler.ModelMaterial);
            Mismatch(sb, "Model tip", job.PartTip, modeler.PartTip);
            Mismatch(sb, "Support material", job.SupportMaterial, modeler.SupportMaterial);
            Mismatch(sb, "Support tip", job.SupportTip, modeler.SupportTip);
            return sb.ToString();
        }

        private static void Mismatch(StringBuilder sb, string what, string jobValue, string modelerValue)
        {
            // Only a value both sides know can mismatch.
            if (string.IsNullOrEmpty(jobValue) || string.IsNullOrEmpty(modelerValue))
                return;
            if (string.Compare(jobValue.Trim(), modelerValue.Trim(), true) != 0)
                sb.AppendFormat("\n{0}: job {1}, modeler {2}", what, jobValue, modelerValue);
        }
    }
}
