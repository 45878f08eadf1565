namespace ILOG.Views.Gantt.Data
{
    using System;
	using ILOG.Views.Gantt;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Collections;
	using System.Xml;
    /// <summary>
    /// Implements methods to serialize all the content of a <see cref="T:ILOG.Views.Gantt.ProjectSchedulingModel"/> scheduling model to XML.<p/>
    /// </summary>
	[Description("Enables to serialize and deserialize the content of a Project Scheduling model to XML")]
	public class ProjectSchedulingModelSerializer : GanttModelXmlSerializer
	{
		private DateTime _computedStartDate;
		// If the start date is not specified, it will be the minimum date of all the 
		// activities

		private bool _startDateSpecified;
        // Boolean set to termine if the start date is specified

		private ArrayList _calendarsToSerialize = new ArrayList();
		// During the process of serialization, this data structure contains
		// the list of all the calendars to serialize

		private Hashtable _deserializedCalendars = new Hashtable();
		// Hashtable that contains all the calendars extractad during the 
		// deserialize process

		private bool _copyPaste;
		// True if this serializer is used by the copy-paste mecanism

        /// <summary>
        /// The default constructor.
        /// </summary>
		public ProjectSchedulingModelSerializer()
		{
		}

		/// <summary>
		/// The constructor used for copy-paste.
		/// </summary>
		/// <param name="copyPaste">Set to true to use this serializer for a copy-paste operation</param>
		public ProjectSchedulingModelSerializer(bool copyPaste){
			_copyPaste = copyPaste;
		}

        /// <summary>
        /// Fills the content of the <see cref="T:ILOG.Views.Gantt.ProjectSchedulingModel"/> object with the XML data 
        /// contained in the XmlDocument. 
        /// </summary>
        /// <param name="reader">An XML document containing the data to deserialize</param>
        /// <param name="model">An empty ProjectSchedulingModel</param>
        public override void Deserialize(System.Xml.XmlReader reader, IGanttModel model)
        {
			// _loading stays true for the whole load, so setting each property below does not
			// trigger a reschedule. The finally block resets it and schedules once even when the
			// load throws, so the model never stays in loading mode.
			try{

				if (model != null && model is ProjectSchedulingModel) {
					ProjectSchedulingModel projectModel = model as ProjectSchedulingModel;
					//Disable the automatic re-schedule during the load process
					projectModel._loading = true;
				}

				base.Deserialize (reader, model);

			}finally{
				if (model != null && model is ProjectSchedulingModel) {
					ProjectSchedulingModel projectModel = model as ProjectSchedulingModel;

					projectModel._loading = false;
					projectModel.Schedule();
				}
				// Calendar ids are only meaningful within one document, so the lookup table is
				// emptied after every load, whether it succeeded or failed.
				_deserializedCalendars.Clear();
			}

        }

		/// <summary>
		/// SerializeActivity. This method can be overridden to customize the serialization of an activity.
		/// </summary>
		/// <param name="element">The parent XML element</param>
		/// <param name="activity">An activity</param>
		/// <param name="context">A <see cref="Context"/> object holding context information during the serialization process</param>
		protected override void SerializeActivity(XmlElement element, IActivity activity, Context context)
		{
			base.SerializeActivity(element, activity, context);
			if (activity is SchedulingActivity) {
				SchedulingActivity schedulingActivity = activity as SchedulingActivity;

				XmlElement e = element.OwnerDocument.CreateElement(DurationTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.Duration)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(ActualStartTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.ActualStartTime, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(FreeSlackTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.FreeSlack)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(TotalSlackTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.TotalSlack)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(EarlyStartTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.EarlyStart, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(EarlyFinishTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.EarlyFinish, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(LateStartTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.LateStart, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(LateFinishTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.LateFinish, dateFormat)));
				element.AppendChild(e);


				// DateTime.MinValue marks "no constraint date", so the element is omitted. On load
				// a missing element leaves the default in place.
				if (schedulingActivity.ConstraintDate != DateTime.MinValue) {
					e = element.OwnerDocument.CreateElement(ConstraintDateTag);
					e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.ConstraintDate, dateFormat)));
					element.AppendChild(e);
				}

				e = element.OwnerDocument.CreateElement(ConstraintTypeTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(schedulingActivity.Constraint.ToString()));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(CriticalTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.Critical)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(PriorityTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.Priority)));
				element.AppendChild(e);

				if (schedulingActivity.Calendar != null) {
					e = element.OwnerDocument.CreateElement(CalendarIDTag);
					// The calendar id is its index in the list collected in BeforeSerializing. It
					// is resolved back through the same index when the document is loaded.
					e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(_calendarsToSerialize.IndexOf(schedulingActivity.Calendar))));
					element.AppendChild(e);
				}

				e = element.OwnerDocument.CreateElement(LevelingDelayTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.LevelingDelay)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(PreleveledStartTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.PreleveledStart, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(PreleveledEndTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.PreleveledEnd, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(BaseLineStartTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.BaselineStart, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(BaseLineEndTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.BaselineEnd, dateFormat)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(BaseLineDurationTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingActivity.BaselineDuration)));
				element.AppendChild(e);

			}
		}

		/// <summary>
		/// The strings must match the enum member names exactly, including case, because
		/// Constraint.ToString() writes them. Any other value throws an XmlException.
		/// </summary>
		private ActivityConstraintType ConvertToConstraintType(string v){
			if (v == "AsLateAsPossible")
				return ActivityConstraintType.AsLateAsPossible;
			if (v == "AsSoonAsPossible")
				return ActivityConstraintType.AsSoonAsPossible;
			if (v == "FinishNoEarlierThan")
				return ActivityConstraintType.FinishNoEarlierThan;
			if (v == "FinishNoLaterThan")
				return ActivityConstraintType.FinishNoLaterThan;
			if (v == "FinishOn")
				return ActivityConstraintType.FinishOn;
			if (v == "StartNoEarlierThan")
				return ActivityConstraintType.StartNoEarlierThan;
			if (v == "StartNoLaterThan")
				return ActivityConstraintType.StartNoLaterThan;
			if (v == "StartOn")
				return ActivityConstraintType.StartOn;

			throw new XmlException("bad constraint type specification");

		}

		/// <summary> 
		/// DeserializeActivity. This method can be overridden to customize the deserialization of an activity.
		/// </summary>
		/// <param name="activity">The XML activity element to deserialize</param>
		/// <param name = "context">A <see cref="Context"/> object holding context information during the deserialization process</param>
		/// <returns>The resulting deserialized activity</returns>
		protected override IActivity DeserializeActivity(XmlElement activity, Context context)
		{
			IActivity r = base.DeserializeActivity(activity, context);
			
			// try to specify the start date of the project if it has not been specified
            if (!_startDateSpecified) {
				// Each activity lowers the running minimum, which AfterDeserializing applies as
				// the project start when the document had no StartDate.
				_computedStartDate = TimeUtil.Min(_computedStartDate, r.StartTime);
			}
					
			if (r is SchedulingActivity) {
				SchedulingActivity schedulingActivity = r as SchedulingActivity;

				// When no Duration is stored, it is derived as the work time between start and end
				// in the standard calendar. Milestones and summaries keep whatever the base
				// deserializer set.
				if (HasNode(activity, DurationTag)) {
					schedulingActivity.Duration = GetTimeSpanValue(activity, DurationTag);
				}
				else {
					if (!schedulingActivity.Milestone && !schedulingActivity.IsSummary) {
						schedulingActivity.Duration = WorkCalendar.Standard.WorkBetween(schedulingActivity.StartTime, schedulingActivity.EndTime);
					}
				}

				if (HasNode(activity, CalendarIDTag)) {
					string id = GetNodeValue(activity, CalendarIDTag);
					if (id != null) {
						int calendarId = XmlConvert.ToInt32(id);
						// An id with no matching calendar throws. Ids are the integers written by
						// this serializer, and a non-numeric id makes XmlConvert throw a
						// FormatException.
						WorkCalendar cal = _deserializedCalendars[calendarId] as WorkCalendar;
						if (cal == null) {
							throw new XmlException ("Calendar id "+id+" no found");
						}
						schedulingActivity.Calendar = cal;
					}
				}

				if (HasNode(activity, ActualStartTag)) {
					schedulingActivity.ActualStartTime = GetDateValue(activity, ActualStartTag);
				}

				if (HasNode(activity, FreeSlackTag)) {
					schedulingActivity.SetFreeSlack(GetTimeSpanValue(activity, FreeSlackTag));
				}

				if (HasNode(activity, TotalSlackTag)) {
					schedulingActivity.SetTotalSlack(GetTimeSpanValue(activity, TotalSlackTag));
				}

				if (HasNode(activity, EarlyStartTag)) {
					schedulingActivity.SetEarlyStart(GetDateValue(activity, EarlyStartTag));
				}

				if (HasNode(activity, EarlyFinishTag)) {
					schedulingActivity.SetEarlyFinish(GetDateValue(activity, EarlyFinishTag));
				}

				if (HasNode(activity, LateStartTag)) {
					schedulingActivity.SetLateStart(GetDateValue(activity, LateStartTag));
				}

				if (HasNode(activity, LateFinishTag)) {
					schedulingActivity.SetLateFinish(GetDateValue(activity, LateFinishTag));
				}

				// Unlike most fields, this one tests the value rather than HasNode. Both test for
				// the first child element with that name.
				if (GetNodeValue(activity, ConstraintDateTag) != null) {
					schedulingActivity.ConstraintDate = GetDateValue(activity, ConstraintDateTag);
				}

				string constraint = GetNodeValue(activity, ConstraintTypeTag);
				if (constraint != null) {
					schedulingActivity.Constraint = ConvertToConstraintType(constraint);
				}

				if (HasNode(activity, CriticalTag)) {
					schedulingActivity.SetCritical(GetBooleanValue(activity, CriticalTag));
				}

				if (HasNode(activity, PriorityTag)) {
					schedulingActivity.Priority = GetInt32Value(activity, PriorityTag);
				}

				if (HasNode(activity, LevelingDelayTag)) {
					schedulingActivity.LevelingDelay = GetTimeSpanValue(activity, LevelingDelayTag);
				}

				if (HasNode(activity, PreleveledStartTag)) {
					schedulingActivity.PreleveledStart = GetDateValue(activity, PreleveledStartTag);
				}

				if (HasNode(activity, PreleveledEndTag)) {
					schedulingActivity.PreleveledEnd = GetDateValue(activity, PreleveledEndTag);
				}

				if (HasNode(activity, BaseLineStartTag)) {
					schedulingActivity.BaselineStart = GetDateValue(activity, BaseLineStartTag);
				}

				if (HasNode(activity, BaseLineEndTag)) {
					schedulingActivity.BaselineEnd = GetDateValue(activity, BaseLineEndTag);
				}

				if (HasNode(activity, BaseLineDurationTag)) {
					schedulingActivity.BaselineDuration = GetTimeSpanValue(activity, BaseLineDurationTag);
				}

			}

			return r;

		}

		/// <summary>
		/// SerializeResource. This method can be overridden to customize the serialization of a resource.
		/// </summary>
		/// <param name = "element">The element to serialize</param>
		/// <param name = "resource">A resource</param>
		/// <param name = "context">A <see cref="Context"/> object holding context information during the serialization process</param>
		protected override void SerializeResource(XmlElement element, IResource resource, Context context)
		{ 
			base.SerializeResource(element, resource, context);
			if (resource is SchedulingResource) {

				SchedulingResource schedulingResource = resource as SchedulingResource;

				XmlElement e = element.OwnerDocument.CreateElement(TypeTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(schedulingResource.Type.ToString()));
				element.AppendChild(e);

				if (schedulingResource.Calendar != null) {
					e = element.OwnerDocument.CreateElement(CalendarIDTag);
					e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(_calendarsToSerialize.IndexOf(schedulingResource.Calendar))));
					element.AppendChild(e);
				}
				
			}

		}

		/// <summary>
		/// Matches the names written by Type.ToString(). An unknown or empty value throws, so an
		/// empty type element fails the load.
		/// </summary>
		private ResourceType ConvertToResourceType(string v){
			if (v == "Work")
				return ResourceType.Work;
			if (v == "Material")
				return ResourceType.Material;

			throw new XmlException("Wrong resource type");
		}

       /// <summary> 
		/// DeserializeResource. This method can be overridden to customize the deserialization of a resource.
		/// </summary>
		/// <param name="resource">The XML resource element to deserialize</param>
		/// <param name = "context">A <see cref="Context"/> object holding context information during the deserialization process</param>
		/// <returns>The resulting deserialized resource</returns>
		protected override IResource DeserializeResource(XmlElement resource, Context context)
		{
			IResource r = base.DeserializeResource(resource, context);
			
			if (r is SchedulingResource) {
				SchedulingResource schedulingResource = r as SchedulingResource;

				if (HasNode(resource, TypeTag)) {
					schedulingResource.Type = ConvertToResourceType(GetNodeValue(resource, TypeTag));
				}
				
				if (HasNode(resource, CalendarIDTag)) {
					string id = GetNodeValue(resource, CalendarIDTag);
					if (id != null) {
						int calendarId = XmlConvert.ToInt32(id);
						WorkCalendar cal = _deserializedCalendars[calendarId] as WorkCalendar;
						if (cal == null) {
							throw new XmlException ("Calendar id "+id+" no found");
						}
						schedulingResource.Calendar = cal;
					}
				}
			}
			
			return r;
			
		}

		/// <summary>
		/// SerializeConstraint. This method can be overridden to customize the serialization of a constraint.
		/// </summary>
		/// <param name="element">An XML element</param> 
		/// <param name="constraint">A constraint</param>
		/// <param name="context">A <see cref="Context"/> object holding context information during the serialization process</param>
		protected override void SerializeConstraint(XmlElement element, IConstraint constraint, Context context)
		{
			base.SerializeConstraint(element, constraint, context);

			if (constraint is SchedulingConstraint) {
				SchedulingConstraint schedulingConstraint = constraint as SchedulingConstraint;

				XmlElement e = element.OwnerDocument.CreateElement(LagTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingConstraint.Lag)));
				element.AppendChild(e);

				e = element.OwnerDocument.CreateElement(LagFormatTag);
				e.AppendChild(element.OwnerDocument.CreateTextNode(schedulingConstraint.LagFormat.ToString()));
				element.AppendChild(e);

			}

		}

		/// <summary>
		/// The names must match LagFormat.ToString() exactly, including its spelling, or stored
		/// documents will no longer load.
		/// </summary>
		private LagFormat ConvertToLagFormat(string v){
			if (v == "Duration")
				return LagFormat.Duration;
			if (v == "EllapsedDuration")
				return LagFormat.EllapsedDuration;
			if (v == "Percentage")
				return LagFormat.Percentage;
			if (v == "EllapsedPercentage")
				return LagFormat.EllapsedPercentage;

			throw new XmlException("Wrong Lag format");
		}

		/// <summary> 
		/// DeserializeConstraint. This method can be overridden to customize the deserialization of a constraint.
		/// </summary>
		/// <param name="constraint">The XML constraint element to deserialize</param>
		/// <param name = "context">A <see cref="Context"/> object holding context information during the deserialization process</param>
		/// <returns>The constraint resulting from the deserialization</returns>
		protected override IConstraint DeserializeConstraint(XmlElement constraint, Context context)
		{
			IConstraint r = base.DeserializeConstraint(constraint, context);
			
			if (r is SchedulingConstraint) {
				SchedulingConstraint schedulingConstraint = (SchedulingConstraint) r;

				if (HasNode(constraint, LagTag)) {
					// Lag is read as an integer, matching the int that XmlConvert wrote in
					// SerializeConstraint.
					schedulingConstraint.Lag = GetInt32Value(constraint, LagTag);
				}
				
				if (HasNode(constraint, LagFormatTag)) {
					schedulingConstraint.LagFormat = ConvertToLagFormat(GetNodeValue(constraint, LagFormatTag));
				}
				
			}
			
			return r;

		}


		/// <summary>
		/// Called before the serializing process. This method can be overridden to customize additional actions.
		/// </summary>
		/// <param name="document">The xml document that is going to contain the serialized content</param>
		/// <param name="context">A <see cref="Context"/> object</param>
		protected override void BeforeSerializing(XmlDocument document, Context context)
		{
			// In the BeforeSerializing, the serializer stores the list of calendars
			// used in the current project.
			base.BeforeSerializing (document, context);

			if (context.GanttModel is ProjectSchedulingModel) {
			    GetAllCalendars(context.GanttModel as ProjectSchedulingModel);
			}

		}

		/// <summary>
		/// Called after the serializing process, the calendars full content is serialized in the 
		/// xml document.
		/// </summary>
		/// <param name="document">The xml document that is going to contain the serialized content</param>
		/// <param name="context">A <see cref="Context"/> object</param>
		protected override void AfterSerializing(XmlDocument document, Context context)
		{
			base.AfterSerializing (document, context);

			if (context.GanttModel is ProjectSchedulingModel) {
				ProjectSchedulingModel schedulingModel = context.GanttModel as ProjectSchedulingModel;				

				// Calendars are written after all other content, but they are inserted before the
				// "resources" element, so a reader meets them before any element that refers to
				// them.
				SerializeCalendars(document.DocumentElement, context);

				// Insert the project information after the calendars			
                XmlNode insertBeforeNode = document.DocumentElement.GetElementsByTagName (CalendarsTag)[0];
				
				XmlElement e;

				e = document.CreateElement(StartDateTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.StartDate, dateFormat)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);			
				
				e = document.CreateElement(CriticalThresholdTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.CriticalSlackThreshold)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);			

				e = document.CreateElement(MultipleCriticalPathTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.MultipleCriticalPath)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);			

				e = document.CreateElement(CalendarIDTag);
				// The project calendar is written by index like the others. On load it is resolved
				// only outside copy-paste.
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(_calendarsToSerialize.IndexOf(schedulingModel.Calendar))));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);

				e = document.CreateElement(DaysPerMonthTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.DaysPerMonth)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);

				e = document.CreateElement(MinutesPerDayTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.MinutesPerDay)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);

				e = document.CreateElement(MinutesPerWeekTag);
				e.AppendChild(document.DocumentElement.OwnerDocument.CreateTextNode(XmlConvert.ToString(schedulingModel.MinutesPerWeek)));
				document.DocumentElement.InsertBefore(e, insertBeforeNode);

				// The list is emptied only after every id has been written. Clearing it earlier
				// would change the result of IndexOf for the remaining elements.
				_calendarsToSerialize.Clear();
			}

		}

		/// <summary>
		/// Checks if this parent node is containing a node with this tag name.
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns true if the XML document contains the specified element</returns>
		private bool HasNode(XmlElement parent, string tagname){
			// Only element children count. Text or comment nodes with the same name are ignored,
			// and the search is limited to direct children.
			foreach(XmlNode e in parent.ChildNodes){
				if (e.Name == tagname && e is XmlElement) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the inner text of a node
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns the element value in string format</returns>
		private string GetNodeValue(XmlElement parent, string tagname){
			// The indexer returns the first child element with this name, so duplicate elements
			// after the first are ignored. InnerText of an empty element is "", not null.
			XmlNode n = parent[tagname];
			if (n != null)
				return n.InnerText;
			
			return null;

		}
		
		/// <summary>
		/// Returns the DateTime value of a node
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns the element value in DateTime format</returns>
		private DateTime GetDateValue(XmlElement parent, string tagname){
			// The getters treat a missing element as a hard error. Callers test HasNode first when
			// the field is optional.
			string v = GetNodeValue(parent, tagname);
			if (v == null) {
				throw new XmlException("Missing "+tagname+" element");
			}return XmlConvert.ToDateTime(v, dateFormat);
		}

		/// <summary>
		/// Returns the int value of a node
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns the element value in int format</returns>
		private int GetInt32Value(XmlElement parent, string tagname){
			string v = GetNodeValue(parent, tagname);
			if (v == null) {
				throw new XmlException("Missing "+tagname+" element");
			}
			return XmlConvert.ToInt32(v);
		}
		/// <summary>
		/// Returns the boolean value of a node
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns the element value in Booelan format</returns>
		private bool GetBooleanValue(XmlElement parent, string tagname){
			string v = GetNodeValue(parent, tagname);
			if (v == null) {
				throw new XmlException("Missing "+tagname+" element");
			}
			return XmlConvert.ToBoolean(v);
		}

		/// <summary>
		/// Returns the TimeSpan value of a node
		/// </summary>
		/// <param name="parent">The parent XML element</param>
		/// <param name="tagname">The tag name of the child element</param>
		/// <returns>Returns the element value in TimeSpan format</returns>
		private TimeSpan GetTimeSpanValue(XmlElement parent, string tagname){
			string v = GetNodeValue(parent, tagname);
			if (v == null) {
				throw new XmlException("Missing "+tagname+" element");
			}
			return XmlConvert.ToTimeSpan(v);
		}

		/// <summary>
		/// Called before the deserializing process.
		/// </summary>
		/// <param name="document">The xml document that is containing the serialized content</param>
		/// <param name="context">A <see cref="Context"/> object</param>
		protected override void BeforeDeserializing(XmlDocument document, Context context)
		{
			// a ProjectModel is used, so the members from this model have to be restored
			base.BeforeDeserializing (document, context);

			if (context.GanttModel is ProjectSchedulingModel) {
				ProjectSchedulingModel schedulingModel = context.GanttModel as ProjectSchedulingModel;

				// Deserialize all the calendars from the XML document
				DeserializeCalendars(document, schedulingModel, context);
                // Base calendars from the document that the model does not hold yet are added.
                // Instances matched to existing ones are already in the collection and are skipped
                // by the Contains check.
                foreach (WorkCalendar cal in _deserializedCalendars.Values) {
					if (cal.IsBaseCalendar && !schedulingModel.BaseCalendars.Contains(cal)) {
						schedulingModel.BaseCalendars.Add(cal);
					}
				}
				
				//  Main calendar
				if (!_copyPaste) {
					
					string id = GetNodeValue(document.DocumentElement, CalendarIDTag);
					if (id != null) {
						int calendarId = XmlConvert.ToInt32(id);
						WorkCalendar cal = _deserializedCalendars[calendarId] as WorkCalendar;
						if (cal == null) {
							throw new XmlException ("cannot find calendar with id "+id);
						}
						schedulingModel.Calendar = cal;
					}

				}

				// Start date rules: a stored StartDate is applied only outside copy-paste. When it
				// is absent on a full load, the start date is computed as the earliest activity
				// start, beginning from DateTime.MaxValue so the first activity always lowers it.
				// In copy-paste it counts as specified, so nothing is computed.
				if (HasNode(document.DocumentElement, StartDateTag)) {
					DateTime d = GetDateValue(document.DocumentElement, StartDateTag); 
					if (!_copyPaste) {
						schedulingModel.StartDate = d;
						
					}
					// A stored StartDate is still marked specified in copy-paste mode, so the
					// pasted activities do not compute a new start.
					_startDateSpecified = true;
				}
				else {
					if (!_copyPaste) {
						_computedStartDate = DateTime.MaxValue;
						_startDateSpecified = false;
					}
					else {
						_startDateSpecified = true;
					}
				}
				
				if (!_copyPaste) {

					if (HasNode(document.DocumentElement, CriticalThresholdTag)) {
						schedulingModel.CriticalSlackThreshold = GetTimeSpanValue(document.DocumentElement, CriticalThresholdTag);
					}

					if (HasNode(document.DocumentElement, MultipleCriticalPathTag)) {
						schedulingModel.MultipleCriticalPath = GetBooleanValue(document.DocumentElement, MultipleCriticalPathTag);
					}

					if (HasNode(document.DocumentElement, DaysPerMonthTag)) {
						schedulingModel.DaysPerMonth = GetInt32Value(document.DocumentElement, DaysPerMonthTag);
					}

					if (HasNode(document.DocumentElement, MinutesPerDayTag)) {
						schedulingModel.MinutesPerDay = GetInt32Value(document.DocumentElement, MinutesPerDayTag);
					}

					if (HasNode(document.DocumentElement, MinutesPerWeekTag)) {
						schedulingModel.MinutesPerWeek = GetInt32Value(document.DocumentElement, MinutesPerWeekTag);
					}

				}
			}
		}

		/// <summary>
		/// Two passes are needed because a derived calendar refers to its base by id, and the base
		/// must already be in _deserializedCalendars when the derived one is built, whatever order
		/// the Calendar elements appear in. Previous entries are dropped first, so ids from an
		/// earlier load cannot resolve here.
		/// </summary>
		private void DeserializeCalendars(XmlDocument document, ProjectSchedulingModel model, Context context)
		{
            _deserializedCalendars.Clear();

			// get all base calendars
			foreach (XmlElement calElem in document.GetElementsByTagName(CalendarTag)) {
				string name = calElem.GetAttribute(NameAttribute);
				int id = XmlConvert.ToInt32(calElem.GetAttribute(IDAttribute));
				bool isBaseCalendar = XmlConvert.ToBoolean(calElem.GetAttribute(IsBaseCalendarAttribute));
				if (isBaseCalendar) {
					WorkCalendar calendar = new WorkCalendar(name, null);
					DeserializeCalendarContent(calElem, calendar);
					// Try to find if the calendar is not already present in the project calendars collection
                    foreach (WorkCalendar cal in model.BaseCalendars) {
						if (cal.Equals(calendar)) {
							calendar = cal;
							break;
						}												 
					}
					
					_deserializedCalendars[id] = calendar;					
				}			
			}
			
			// get shared calendars
            foreach (XmlElement calElem in document.GetElementsByTagName(CalendarTag))
            {
				string name = calElem.GetAttribute(NameAttribute);
				int id = XmlConvert.ToInt32(calElem.GetAttribute(IDAttribute));
				bool isBaseCalendar = XmlConvert.ToBoolean(calElem.GetAttribute(IsBaseCalendarAttribute));
				if (!isBaseCalendar) {
					// A derived calendar must carry baseCalendarId, and that id must name a base
					// calendar read in the first pass, otherwise the load fails with an
					// XmlException.
					int isBaseCalendarId = XmlConvert.ToInt32(calElem.GetAttribute(BaseCalendarIDAttribute));
					if (_deserializedCalendars[isBaseCalendarId] == null) {
						throw new XmlException("base calendar of id"+isBaseCalendarId+" not found");
					}
					WorkCalendar baseCal = _deserializedCalendars[isBaseCalendarId] as WorkCalendar;
					// The calendar is created on its base before its own content is read, so the
					// week days and periods read next override the inherited settings.
					WorkCalendar cal = new WorkCalendar(name, baseCal);
					_deserializedCalendars[id] =  cal;
					DeserializeCalendarContent(calElem, cal);
				}
			}
	

			
		}

		/// <summary>
		/// Matches DayOfWeek.ToString(), which SerializeDayOfWeek writes. The comparison is
		/// case-sensitive.
		/// </summary>
		private DayOfWeek ToDayOfWeek(string v){
			if (v == "Monday")
				return DayOfWeek.Monday;
			if (v == "Tuesday")
				return DayOfWeek.Tuesday;
			if (v == "Wednesday")
				return DayOfWeek.Wednesday;
			if (v == "Thursday")
				return DayOfWeek.Thursday;
			if (v == "Friday")
				return DayOfWeek.Friday;
			if (v == "Saturday")
				return DayOfWeek.Saturday;
			if (v == "Sunday")
				return DayOfWeek.Sunday;

			throw new XmlException("bad day of week");

		}

		/// <summary>
		/// GetElementsByTagName searches all descendants, so WeekDay and Period elements are found
		/// under their WeekDays and Periods wrappers. A working day or period with no WorkingTime
		/// elements gets an empty array.
		/// </summary>
		private void DeserializeCalendarContent(XmlElement element, WorkCalendar calendar)
		{
			foreach (XmlElement weekDay in element.GetElementsByTagName(WeekDayTag)) {
				DayOfWeek dt = ToDayOfWeek(weekDay.GetAttribute(DayTypeAttribute));
				bool working = XmlConvert.ToBoolean(weekDay.GetAttribute(WorkingAttribute));
				
				if (!working) {
					calendar.SetNonWorking(dt);
				}
				else {
					ArrayList wt = new ArrayList();
					foreach (XmlElement wg in weekDay.GetElementsByTagName(WorkingTimeTag)) {
						TimeSpan fromTime = XmlConvert.ToTimeSpan(wg.GetAttribute(FromTimeAttribute));
						TimeSpan toTime = XmlConvert.ToTimeSpan(wg.GetAttribute(ToTimeAttribute));
						WorkingTime w = new WorkingTime(fromTime, toTime);
						wt.Add(w);
					}
					calendar.SetWorkingTimes(dt, wt.ToArray(typeof(WorkingTime)) as WorkingTime[]);
				}
				

			}


			foreach (XmlElement period in element.GetElementsByTagName(PeriodTag)) {
				DateTime fromDate = XmlConvert.ToDateTime(period.GetAttribute(FromDateAttribute), dateFormat);
				DateTime toDate = XmlConvert.ToDateTime(period.GetAttribute(ToDateAttribute), dateFormat);
				bool working = XmlConvert.ToBoolean(period.GetAttribute(WorkingAttribute));

				if (!working) {
					calendar.SetNonWorking(fromDate, toDate);
				}
				else {
					ArrayList wt = new ArrayList();
					foreach (XmlElement wg in period.GetElementsByTagName(WorkingTimeTag)) {
						TimeSpan fromTime = XmlConvert.ToTimeSpan(wg.GetAttribute(FromTimeAttribute));
						TimeSpan toTime = XmlConvert.ToTimeSpan(wg.GetAttribute(ToTimeAttribute));
						WorkingTime w = new WorkingTime(fromTime, toTime);
						wt.Add(w);
					}
					calendar.SetWorkingTimes(fromDate, toDate, wt.ToArray(typeof(WorkingTime)) as WorkingTime[]);
				}
			}
			
		}

		/// <summary>
		/// Called after the deserializing process.
		/// </summary>
		/// <param name="document">The xml document that is containing the serialized content</param>
		/// <param name="context">A <see cref="Context"/> object</param>
		protected override void AfterDeserializing(XmlDocument document, Context context)
		{
			// the start date was not specified
			base.AfterDeserializing (document, context);

			_deserializedCalendars.Clear();
            // MaxValue means no activity was read, so the model keeps its own start date. For
            // example, activities starting at 2 PM and at 9 AM on the same day give a start of 9
            // AM.
            if (!_startDateSpecified && _computedStartDate != DateTime.MaxValue  && context.GanttModel is ProjectSchedulingModel) {
				(context.GanttModel as ProjectSchedulingModel).StartDate = _computedStartDate;
			}

		}

		/// <summary>
		/// Recursion stores the base chain first, so a base calendar always gets a smaller index
		/// than the calendars derived from it. Contains keeps each calendar once, so its index is a
		/// stable id.
		/// </summary>
		private void StoreCalendar(WorkCalendar cal)
		{
			// The base calendars are stored before the calendars that derive from them
			if (cal != null) {
				StoreCalendar(cal.BaseCalendar);
				if (!_calendarsToSerialize.Contains(cal)) {
					_calendarsToSerialize.Add(cal);
				}
			}
		}

		/// <summary>
		/// Child resources are walked recursively, so calendars used at any depth of the resource
		/// tree get an id.
		/// </summary>
		private void StoreCalendar(SchedulingResource resource)
		{
			StoreCalendar(resource.Calendar);
			foreach (SchedulingResource child in resource.ChildResources) {
				StoreCalendar(child);
			}
		}

		/// <summary>
		/// The position of a calendar in _calendarsToSerialize is its id in the XML. The list must
		/// therefore be complete before any activity or resource is written, which is why it is
		/// built in BeforeSerializing.
		/// </summary>
		private void GetAllCalendars(ProjectSchedulingModel model)
		{
			_calendarsToSerialize.Clear();

			foreach (WorkCalendar cal in model.BaseCalendars) {
				StoreCalendar(cal);
			}

			foreach (SchedulingResource resource in model.Resources) {
				StoreCalendar(resource);
			}

			foreach (IActivity activity in model.Activities) {
				StoreActivityCalendars(activity);
			}

			StoreCalendar(model.Calendar);
		}

		/// <summary>
		/// Child activities are walked recursively, so calendars used at any depth of the activity
		/// tree get an id.
		/// </summary>
		private void StoreActivityCalendars(IActivity activity)
		{
			SchedulingActivity schedulingActivity = activity as SchedulingActivity;
			if (schedulingActivity != null) {
				StoreCalendar(schedulingActivity.Calendar);
			}
			foreach (IActivity child in activity.ChildActivities) {
				StoreActivityCalendars(child);
			}
		}

		private void SerializeCalendars(XmlElement element, Context context)
		{
			XmlElement calendars = element.OwnerDocument.CreateElement(CalendarsTag);
			foreach (WorkCalendar cal in _calendarsToSerialize) {
				SerializeCalendar(calendars, cal, context);
			}

			// The calendars are inserted before the resources
			XmlNodeList resources = element.GetElementsByTagName("resources");
			// If no "resources" element exists, resources[0] is null and InsertBefore appends the
			// calendars at the end.
			element.InsertBefore(calendars, resources[0]);
		}

		private void SerializeCalendar(XmlElement element, WorkCalendar calendar, Context context)
		{
			XmlElement e = element.OwnerDocument.CreateElement(CalendarTag);
			e.SetAttribute(NameAttribute, calendar.CalendarName);
			e.SetAttribute(IDAttribute, XmlConvert.ToString(_calendarsToSerialize.IndexOf(calendar)));
			e.SetAttribute(IsBaseCalendarAttribute, XmlConvert.ToString(calendar.IsBaseCalendar));
			if (!calendar.IsBaseCalendar) {
				e.SetAttribute(BaseCalendarIDAttribute, XmlConvert.ToString(_calendarsToSerialize.IndexOf(calendar.BaseCalendar)));
			}

			// A base calendar always writes all seven days. A derived calendar writes the WeekDays
			// block only when at least one day differs from its base.
			if (calendar.IsBaseCalendar ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Monday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Tuesday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Wednesday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Thursday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Friday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Saturday) ||
				!calendar.IsDefaultDayOfWeek(DayOfWeek.Sunday)) {
				XmlElement weekDays = element.OwnerDocument.CreateElement(WeekDaysTag);
				e.AppendChild(weekDays);
				SerializeDayOfWeek(weekDays, DayOfWeek.Monday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Tuesday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Wednesday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Thursday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Friday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Saturday, calendar, context);
				SerializeDayOfWeek(weekDays, DayOfWeek.Sunday, calendar, context);
			}

			SerializePeriods(e, calendar, context);
			element.AppendChild(e);
		}

		private void SerializePeriods(XmlElement element, WorkCalendar calendar, Context context)
		{
			WorkingPeriod[] periods = calendar.GetPeriods();
			// An empty Periods element is never written. On load, no Period elements simply means
			// there are no exceptions.
			if (periods.Length != 0) {
				XmlElement e = element.OwnerDocument.CreateElement(PeriodsTag);
				foreach (WorkingPeriod period in periods) {
					SerializePeriod(e, period, context);
				}
				element.AppendChild(e);
			}
		}

		private void SerializePeriod(XmlElement element, WorkingPeriod period, Context context)
		{
			XmlElement e = element.OwnerDocument.CreateElement(PeriodTag);
			e.SetAttribute(FromDateAttribute, XmlConvert.ToString(period.StartDate, dateFormat));
			e.SetAttribute(ToDateAttribute, XmlConvert.ToString(period.EndDate, dateFormat));
			e.SetAttribute(WorkingAttribute, XmlConvert.ToString(period.IsWorking));
			element.AppendChild(e);
			// Working times are written only for a working period, matching the reader, which
			// reads them only when working is true.
			if (period.IsWorking) {
				SerializeWorkingTimes(e, period.GetWorkingTimes(), context);
			}
		}

		private void SerializeDayOfWeek(XmlElement element, DayOfWeek dow, WorkCalendar calendar, Context context)
		{
			// For a derived calendar, only the days that differ from the default are written, so
			// the others keep inheriting from the base on load.
			if (calendar.IsBaseCalendar || !calendar.IsDefaultWorkingDay(dow)) {
				XmlElement e = element.OwnerDocument.CreateElement(WeekDayTag);
				e.SetAttribute(DayTypeAttribute, dow.ToString());
				e.SetAttribute(WorkingAttribute, XmlConvert.ToString(calendar.IsWorkingDay(dow)));
				if (calendar.IsWorkingDay(dow)) {
					SerializeWorkingTimes(e, calendar.GetWorkingTimes(dow), context);
				}
				element.AppendChild(e);
			}
		}

		private void SerializeWorkingTimes(XmlElement element, WorkingTime[] times, Context context)
		{
			XmlElement e = element.OwnerDocument.CreateElement(WorkingTimesTag);
			foreach (WorkingTime time in times) {
				SerializeWorkingTime(e, time, context);
			}
			element.AppendChild(e);
		}

		private void SerializeWorkingTime(XmlElement element, WorkingTime time, Context context)
		{
			XmlElement e = element.OwnerDocument.CreateElement(WorkingTimeTag);
			e.SetAttribute(FromTimeAttribute, XmlConvert.ToString(time.StartTime));
			e.SetAttribute(ToTimeAttribute, XmlConvert.ToString(time.EndTime));
			element.AppendChild(e);
		}

		private static readonly string IDAttribute = "id";
		// The attribute to identify an ID

		private static readonly string ActualStartTag = "ActualStartTime";
		// The tag used to specify the actual start date an activity

		private static readonly string NameAttribute = "name";
		// The attribute ised to specify the name of an element

		private static readonly string DurationTag = "Duration";
		// The tag used to specify the duration of an activity

		private static readonly string FreeSlackTag = "FreeSlack";
		// The tag used to specify the free slack time of an activity

		private static readonly string TotalSlackTag = "TotalSlack";
		// The tag used to specify the total slack time of an activity

		private static readonly string EarlyStartTag = "EarlyStart";
		// The tag used to specify the early start date of an activity

		private static readonly string EarlyFinishTag = "EarlyFinish";
		// The tag used to specify the early finish date of an activity

		private static readonly string LateStartTag = "LateStart";
		// The tag used to specify the late start date of an activity

		private static readonly string LateFinishTag = "LateFinish";
		// The tag used to specify the late finish date of an activity

		private static readonly string ConstraintDateTag = "ConstraintDate";
		// The tag used to specify the constraint date of an activity

		private static readonly string ConstraintTypeTag = "ConstraintType";
		// The tag used to specify the constraint type of an activity

		private static readonly string CriticalTag = "Critical";
		// The tag used to specify if an activity is part of the critical path

		private static readonly string PriorityTag = "Priority";
		// The tag used to specify the priority of an activity 

		private static readonly string LevelingDelayTag = "LevelingDelay";
		// The tag used to specify the leveling delay of an activity

		private static readonly string PreleveledStartTag = "PreleveledStart";
		// The tag used to specify the pre-leveled start date of an activity 

		private static readonly string PreleveledEndTag = "PreleveledEnd";
		// The tag used to specify the pre-leveled end date of an activity 

		private static readonly string BaseLineStartTag = "BaselineStart";
		// The tag used to specify the baseline start date of an activity 

		private static readonly string BaseLineEndTag = "BaselineEnd";
		// The tag used to specify the baseline end date of an activity 

		private static readonly string BaseLineDurationTag = "BaselineDuration";
		// The tag used to specify the baseline duration of an activity 

		private static readonly string CalendarIDTag = "CalendarId";
		// The tag used to specify the calendar of an activity 

		private static readonly string BaseCalendarIDAttribute = "baseCalendarId";
		// The attribute used to specify the id of a base calendar of a calendar

		private static readonly string TypeTag = "type";
		// The tag usef to specify the type of a resource

		private static readonly string LagTag = "Lag";
		// The tag used to specify the Lag of a constraint

		private static readonly string LagFormatTag = "LagFormat";
		// The tag used to specify the Lag format of a constraint		

		private static readonly string CalendarsTag = "Calendars";
		// The tag used to specify all the calendars

		private static readonly string CalendarTag = "Calendar";
		// The tag used to specify a calendar

		private static readonly string WorkingAttribute = "working";
		// The attribute used to specify the if the descdendant will be a working or nonworking element

		private static readonly string DayTypeAttribute = "dayType";
		// The attribute used to specify the DayOfWeek

		private static readonly string WeekDayTag = "WeekDay";
		// The tag used to specify a week day

		private static readonly string WeekDaysTag = "WeekDays";
		// The tag used to specify all the week days

		private static readonly string WorkingTimeTag = "WorkingTime";
		// The tag used to specify a working time

		private static readonly string WorkingTimesTag = "WorkingTimes";
		// The tag used to specify the working times

		private static readonly string FromTimeAttribute = "fromTime";
		// The attribute used to specify the start time of a working day

		private static readonly string ToTimeAttribute = "toTime";
		// The attribute used to specify the end time of a working day

		private static readonly string PeriodTag = "Period";
		// The tag used to specify a period exception

		private static readonly string PeriodsTag = "Periods";
		// The tag used to specify the period exceptions

		private static readonly string FromDateAttribute = "fromDate";
		// The attribute used to specify the start date of a period exception

		private static readonly string StartDateTag = "StartDate";
		// The tag used to specify the start date of a project

		private static readonly string CriticalThresholdTag = "CriticalSlackThreshold";
		// The tag used to specify if a slack is critical

		private static readonly string MultipleCriticalPathTag = "MultipleCriticalPath";
		// The tag used to specify if multiple critical path should be computed

		private static readonly string ToDateAttribute = "toDate";
		// The attribute used to specicy the end date of a period exception

		private static readonly string IsBaseCalendarAttribute = "isBaseCalendar";
		// The attribute used to determine if a Calendar is a BaseCalendar 

		private static readonly string DaysPerMonthTag = "DaysPerMonth";
		// The tag used to specify the days per month

		private static readonly string MinutesPerDayTag = "MinutesPerDay";
		// The tag used to specify the minutes per day in the project

		private static readonly string MinutesPerWeekTag = "MinutesPerWeek";
		// The tag used to specify the minutes per week in the project

		private static readonly string dateFormat = "yyyy-MM-ddTHH:mm:ss";
		// The format of the xml date
	}








}
