using System;
using System.Management;
using System.Collections;
using System.Collections.Generic;
using ModelServerTypes;
using ModelServer.Data;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Library.Data;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Interop;
using OBDAVIA.Library.License;
using InsightDll = ModelServerTypes.InsightDll;

namespace OBDAVIA.Library
{
	/// <summary>
	/// Modeler (business object) holds all information about a modeler, including the
	/// current status of the modeler.  All of this information is populated from the
	/// modeler or database and is read only to the client (UI).
	/// </summary>
	[Serializable()]
	public class Modeler
	{
		/// <summary>
		/// When set to true, the status is replaced with a fresh empty SafeModelerStatus, so no
		/// stale job, queue or material data outlives the connection.
		/// </summary>
		private bool disconnected;

		private string name;
		private string type;
		private string ipAddress;
		private string location;
		private string udn;
		private SafeModelerStatus modelerStatus = new SafeModelerStatus();
		/// <summary>
		/// Eight bytes to match the row-version column read by ModelerHistory; it is passed back to
		/// tell whether a newer status exists.
		/// </summary>
		private byte[] statusTimestamp = new byte[8];
		private ModelerHistoryList modelerHistoryList;

		public Modeler(string name, string type, string ipAddress, string location, string udn)
		{
			this.name = name;
			this.type = type;
			this.ipAddress = ipAddress;
			this.location = location;
			this.udn = udn;
		}

		public bool Disconnected
		{
			get
			{
				return disconnected;
			}
			set
			{
				disconnected = value;
				if (disconnected)
					modelerStatus = new SafeModelerStatus();
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Returns the encoded type. For display use the Type property.
		/// </summary>
		public string InternalType
		{
			get { return type; }
			set { type = value; }
		}

		public string Type
		{
			get { return ModelerUtils.GetModelerDisplayType(type); }
		}

		public string IPAddress
		{
			get { return ipAddress; }
			set { ipAddress = value; }
		}

		public string Location
		{
			get { return location; }
			set { location = value; }
		}

		public string UDN
		{
			get { return udn; }
			set {udn = value; }
		}

		public SafeModelerStatus ModelerStatus
		{
			get { return modelerStatus; }
			set {modelerStatus = value; }
		}

		public ModelerHistoryList ModelerHistory
		{
			get { return modelerHistoryList; }
			set { modelerHistoryList = value; }
		}

		public byte[] StatusLastModified
		{
			get { return statusTimestamp; }
			set { statusTimestamp = value; }
		}

		/// <summary>
		/// True for "Pause", "Out of Material" or an ERROR explanation. Status is checked first, so
		/// a disconnected modeler never matches the two status strings.
		/// </summary>
		public bool NeedsAttention
		{
			get
			{
				if (Status == "Pause")
					return true;
				else if (Status == "Out of Material")
					return true;
				else if (modelerStatus.ExplanationType.StartsWith("ERROR"))
					return true;
				else return false;
			}
		}

		public string Errors
		{
			get
			{
				if (modelerStatus.ExplanationType.StartsWith("ERROR"))
					return modelerStatus.Explanation;
				else return string.Empty;
			}
		}

		/// <summary>
		/// Only the first queue entry is checked for a warning, and only when the queue is not
		/// empty.
		/// </summary>
		public bool HasWarnings
		{
			get
			{
				if (modelerStatus.ExplanationType.StartsWith("WARNING"))
					return true;
				if (modelerStatus.Queue.Count > 0)
				{
					if (modelerStatus.Queue[0].warning.Length > 0)
						return true;
					else return false;
				}
				return false;
			}
		}

		/// <summary>
		/// Like HasWarnings, this reads Queue[0] only when the queue is not empty.
		/// </summary>
		public string Warnings
		{
			get
			{
				string sWarning = string.Empty;
				if (modelerStatus.ExplanationType.StartsWith("WARNING"))
					sWarning += modelerStatus.CurrentJob.jobName + " " + modelerStatus.Explanation;
				else if (modelerStatus.Queue.Count > 0)
				{
					ModelerStatus.QueueItemRow partStatus = modelerStatus.Queue[0];
					if (partStatus.warning.Length > 0)
						sWarning += partStatus.jobName + " " + partStatus.warning;
				}
				return sWarning;
			}
		}

		/// <summary>
		/// Same rule as Warnings but without the job name prefix. It also reads Queue[0] only when
		/// the queue is not empty.
		/// </summary>
		public string WarningString
		{
			get
			{
				if (modelerStatus.ExplanationType.StartsWith("WARNING"))
					return modelerStatus.Explanation;
				else
				{
					if (modelerStatus.Queue.Count == 0)
						return string.Empty;
					ModelerStatus.QueueItemRow partStatus = modelerStatus.Queue[0];
					if (partStatus.warning.Length > 0)
						return partStatus.warning;
					else return string.Empty;
				}
			}
		}
		public string Status
		{
			get
			{
				if (Disconnected)
					return "Disconnected";
				else
					return this.modelerStatus.Status;
			}
		}

		public string Explanation
		{
			get { return modelerStatus.Explanation; }
		}

		public int CurrentOBDAVIAJobID
		{
			get { return modelerStatus.CurrentOBDAVIAJobID; }
		}

		/// <summary>
		/// Returns the jobname on the modeler.
		/// </summary>
		public string CurrentJobID
		{
			get { return modelerStatus.CurrentJobID; }
		}

		public string CurrentQueueID
		{
			get { return modelerStatus.CurrentQueueID; }
		}

		public string JobName
		{
			get { return modelerStatus.JobName; }
		}

		public string JobOwner
		{
			get { return modelerStatus.JobOwner; }
		}

		public string PartTip
		{
			get { return modelerStatus.PartTip; }
		}

		public string ModelMaterial
		{
			get { return modelerStatus.ModelMaterial; }
		}

		public string SupportMaterial
		{
			get { return modelerStatus.SupportMaterial; }
		}

		public string SupportTip
		{
			get { return modelerStatus.SupportTip; }
		}

		/// <summary>
		/// Server times are shifted by the gap between the local clock and the server clock.
		/// Example: local 10:05 and server 10:00 gives +5 min, so a server start of 09:30 shows as
		/// 09:35.
		/// </summary>
		public string StartTime
		{
			get 
			{
				if (modelerStatus.CurrentJob == null)
					return string.Empty;

				// This is the case where the server returned null because the read job was corrupt.
				if (modelerStatus.CurrentJob.startTime < new DateTime(2000, 1, 1))
				{
					return string.Empty;
				}

				DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0); // get rid of seconds
				TimeSpan offset = now.Subtract(modelerStatus.ServerTime);  // so we can adjust for server time stamps def.
				DateTime startTimeOffset = modelerStatus.CurrentJob.startTime.Add(offset);
				return startTimeOffset.ToShortDateString() + " " + startTimeOffset.ToShortTimeString();
            }
		}

		/// <summary>
		/// Empty whenever StartTime is empty. When a TimeRemaining is reported, the end is local
		/// now plus that value; otherwise it is the server end time shifted like StartTime.
		/// </summary>
		public string EndTime
		{
			get 
			{
				if (modelerStatus.CurrentJob == null)
					return string.Empty;
				if(StartTime.Equals(string.Empty))
					return string.Empty;
				string formattedEndTime;
				try
				{
					if (TimeRemaining.Equals(string.Empty))
					{
						DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0); // get rid of seconds
						TimeSpan offset = now.Subtract(modelerStatus.ServerTime);  // so we can adjust for server time stamps def.
						DateTime endTimeOffset = modelerStatus.CurrentJob.endTime.Add(offset);
						formattedEndTime = endTimeOffset.ToShortDateString() + " " + endTimeOffset.ToShortTimeString();
					}
					else
					{
						// TimeRemaining is taken as "hours:minutes". For example "2:15" ends 2 h
						// 15 min from now. A bad format throws and is caught below, which yields
						// an empty string.
						TimeSpan timeRemaining = new TimeSpan(int.Parse(TimeRemaining.Split(':')[0]), int.Parse(TimeRemaining.Split(':')[1]), 0);
						DateTime endTimeLocal = DateTime.Now.Add(timeRemaining);
						DateTime endTimeOffset = endTimeLocal;
						formattedEndTime = endTimeOffset.ToShortDateString() + " " + endTimeOffset.ToShortTimeString();
					}
				}
				catch (Exception ex)
				{
					Log.Write(string.Format("Exception in EndTime, message: {0}, source: {1}", ex.Message, ex.Source));
					formattedEndTime = string.Empty;
				}
				return formattedEndTime;
            }
		}

		public string ElapsedTime
		{
			get { return modelerStatus.ElapsedTime; }
		}

		public string TimeRemaining
		{
			get { return modelerStatus.TimeRemaining; }
		}

		public string Layer
		{
			get { return modelerStatus.Layer; }
		}

		public float ModelMaterialTotalPart
		{
			get { return modelerStatus.ModelMaterialTotalPart; }
		}

		public float ModelMaterialRemainingPart
		{
			get { return modelerStatus.ModelMaterialRemainingPart; }
		}

		public float ModelMaterialRemainingSpool
		{
			get { return modelerStatus.ModelMaterialRemainingSpool; }
		}

		public float SupportMaterialTotalPart
		{
			get { return modelerStatus.SupportMaterialTotalPart; }
		}

		public float SupportMaterialRemainingPart
		{
			get { return modelerStatus.SupportMaterialRemainingPart; }
		}

		public float SupportMaterialRemainingSpool
		{
			get { return modelerStatus.SupportMaterialRemainingSpool; }
		}

		public ModelerStatus.QueueItemDataTable Queue
		{
			get { return modelerStatus.QueueItem; }
		}
		public int ModCount
		{
			get { return modelerStatus.ModCount; }
		}
		public int QueuIndexAdjust
		{
			get { return modelerStatus.QueueIndexAdjust; }
		}

		public string ControllerCMBVersion
		{
			get { return modelerStatus.controllerCMBVersion; }
		}

		/// <summary>
		/// Given a job (which is in the queue of this modeler), return the jobid
		/// It will be a string of the form 'jobname [seq num]'.  The [seq num] is
		/// the index starting from 1 of the job as it appears in the queue.
		/// </summary>
		public string GetQueueJobID(Job job)
		{
			ModelerStatus.QueueItemRow row = modelerStatus.GetQueueItem(job.JobID, job.QueueID);
			if (row != null)
			{
				return row.jobid;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Matches on the OBDAVIA job id when it is positive, or else on the queue id when it is
		/// non-empty. This keeps defaults of 0 or "" from matching.
		/// </summary>
		public bool IsCurrentJob(Job job)
		{
			if (job == null)
				return false;
			if (job.JobID == this.CurrentOBDAVIAJobID && job.JobID > 0)
				return true;
			if (job.QueueID == this.CurrentQueueID && job.QueueID.Length > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Off unless the app setting is exactly "on". Any read failure leaves it off.
		/// </summary>
		private bool AllowLFFSMismatch
		{
			get
			{
				bool ret = false;
				try
				{
					string setting = System.Configuration.ConfigurationManager.AppSettings["AllowLFFSMismatch"];
					if (setting == "on")
						ret = true;
				}
				catch (Exception e)
				{
					Log.Write(string.Format("OBDAVIA EXCEPTION Modeler AllowLFFSMismatch message: {0}", e.Message));
				}
				return ret;
			}
		}

		/// <summary>
		/// On unless the app setting is exactly "off". This is the opposite default of
		/// AllowLFFSMismatch.
		/// </summary>
		private bool AllowTClassMismatch
		{
			get
			{
				bool ret = true;
				try
				{
					string setting = System.Configuration.ConfigurationManager.AppSettings["AllowTClassMismatch"];
					if (setting == "off")
						ret = false;
				}
				catch (Exception e)
				{
					Log.Write(string.Format("OBDAVIA EXCEPTION Modeler AllowTClassMismatch message: {0}", e.Message));
				}
				return ret;
			}
		}

		/// <summary>
		/// This method is used to check If a job compatible with this modeler.
		/// Although checkmodelertype based on part match needs to be done outside this function
		/// </summary>
		public bool IsCompatibleModeler(string modelerType)
		{
			bool ret = false;
			if (this.type.Equals(modelerType))
				ret = true;
			else
			{
				// Any mismatch involving "lffs" or "f900" is rejected outright unless
				// AllowLFFSMismatch is on. Otherwise the class checks below still have to pass.
				if (this.type.Equals("lffs") ||
					modelerType.Equals("lffs") ||
					this.type.Equals("f900") ||
					modelerType.Equals("f900"))
				{
					if (AllowLFFSMismatch == false)
						return false;
				}

				// An exception from the interop checks is logged and the result stays false.
				try
				{
					if (InsightDll.isModelerTNotVT2ClassChar(this.type) && InsightDll.isModelerTNotVT2ClassChar(modelerType))
						ret = true;
					else if (InsightDll.isModelerVT2ClassChar(this.type) && InsightDll.isModelerVT2ClassChar(modelerType))
						ret = true;
					else if (this.AllowTClassMismatch && InsightDll.isModelerTClassChar(this.type) && InsightDll.isModelerTClassChar(modelerType))
						ret = true;
				}
				catch (Exception e)
				{
					Log.Write(string.Format("OBDAVIA EXCEPTION Modeler IsCompatibleModeler type: {0}, modelerType: {1}; message: {2}", this.type, modelerType, e.Message));
				}
			}

			return ret;
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
