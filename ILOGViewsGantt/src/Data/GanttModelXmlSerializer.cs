/*
 * Converts a Gantt model's resources, activities, constraints and reservations, plus its own
 * writable properties, to an XML document rooted at a schedule element, and reads such documents
 * back into new model objects. Each public call wraps its stream or text target in an
 * XmlTextWriter or XmlTextReader, builds a fresh XmlDocument and creates a new Context. That
 * Context carries the date format, the auto-milestone flag, the ID maps and the property cache
 * through every nested call. Writing and reading both take the sections in the fixed order
 * resources, activities, constraints, reservations, because the later sections refer to the
 * earlier ones by ID and resolve those IDs through the Context. As a designer extender the
 * component also records a file name per model and loads that file into it, either at once or when
 * EndInit runs.
 */
namespace ILOG.Views.Gantt.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Drawing;
    using System.Drawing.Design;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    using ILOG.Views;
    using ILOG.Views.Internal.Collections;
    using System.Windows.Forms.Design;


    /// <summary>
    /// The class is both the serializer and an IExtenderProvider that adds a FileName property to
    /// any IGanttModel. GetFileName and SetFileName implement that property over the _fileNames
    /// table, and ISupportInitialize postpones file loading until EndInit. The class-level security
    /// assert applies to each of its methods.
    /// </summary>
    [Description("Enables to serialize and deserialize the " +
        "content of a Gantt data model to XML")]
    [ProvideProperty("FileName",typeof(IGanttModel))]
    [SecurityPermissionAttribute(SecurityAction.Assert,Unrestricted=true)]
    public class GanttModelXmlSerializer : MarshalByValueComponent,
        IExtenderProvider, ISupportInitialize
    {
        private const string DefaultVersion = "5.5";
        private const string DefaultDescription = "ILOG Views Scheduling Data Exchange Language";
        private const string DefaultTitle = "Scheduling Data";
        private const string DefaultDateFormat = "d-M-yyyy H:m:s";

        //
        // Constructor.
        //

   
        public GanttModelXmlSerializer()
        {
        }


        //
        // Finalization, Disposal.
        //

        protected override void Dispose(bool disposing)
        {
           // Models and the file table are touched only on an explicit dispose; a call with false
           // goes straight to the base.
           if (disposing)
            {
                // At design time each model that was given a file name loses its activities and
                // resources; constraints and reservations are not cleared here. EndUpdate sits in
                // finally so the model's update bracket is closed even if a Clear call throws.
                if(this.DesignMode)
                {
                    foreach(IGanttModel ganttModel in this._fileNames.Keys)
                    {
                        ganttModel.BeginUpdate();
                        try
                        {
                            ganttModel.Activities.Clear();
                            ganttModel.Resources.Clear();
                        }
                    finally
                    {
                        ganttModel.EndUpdate();
                        }
                    }
                }
           // Empties the model-to-file table, so a later EndInit has nothing to load.
           this._fileNames.Clear();
            }
            base.Dispose(disposing);
        } 
     


        /// <summary>
        /// The title of the XML document.
        /// </summary>
        [DefaultValue("Scheduling Data")]
        [Description("The title of the XML document.")]
        [Category("Data")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// The description of the XML document.
        /// </summary>
        [Description("The description of the XML document.")]
        [DefaultValue("ILOG Views Scheduling Data Exchange Language")]
        [Category("Data")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// The version of the XML document.
        /// </summary>
        [DefaultValue("5.5")]
        [Description("The version of the XML document.")]
        [Category("Data")]
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        /// <summary>
        /// The date format that will be used when serializing.
        /// </summary>
        [Description("The date format that will be used when serializing.")]
        [DefaultValue("d-M-yyyy H:m:s")]
        [Category("Data")]
        public string DateFormat
        {
            get
            {
                return _dateFormat;
            }
            set
            {
                _dateFormat = value;
            }
        }

        /// <summary>
        /// Indicates whether activities with a zero duration should
        /// be interpreted as milestones.
        /// </summary>
        [DefaultValue(false)]
        [Description("Indicates whether activities with a zero " +
            "duration should be interpreted as milestones.")]
        [Category("Data")]
        public bool AutoMilestone
        {
            get
            {
                return _autoMilestone;
            }
            set
            {
                _autoMilestone = value;
            }
        }

        private string _title = "Scheduling Data";
        private string _description = "ILOG Views Scheduling Data Exchange Language";
        private string _version = "5.5";
        /// <summary>
        /// XmlConvert uses this as a custom format. Its single-letter specifiers are not
        /// zero-padded, so day 5, month 3 at 9:07:03 is written with the fields 5, 3, 9, 7 and 3
        /// rather than 05, 03, 09, 07 and 03. Each Context copies the value when it is created, so
        /// a change made during a call does not reach that call.
        /// </summary>
        private string _dateFormat = "d-M-yyyy H:m:s";
        /// <summary>
        /// Read only through the copy each Context takes. When true, milestones are written with an
        /// end equal to their start, and activities read back with a zero duration are marked as
        /// milestones.
        /// </summary>
        private bool _autoMilestone;

        /// <summary>
        /// Builds the fixed header every written document starts with: a schedule root carrying the
        /// version attribute, followed by title and desc children that hold the matching
        /// properties. It then adds the schema attributes.
        /// </summary>
        protected virtual void InitializeDocument(XmlDocument document)
        {
            // AppendChild throws if the document already has a root element, so this needs the
            // empty document each public call gets from CreateXmlDocument.
            XmlElement scheduleElement = document.CreateElement("schedule");
            document.AppendChild(scheduleElement);
            scheduleElement.SetAttribute("version", _version);

            XmlElement titleElement = document.CreateElement("title");
            titleElement.InnerText = _title;
            scheduleElement.AppendChild(titleElement);

            XmlElement descElement = document.CreateElement("desc");
            descElement.InnerText = _description;
            scheduleElement.AppendChild(descElement);

            // This must follow the root's creation, because InitializeSchemaValidation reads
            // DocumentElement and would get null before it.
            InitializeSchemaValidation(document);
        }

        /// <summary>
        /// Adds the xsi namespace declaration and a noNamespaceSchemaLocation attribute naming
        /// sdxl.xsd. SDXLResolver maps that name to an embedded resource when such a document is
        /// read back.
        /// </summary>
        protected virtual void InitializeSchemaValidation(XmlDocument document)    
        {
            XmlElement scheduleElement = document.DocumentElement;

            // Created by its literal qualified name, which makes this attribute the xmlns
            // declaration that binds the xsi prefix on the root.
            XmlAttribute xsiAttr = document.CreateAttribute("xmlns:xsi");
            xsiAttr.InnerText = "http://www.w3.org/2001/XMLSchema-instance";
            scheduleElement.Attributes.Append(xsiAttr);

            // Passing the namespace URI places the attribute in the xsi namespace, so it is
            // written with the prefix declared just above rather than acquiring a generated one.
            XmlAttribute xsdAttr = document.CreateAttribute("xsi:noNamespaceSchemaLocation",
                "http://www.w3.org/2001/XMLSchema-instance");
            xsdAttr.InnerText = "sdxl.xsd";
            scheduleElement.Attributes.Append(xsdAttr);
        }

        //
        // Serializing.
        //
        public void Serialize(Stream stream, IGanttModel model)
        {
            // The Stream overload builds an indented XmlTextWriter with a null encoding, which
            // XmlTextWriter treats as UTF-8. The writer is not closed here, so the caller keeps
            // ownership of the stream.
            Serialize(CreateXmlWriter(stream), model);
        }

        public void Serialize(TextWriter writer, IGanttModel model)
        {
            Serialize(CreateXmlWriter(writer), model);
        }

        /// <summary>
        /// Writes a whole model. After the header come the model's own property elements, then the
        /// resources, activities, constraints and reservations sections, each appended to the root
        /// in that order. Only then is the document saved to the writer.
        /// </summary>
        public virtual void Serialize(XmlWriter writer, IGanttModel model)
        {
            // This is checked before any document work, so a null model leaves the writer
            // untouched.
            if (model == null)
            {
                throw new ArgumentNullException("model", "When serializing, the model cannot be null");
            }
            XmlDocument document = CreateXmlDocument();
            InitializeDocument(document);
            // A new Context per call means the ID tables that decide what has been written start
            // out empty each time.
            Context context = CreateContext(model);
            // BeforeSerializing receives the document with only the header in place;
            // AfterSerializing below runs before Save, so any change it makes to the document is
            // written out.
            BeforeSerializing(document, context);
            SerializeModelProperties(document.DocumentElement, context);
            // Resources go first and activities second. The activity IDs recorded in the context
            // while writing activities are what SerializeConstraints checks before emitting each
            // constraint.
            SerializeResourcesElement(document.DocumentElement, model.Resources, context);
            SerializeActivitiesElement(document.DocumentElement, model.Activities, context);
            SerializeConstraintsElement(document.DocumentElement, model.Constraints, context);
            // Reservations are written without any filtering, even when their activity or resource
            // is not in the document.
            SerializeReservationsElement(document.DocumentElement, model.Reservations, context);
            AfterSerializing(document, context);
            document.Save(writer);
        }

        public void SerializeResources(Stream stream, IResource[] resources)
        {
            SerializeResources(CreateXmlWriter(stream), resources);
        }

        public void SerializeResources(TextWriter writer, IResource[] resources)
        {
            SerializeResources(CreateXmlWriter(writer), resources);
        }

        /// <summary>
        /// An empty array returns at once, so nothing at all is written to the writer, not even the
        /// schedule root. A null array throws NullReferenceException when its Length is read.
        /// </summary>
        public void SerializeResources(XmlWriter writer, IResource[] resources)
        {
            if (resources.Length == 0)
            {
                return;
            }
            XmlDocument document = CreateXmlDocument();
            InitializeDocument(document);
            // The context, and with it the lookup of custom properties, comes from the first
            // resource's model. Only the listed resources and their nested children are written.
            Context context = CreateContext(resources[0].GanttModel);
            BeforeSerializing(document, context);
            SerializeResourcesElement(document.DocumentElement, resources, context);
            AfterSerializing(document, context);
            document.Save(writer);
        }

        public void SerializeActivities(Stream stream, IActivity[] activities)
        {
            SerializeActivities(CreateXmlWriter(stream), activities);
        }

        public void SerializeActivities(TextWriter writer,
            IActivity[] activities)
        {
            SerializeActivities(CreateXmlWriter(writer), activities);
        }

        /// <summary>
        /// Writes the given activities with their nested children, followed by whichever of their
        /// constraints connect two activities that were both written. Any reservations are left
        /// out.
        /// </summary>
        public void SerializeActivities(XmlWriter writer,
            IActivity[] activities)
        {
            if (activities.Length == 0)
            {
                return;
            }
            XmlDocument document = CreateXmlDocument();
            InitializeDocument(document);
            Context context = CreateContext(activities[0].GanttModel);
            BeforeSerializing(document, context);
            SerializeActivitiesElement(document.DocumentElement, activities, context);
            // Of the constraints GetConstraints returns, SerializeConstraints keeps only those
            // whose two ends were recorded while the activities were written. If it returns A→B
            // and A→C for a list holding only A and B, and C is not a child of either, only A→B is
            // written.
            IConstraint[] constraints = GanttModelUtil.GetConstraints(activities);
            // When no constraints are found, no constraints element is added at all, unlike the
            // activities element, which is always added.
            if (constraints.Length > 0)
            {
                SerializeConstraintsElement(document.DocumentElement, constraints, context);
            }
            AfterSerializing(document, context);
            document.Save(writer);
        }

        public void SerializeConstraints(Stream stream, IConstraint[] constraints)
        {
            SerializeConstraints(CreateXmlWriter(stream), constraints);
        }

        public void SerializeConstraints(TextWriter writer,
            IConstraint[] constraints)
        {
            SerializeConstraints(CreateXmlWriter(writer), constraints);
        }

        public void SerializeConstraints(XmlWriter writer,
            IConstraint[] constraints)
        {
            // As in the other partial serializers, an empty array writes nothing at all and a null
            // array throws.
            if (constraints.Length == 0)
            {
                return;
            }
            XmlDocument document = CreateXmlDocument();
            InitializeDocument(document);
            Context context = CreateContext(constraints[0].GanttModel);
            BeforeSerializing(document, context);
            SerializeConstraintsElement(document.DocumentElement, constraints, context);
            AfterSerializing(document, context);
            document.Save(writer);
        }

        public void SerializeReservations(Stream stream,
            IReservation[] reservations)
        {
            SerializeReservations(CreateXmlWriter(stream), reservations);
        }

        public void SerializeReservations(TextWriter writer,
            IReservation[] reservations)
        {
            SerializeReservations(CreateXmlWriter(writer), reservations);
        }

        public void SerializeReservations(XmlWriter writer,
            IReservation[] reservations)
        {
            // The reservations section is written for the given items as they are, with no check
            // that their activities or resources appear in the document.
            if (reservations.Length == 0)
            {
                return;
            }
            XmlDocument document = CreateXmlDocument();
            InitializeDocument(document);
            Context context = CreateContext(reservations[0].GanttModel);
            BeforeSerializing(document, context);
            SerializeReservationsElement(document.DocumentElement, reservations, context);
            AfterSerializing(document, context);
            document.Save(writer);
        }

        //
        // Deserializing.
        //

        public void Deserialize(Stream stream, IGanttModel model)
        {
            // The XmlTextReader is not closed here, so the stream stays open for the caller.
            Deserialize(new XmlTextReader(stream), model);
        }

        public void Deserialize(TextReader reader, IGanttModel model)
        {
            Deserialize(new XmlTextReader(reader), model);
        }

        /// <summary>
        /// Reads a whole document into an existing model. Every section is parsed into arrays
        /// first, and only then are the results added to the model with AddRange. If parsing
        /// throws, none of the AddRange calls runs, but model properties read earlier in the same
        /// call have already been set on the model.
        /// </summary>
        public virtual void Deserialize(XmlReader reader, IGanttModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model", "When deserializing, the model cannot be null");
            }
            XmlDocument document = CreateXmlDocument();
            // LoadDocument parses the entire input before any model object is created, so
            // malformed XML throws here with the model untouched.
            LoadDocument(document, reader);
            Context context = CreateContext(model);
            BeforeDeserializing(document, context);
            // Model properties are read before the activities section can override the context's
            // date format. DateTime model properties are therefore parsed with the serializer's
            // DateFormat, not with the format stated in the document.
            DeserializeModelProperties(document.DocumentElement, context);
            // The order matters. Reading resources and activities fills the context's ID tables,
            // which DeserializeConstraints and DeserializeReservations then use to resolve the
            // from, to, activity and resource references.
            IResource[] resources = DeserializeResources(document.DocumentElement, context);
            IActivity[] activities = DeserializeActivities(document.DocumentElement, context);
            IConstraint[] constraints = DeserializeConstraints(document.DocumentElement, context);
            IReservation[] reservations = DeserializeReservations(document.DocumentElement, context);
            // Top-level items only; nested resources and activities were already attached to their
            // parents' child collections while being read.
            model.Resources.AddRange(resources);
            model.Activities.AddRange(activities);
            model.Constraints.AddRange(constraints);
            model.Reservations.AddRange(reservations);
            AfterDeserializing(document, context);
        }

        public IResource[] DeserializeResources(Stream stream, IGanttModel model)
        {
            return DeserializeResources(new XmlTextReader(stream), model);
        }

        public IResource[] DeserializeResources(TextReader reader, IGanttModel model)
        {
            return DeserializeResources(new XmlTextReader(reader), model);
        }

        /// <summary>
        /// Returns the resources without adding them to the model; the caller decides where they
        /// go. Reading the same text twice into one model gives differently renamed IDs only if the
        /// first batch was added in between, because clashes are checked against the model.
        /// </summary>
        public IResource[] DeserializeResources(XmlReader reader, IGanttModel model)
        {
            XmlDocument document = CreateXmlDocument();
            LoadDocument(document, reader);
            Context context = CreateContext(model);
            BeforeDeserializing(document, context);
            IResource[] resources = DeserializeResources(document.DocumentElement, context);
            AfterDeserializing(document, context);
            return resources;
        }

        public IActivity[] DeserializeActivities(Stream stream, IGanttModel model, out IConstraint[] constraints)
        {
            return DeserializeActivities(new XmlTextReader(stream), model, out constraints);
        }

        public IActivity[] DeserializeActivities(TextReader reader, IGanttModel model, out IConstraint[] constraints)
        {
            return DeserializeActivities(new XmlTextReader(reader), model, out constraints);
        }

        /// <summary>
        /// Constraints are read in the same call so that their from and to IDs resolve first to
        /// activities created from this document, including renamed ones. Only then do they fall
        /// back to activities already in the model.
        /// </summary>
        public IActivity[] DeserializeActivities(XmlReader reader, IGanttModel model,
            out IConstraint[] constraints)
        {
            XmlDocument document = CreateXmlDocument();
            LoadDocument(document, reader);
            Context context = CreateContext(model);
            BeforeDeserializing(document, context);
            IActivity[] activities = DeserializeActivities(document.DocumentElement, context);
            constraints = DeserializeConstraints(document.DocumentElement, context);
            AfterDeserializing(document, context);
            return activities;
        }

        public IConstraint[] DeserializeConstraints(Stream stream, IGanttModel model)
        {
            return DeserializeConstraints(new XmlTextReader(stream), model);
        }

        public IConstraint[] DeserializeConstraints(TextReader reader, IGanttModel model)
        {
            return DeserializeConstraints(new XmlTextReader(reader), model);
        }

        /// <summary>
        /// With a fresh context no activity from the document is known, so every from and to ID is
        /// resolved through the model's FindActivity alone.
        /// </summary>
        public IConstraint[] DeserializeConstraints(XmlReader reader, IGanttModel model)
        {
            XmlDocument document = CreateXmlDocument();
            LoadDocument(document, reader);
            Context context = CreateContext(model);
            BeforeDeserializing(document, context);
            IConstraint[] constraints = DeserializeConstraints(document.DocumentElement, context);
            AfterDeserializing(document, context);
            return constraints;
        }

        public IReservation[] DeserializeReservations(Stream stream, IGanttModel model)
        {
            return DeserializeReservations(new XmlTextReader(stream), model);
        }

        public IReservation[] DeserializeReservations(TextReader reader, IGanttModel model)
        {
            return DeserializeReservations(new XmlTextReader(reader), model);
        }

        public IReservation[] DeserializeReservations(XmlReader reader, IGanttModel model)
        {
            XmlDocument document = CreateXmlDocument();
            LoadDocument(document, reader);
            Context context = CreateContext(model);
            BeforeDeserializing(document, context);
            // Reservation references resolve only against the model here, because this call reads
            // no resources or activities into the context.
            IReservation[] reservations = DeserializeReservations(document.DocumentElement, context);
            AfterDeserializing(document, context);
            return reservations;
        }


        /// <summary>
        /// Raised once for each written element, after its attributes and children are complete.
        /// Nested items are therefore reported before their parents, and a section element is
        /// reported after all of its items. Every raise passes the same args object from
        /// Context.Args, with SetValues called on it just before.
        /// </summary>
        [Description("Occurs during serialization for each XML element serialized.")]
        public event XmlElementSerializedEventHandler XmlElementSerialized;

        /// <summary>
        /// Raised for each element read. For a nested resource element, the resource element's own
        /// children are reported first. The nested element itself is then reported with the parent
        /// resource as the object, and the parent element is reported after that.
        /// </summary>
        [Description("Occurs during deserialization for each XML element deserialized.")]
        public event XmlElementSerializedEventHandler XmlElementDeserialized;

        protected internal virtual void OnXmlElementSerialized(XmlElementSerializedEventArgs e)
        {
            if (XmlElementSerialized != null)
            {
                XmlElementSerialized(this, e);
            }
        }

        protected internal virtual void OnXmlElementDeserialized(XmlElementSerializedEventArgs e)
        {
            if (XmlElementDeserialized != null)
            {
                XmlElementDeserialized(this, e);
            }
        }

        /// <summary>
        /// Collects the names of all properties TypeDescriptor reports for the given type. The
        /// static constructor uses these names as exclusions, so properties that have their own XML
        /// attributes are not also written as generic property elements.
        /// </summary>
        private static void InitBaseProperties(HashSet hashSet, Type type)
        {
            hashSet.Clear();
            PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(type);
            foreach (PropertyDescriptor pd in pds)
            {
                hashSet.Add(pd.Name);
            }
        }
        /// <summary>
        /// Static field initializers run before this body, so each set already exists when it is
        /// filled here. Milestone and WorkComplete are taken out of the activity exclusions, and
        /// Units out of the reservation exclusions, so these values are written as property
        /// elements because SerializeActivity and SerializeReservation give them no attribute of
        /// their own.
        /// </summary>
        static GanttModelXmlSerializer()
        {
            InitBaseProperties(_ModelBaseAttributes, typeof(IGanttModel));
            InitBaseProperties(_ResourceBaseAttributes, typeof(IResource));
            InitBaseProperties(_ActivityBaseAttributes, typeof(IActivity));
            _ActivityBaseAttributes.Remove("Milestone");
            _ActivityBaseAttributes.Remove("WorkComplete");
            InitBaseProperties(_ConstraintBaseAttributes, typeof(IConstraint));
            InitBaseProperties(_ReservationBaseAttributes, typeof(IReservation));
            _ReservationBaseAttributes.Remove("Units");
        }

        private static HashSet _ModelBaseAttributes = new HashSet();
        private static HashSet _ResourceBaseAttributes = new HashSet();
        private static HashSet _ActivityBaseAttributes = new HashSet();
        private static HashSet _ConstraintBaseAttributes = new HashSet();
        private static HashSet _ReservationBaseAttributes = new HashSet();

        /// <summary>
        /// The checks run in a fixed order, so an object that implements more than one of these
        /// interfaces gets the first matching set, IActivity before the others. Any other object
        /// yields null, and GetSerializableProperties then excludes nothing.
        /// </summary>
        internal static HashSet GetExcludedProperties(object instance)
        {
            if (instance is IActivity)
            {
                return _ActivityBaseAttributes;
            }
            if (instance is IResource)
            {
                return _ResourceBaseAttributes;
            }
            if (instance is IConstraint)
            {
                return _ConstraintBaseAttributes;
            }
            if (instance is IReservation)
            {
                return _ReservationBaseAttributes;
            }
            if (instance is IGanttModel)
            {
                return _ModelBaseAttributes;
            }
            return null;
        }

        /// <summary>
        /// Each public call gets a new context, so ID renaming and duplicate detection never carry
        /// over from one call to the next. Override this to supply a Context subclass whose
        /// CreateActivity, CreateResource or ID generators differ.
        /// </summary>
        protected virtual Context CreateContext(IGanttModel model)
        {
            return new Context(this, model);
        }

        /// <summary>
        /// Returns the shared resolver that serves the DTD and schema from embedded resources and
        /// an empty stream for every other URI.
        /// </summary>
        protected virtual XmlUrlResolver GetXmlUrlResolver()
        {
            return SDXLResolver.Instance;
        }

        /// <summary>
        /// Attaches the resolver to the reader when it is an XmlTextReader or an
        /// XmlValidatingReader, because those readers resolve entities themselves. For any other
        /// reader the resolver is set on the document instead.
        /// </summary>
        protected virtual void LoadDocument(XmlDocument document, XmlReader reader)
        {
            // The assert covers only the setting of the resolver; RevertAssert runs in finally
            // before Load, so the parse itself happens outside this assert.
            PermissionSet assertPermissionSet = new NamedPermissionSet("FullTrust");
            assertPermissionSet.Assert();
            try
            {
                XmlResolver resolver = GetXmlUrlResolver();
                if (reader is XmlTextReader)
                {
                    ((XmlTextReader)reader).XmlResolver = resolver;
                }
                else if (reader is XmlValidatingReader)
                {
                    ((XmlValidatingReader)reader).XmlResolver = resolver;
                }
                else
                {
                    document.XmlResolver = resolver;
                }
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
            }
            document.Load(reader);
        }

        /// <summary>
        /// The four hooks below are empty. BeforeDeserializing sees the loaded document before any
        /// section is read and may edit it. AfterDeserializing runs after the results were added to
        /// the model, but only in Deserialize; the partial readers never add to the model.
        /// </summary>
        protected virtual void BeforeDeserializing(XmlDocument document, Context context)
        {
        }

        protected virtual void AfterDeserializing(XmlDocument document, Context context)
        {
        }

        protected virtual void BeforeSerializing(XmlDocument document, Context context)
        {
        }

        protected virtual void AfterSerializing(XmlDocument document, Context context)
        {
        }

        /// <summary>
        /// Both writers indent by two spaces, so a resource element sits two spaces deeper than its
        /// resources element and four deeper than the root.
        /// </summary>
        private XmlWriter CreateXmlWriter(Stream stream)
        {
            XmlTextWriter xmlWriter = new XmlTextWriter(stream, null);
            xmlWriter.Formatting = Formatting.Indented; 
            xmlWriter.Indentation = 2;
            return xmlWriter;
        }

        private XmlWriter CreateXmlWriter(TextWriter writer)
        {
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented; 
            xmlWriter.Indentation = 2;
            return xmlWriter;
        }

        /// <summary>
        /// Every public call starts from the document returned here; an override must return an
        /// empty document, since InitializeDocument appends the root.
        /// </summary>
        protected virtual XmlDocument CreateXmlDocument()
        {
            return new XmlDocument();
        }

        private void ChangeConstraintsActivityIDs(XmlElement constraints, string id, string oldId)
        {
            foreach (XmlNode node in constraints.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlAttribute from = node.Attributes["from"];
                    if ((from != null) && (from.InnerText == oldId))
                    {
                        from.InnerText = id;
                    }
                    XmlAttribute to = node.Attributes["to"];
                    if ((to != null) && (to.InnerText == oldId))
                    {
                        to.InnerText = id;
                    }
                }
            }
        }

        private void ChangeReservationsActivityIDs(XmlElement reservations, string id, string oldId)
        {
            foreach (XmlNode node in reservations.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlAttribute activityAttr = node.Attributes["activity"];
                    if ((activityAttr != null) && (activityAttr.InnerText == oldId))
                    {
                        activityAttr.InnerText = id;
                    }
                }
            }
        }

        private void ActivityIDChanged(XmlDocument document, string id, string oldId)
        {
            XmlElement constraints = document.DocumentElement["constraints"];
            if (constraints != null)
            {
                ChangeConstraintsActivityIDs(constraints, id, oldId);
            }
            XmlElement reservations = document.DocumentElement["reservations"];
            if (reservations != null)
            {
                ChangeReservationsActivityIDs(reservations, id, oldId);
            }
        }

        private void ChangeReservationsResourceIDs(XmlElement reservations, string id, string oldId)
        {
            foreach (XmlNode node in reservations.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlAttribute resourceAttr = node.Attributes["resource"];
                    if ((resourceAttr != null) && (resourceAttr.InnerText == oldId))
                    {
                        resourceAttr.InnerText = id;
                    }
                }
            }
        }

        private void ResourceIDChanged(XmlDocument document, string id, string oldId)
        {
            XmlElement reservations = document.DocumentElement["reservations"];
            if (reservations != null)
            {
                ChangeReservationsResourceIDs(reservations, id, oldId);
            }
        }

        /// <summary>
        /// The model's writable properties, minus those named on IGanttModel itself, become
        /// property elements directly under the root, ahead of the resources section.
        /// </summary>
        private void SerializeModelProperties(XmlElement node, Context context)
        {
            context.SerializeXmlProperties(node, context.GanttModel, this);
        }

        /// <summary>
        /// Reads only direct property children of the root. A name the model does not have is
        /// ignored by DeserializeXmlProperty, but the event is still raised for that element.
        /// </summary>
        private void DeserializeModelProperties(XmlElement element, Context context)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                XmlElement node = child as XmlElement;
                if ((node != null) && (node.Name == "property"))
                {
                    context.DeserializeXmlProperty(node, context.GanttModel);
                    XmlElementSerializedEventArgs e = context.Args;
                    e.SetValues(node, context.GanttModel, context);
                    OnXmlElementDeserialized(e);
                }
            }
        }

        /// <summary>
        /// The collection overloads only copy into an array, so writing a whole model and writing a
        /// selected list go through the same array path.
        /// </summary>
        private void SerializeResourcesElement(XmlElement node, IResourceCollection resources, Context context)
        {
            IResource[] array = new IResource[resources.Count];
            resources.CopyTo(array, 0);
            SerializeResourcesElement(node, array, context);
        }

        /// <summary>
        /// The properties element is attached only when at least one descriptor was written, so a
        /// type with no extra writable properties produces no properties element. The descriptors
        /// come from a placeholder object built by CreateFakeObject.
        /// </summary>
        private void SerializeResourcePropertyDescriptors(XmlElement node, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("properties");
            context.SerializeXmlPropertyDescriptors(element, typeof(IResource));
            if (element.HasChildNodes)
            {
                node.AppendChild(element);
            }
        }

        /// <summary>
        /// The section element is appended before it is filled, so its children are created through
        /// the same owner document. The descriptors precede the items so that a reader knows the
        /// custom properties before it meets their values.
        /// </summary>
        private void SerializeResourcesElement(XmlElement node, IResource[] resources, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("resources");
            node.AppendChild(element);
            SerializeResourcePropertyDescriptors(element, context);
            SerializeResources(element, resources, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(element, resources, context);
            OnXmlElementSerialized(e);
        }

        private void SerializeResources(XmlElement node, IResourceCollection resources, Context context)
        {
            IResource[] array = new IResource[resources.Count];
            resources.CopyTo(array, 0);
            SerializeResources(node, array, context);
        }

        /// <summary>
        /// An item is skipped when the context already holds its ID, and an item is recorded only
        /// after its own children were written. With A as parent of B and the list [A, B], B is
        /// written nested inside A and then skipped at the top level. With [B, A], B is written at
        /// the top level and left out of A.
        /// </summary>
        protected virtual void SerializeResources(XmlElement node, IResource[] resources, Context context)
        {
            foreach (IResource resource in resources)
            {
                if (!context.Contains(resource))
                {
                    SerializeResourceElement(node, resource, context);
                    context.AddResource(resource);
                }
            }
        }

        /// <summary>
        /// Creates and attaches the resource element, fills it through the overridable
        /// SerializeResource, and reports it only once it is complete.
        /// </summary>
        private void SerializeResourceElement(XmlElement node, IResource resource, Context context)
        {
            XmlElement resourceElement = node.OwnerDocument.CreateElement("resource");
            node.AppendChild(resourceElement);

            SerializeResource(resourceElement, resource, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(resourceElement, resource, context);
            OnXmlElementSerialized(e);
        }

        /// <summary>
        /// id is always written. name and info are written only when they are non-empty, so an
        /// empty name and a null name look the same after a round trip. quantity is always written
        /// from MaxUnits in invariant XML number form, 2.5 for example.
        /// </summary>
        protected virtual void SerializeResource(XmlElement element, IResource resource, Context context)
        {
            // required
            element.SetAttribute("id", resource.ID);

            // optional
            if ((resource.Name != null) && (resource.Name.Length > 0))
            {
                element.SetAttribute("name", resource.Name);
            }
            element.SetAttribute("quantity", context.ConvertToString(resource.MaxUnits));
            if ((resource.Info != null) && (resource.Info.Length > 0))
            {
                element.SetAttribute("info", resource.Info);
            }
            SerializeCustomResourceProperties(element, resource, context);
            // Child resources become resource elements directly inside this element, after its
            // property elements, with no wrapping element. They pass through the same duplicate
            // check as top-level ones.
            if (resource.ChildResources.Count > 0)
            {
                SerializeResources(element, resource.ChildResources, context);
            }
        }

        /// <summary>
        /// Writes the extra properties as property elements, skipping any name listed in
        /// _ResourceBaseAttributes.
        /// </summary>
        protected virtual void SerializeCustomResourceProperties(XmlElement element, IResource resource, Context context)
        {
            context.SerializeXmlProperties(element, resource, this);
        }

        private void SerializeActivityPropertyDescriptors(XmlElement node, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("properties");
            context.SerializeXmlPropertyDescriptors(element, typeof(IActivity));
            if (element.HasChildNodes)
            {
                node.AppendChild(element);
            }
        }

        private void SerializeActivitiesElement(XmlElement node, IActivityCollection activities, Context context)
        {
            IActivity[] array = new IActivity[activities.Count];
            activities.CopyTo(array, 0);
            SerializeActivitiesElement(node, array, context);
        }
        
        /// <summary>
        /// The dateFormat attribute records the format used for start and end, and
        /// DeserializeActivities reads it back before parsing any activity. A document written with
        /// one DateFormat can therefore be read by a serializer set to another.
        /// </summary>
        private void SerializeActivitiesElement(XmlElement node, IActivity[] activities, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("activities");
            element.SetAttribute("dateFormat", context.DateFormat);
            node.AppendChild(element);
            SerializeActivityPropertyDescriptors(element, context);
            SerializeActivities(element, activities, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(element, activities, context);
            OnXmlElementSerialized(e);
        }

        private void SerializeActivities(XmlElement node, IActivityCollection activities, Context context)
        {
            IActivity[] array = new IActivity[activities.Count];
            activities.CopyTo(array, 0);
            SerializeActivities(node, array, context);
        }

        /// <summary>
        /// Applies the same ID-based skipping as SerializeResources. Two distinct activities with
        /// the same ID are written only once, and only the first one counts as written.
        /// </summary>
        protected virtual void SerializeActivities(XmlElement node, IActivity[] activities, Context context)
        {
            foreach (IActivity activity in activities)
            {
                if (!context.Contains(activity))
                {
                    SerializeActivityElement(node, activity, context);
                    context.AddActivity(activity);
                }
            }
        }

        private void SerializeActivityElement(XmlElement node, IActivity activity, Context context)
        {
            XmlElement activityElement = node.OwnerDocument.CreateElement("activity");
            node.AppendChild(activityElement);

            SerializeActivity(activityElement, activity, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(activityElement, activity, context);
            OnXmlElementSerialized(e);
        }

        /// <summary>
        /// start is always written. end is replaced by start for a milestone when AutoMilestone is
        /// on. Such an activity reads back with a zero duration, and a reader with AutoMilestone on
        /// then marks it as a milestone again.
        /// </summary>
        protected virtual void SerializeActivity(XmlElement element, IActivity activity, Context context)
        {
            // required
            element.SetAttribute("id", activity.ID);
            // optional
            if ((activity.Name != null) && (activity.Name.Length > 0))
            {
                element.SetAttribute("name", activity.Name);
            }
            element.SetAttribute("start", context.ConvertToString(activity.StartTime));
            DateTime date;
            // Only activities that are already milestones are affected. With AutoMilestone off, a
            // milestone's real EndTime is written unchanged.
            if( context.AutoMilestone && activity.Milestone )
	    date = activity.StartTime;
	    else
            date = activity.EndTime;
            element.SetAttribute("end", context.ConvertToString(date));
            if ((activity.Info != null) && (activity.Info.Length > 0))
            {
                element.SetAttribute("info", activity.Info);
            }
            // Milestone and WorkComplete, which are no longer excluded, are written here as
            // property elements, unless their descriptors are read-only or report
            // ShouldSerializeValue as false.
            SerializeCustomActivityProperties(element, activity, context);
            if (activity.ChildActivities.Count > 0)
            {
                SerializeActivities(element, activity.ChildActivities, context);
            }
        }

        protected virtual void SerializeCustomActivityProperties(XmlElement element, IActivity activity, Context context)
        {
            context.SerializeXmlProperties(element, activity, this);
        }

        private void SerializeConstraintsElement(XmlElement node, IConstraintCollection constraints, Context context)
        {
            IConstraint[] array = new IConstraint[constraints.Count];
            constraints.CopyTo(array, 0);
            SerializeConstraintsElement(node, array, context);
        }

        private void SerializeConstraintPropertyDescriptors(XmlElement node, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("properties");
            context.SerializeXmlPropertyDescriptors(element, typeof(IConstraint));
            if (element.HasChildNodes)
            {
                node.AppendChild(element);
            }
        }

        /// <summary>
        /// The constraints element is always added, even when every constraint is filtered out, in
        /// which case it holds at most the descriptor section.
        /// </summary>
        private void SerializeConstraintsElement(XmlElement node, IConstraint[] constraints, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("constraints");
            node.AppendChild(element);
            SerializeConstraintPropertyDescriptors(element, context);
            SerializeConstraints(element, constraints, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(element, constraints, context);
            OnXmlElementSerialized(e);
        }

        private void SerializeConstraintElement(XmlElement node, IConstraint constraint, Context context)
        {
            XmlElement constraintElement = node.OwnerDocument.CreateElement("constraint");
            node.AppendChild(constraintElement);
            SerializeConstraint(constraintElement, constraint, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(constraintElement, constraint, context);
            OnXmlElementSerialized(e);
        }

        /// <summary>
        /// Writes a constraint only when both of its activities were recorded in this context. The
        /// serialized activities section therefore has to be written first within the same call.
        /// </summary>
        protected virtual void SerializeConstraints(XmlElement node, IConstraint[] constraints, Context context)
        {
            foreach (IConstraint constraint in constraints)
            {
                if (context.Contains(constraint.FromActivity)
                    && context.Contains(constraint.ToActivity))
                {
                    SerializeConstraintElement(node, constraint, context);
                }
            }
        }

        /// <summary>
        /// from and to carry the activity IDs as they stand in the model. The type is written as a
        /// hyphenated pair through Context.ConvertToString, for example End-Start for EndToStart.
        /// </summary>
        protected virtual void SerializeConstraint(XmlElement element, IConstraint constraint, Context context)
        {
            // required
            element.SetAttribute("from", constraint.FromActivity.ID);
            element.SetAttribute("to", constraint.ToActivity.ID);
            element.SetAttribute("type", context.ConvertToString(constraint.Type));
            // optional
            if ((constraint.Info != null) && (constraint.Info.Length > 0))
            {
                element.SetAttribute("info", constraint.Info);
            }
            SerializeCustomConstraintProperties(element, constraint, context);
        }

        protected virtual void SerializeCustomConstraintProperties(XmlElement element, IConstraint constraint, Context context)
        {
            context.SerializeXmlProperties(element, constraint, this);
        }

        private void SerializeReservationsElement(XmlElement node, IReservationCollection reservations, Context context)
        {
            IReservation[] array = new IReservation[reservations.Count];
            reservations.CopyTo(array, 0);
            SerializeReservationsElement(node, array, context);
        }

        private void SerializeReservationPropertyDescriptors(XmlElement node, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("properties");
            context.SerializeXmlPropertyDescriptors(element, typeof(IReservation));
            if (element.HasChildNodes)
            {
                node.AppendChild(element);
            }
        }

        private void SerializeReservationsElement(XmlElement node, IReservation[] reservations, Context context)
        {
            XmlElement element = node.OwnerDocument.CreateElement("reservations");
            node.AppendChild(element);
            SerializeReservationPropertyDescriptors(element, context);
            SerializeReservations(element, reservations, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(element, reservations, context);
            OnXmlElementSerialized(e);
        }

        private void SerializeReservationElement(XmlElement node, IReservation reservation, Context context)
        {
            XmlElement reservationElement = node.OwnerDocument.CreateElement("reservation");
            node.AppendChild(reservationElement);
            SerializeReservation(reservationElement, reservation, context);
            XmlElementSerializedEventArgs e = context.Args;
            e.SetValues(reservationElement, reservation, context);
            OnXmlElementSerialized(e);
        }

        /// <summary>
        /// No duplicate or membership check is made here, so the same reservation listed twice is
        /// written twice.
        /// </summary>
        protected virtual void SerializeReservations(XmlElement node, IReservation[] reservations,
            Context context)
        {
            foreach (IReservation reservation in reservations)
            {
                SerializeReservationElement(node, reservation, context);
            }
        }

        /// <summary>
        /// resource and activity take the IDs of the linked objects directly, so both links must be
        /// non-null. Units has no attribute of its own and is written as a property element.
        /// </summary>
        protected virtual void SerializeReservation(XmlElement element, IReservation reservation, Context context)
        {
            // required
            element.SetAttribute("resource", reservation.Resource.ID);
            element.SetAttribute("activity", reservation.Activity.ID);
            // optional
            if ((reservation.Info != null) && (reservation.Info.Length > 0))
            {
                element.SetAttribute("info", reservation.Info);
            }
            SerializeCustomReservationProperties(element, reservation,
                context);
        }

        protected virtual void SerializeCustomReservationProperties(XmlElement element,
            IReservation reservation,  Context context)
        {
            context.SerializeXmlProperties(element, reservation, this);
        }

        /// <summary>
        /// A properties section, when present, is read before any item. This registers custom
        /// properties on the model, so the property elements of the items that follow can be
        /// matched.
        /// </summary>
        private void DeserializeResourcePropertyDescriptors(XmlElement element, Context context)
        {
            XmlElement properties = element["properties"];
            if (properties == null)
            {
                return;
            }
            context.DeserializeXmlPropertyDescriptors(properties, typeof(IResource));
        }

        /// <summary>
        /// Handles only direct resource children of the resources element; other elements there,
        /// the properties element included, are passed over. A null returned by an overridden
        /// DeserializeResource drops that element from the result without its per-item event. A
        /// missing section yields an empty array.
        /// </summary>
        private IResource[] DeserializeResources(XmlElement document, Context context)
        {
            XmlElement resources = document["resources"];
            if (resources != null)
            {
                DeserializeResourcePropertyDescriptors(resources, context);
                ArrayList list = new ArrayList();
                foreach (XmlNode node in resources.ChildNodes)
                {
                    if ((node is XmlElement) && (node.Name == "resource"))
                    {
                        IResource resource = DeserializeResource((node as XmlElement), context);
                        if (resource != null)
                        {
                            list.Add(resource);
                            XmlElementSerializedEventArgs e0 = context.Args;
                            e0.SetValues((node as XmlElement), resource, context);
                            OnXmlElementDeserialized(e0);
                        }
                    }
                }
                IResource[] resourcesArray = (IResource[])list.ToArray(typeof(IResource));
                XmlElementSerializedEventArgs e = context.Args;
                e.SetValues(resources, resourcesArray, context);
                OnXmlElementDeserialized(e);
                return resourcesArray;
            }
            return new IResource[0];
        }

        /// <summary>
        /// Requires the id attribute. GetNewResource renames the resource when its ID clashes: with
        /// R already in the model, a document resource R becomes R(1), and later references to R in
        /// the same document resolve to this new object.
        /// </summary>
        protected virtual IResource DeserializeResource(XmlElement resource, Context context)
        {
            XmlAttribute id = resource.Attributes["id"];
            if (id == null)
            {
                throw new XmlException("Missing 'id' attribute for a resource", null);
            }
            IResource r = context.GetNewResource(id.InnerText);
            DeserializeResourceAttributes(resource.Attributes, r, context);
            DeserializeResourceElements(resource.ChildNodes, r, context);
            return r;
        }

        /// <summary>
        /// id is skipped because GetNewResource has already consumed it.
        /// </summary>
        private void DeserializeResourceAttributes(XmlAttributeCollection attributes, IResource resource,
            Context context)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name != "id")
                {
                    DeserializeResourceAttribute(attribute, resource, context);
                }
            }
        }

        /// <summary>
        /// Attribute names not listed here are ignored. quantity is parsed as an XML double in
        /// invariant form and narrowed to float, so 2.5 gives 2.5f.
        /// </summary>
        protected virtual void DeserializeResourceAttribute(XmlAttribute attribute, IResource resource,
            Context context)
        {
            string attributeName = attribute.Name;
            if (attributeName == "name")
            {
                resource.Name = attribute.InnerText;
                return;
            }
            if (attributeName == "quantity")
            {
                resource.MaxUnits = (float)XmlConvert.ToDouble(attribute.InnerText);
                return;
            }
            if (attributeName == "info")
            {
                resource.Info = attribute.InnerText;
            }
        }

        /// <summary>
        /// The deserialized event is raised for every child element, including those that
        /// DeserializeResourceElement ignores.
        /// </summary>
        private void DeserializeResourceElements(XmlNodeList elements, IResource resource, Context context)
        {
            foreach (XmlNode element in elements)
            {
                if (element is XmlElement)
                {
                    DeserializeResourceElement(element as XmlElement, resource, context);
                    XmlElementSerializedEventArgs e = context.Args;
                    e.SetValues(element as XmlElement, resource, context);
                    OnXmlElementDeserialized(e);
                }
            }
        }

        /// <summary>
        /// A nested resource is added to the parent's ChildResources and never appears in the
        /// returned top-level array. Element names other than resource and property are ignored.
        /// </summary>
        protected virtual void DeserializeResourceElement(XmlElement element, IResource resource,
            Context context)
        {
            string elementName = element.Name;
            if (elementName == "resource")
            {
                IResource r = DeserializeResource(element, context);
                resource.ChildResources.Add(r);
                return;
            }
            if (elementName == "property")
            {
                context.DeserializeXmlProperty(element, resource);
            }
        }

        private void DeserializeActivityPropertyDescriptors(XmlElement element, Context context)
        {
            XmlElement properties = element["properties"];
            if (properties == null)
            {
                return;
            }
            context.DeserializeXmlPropertyDescriptors(properties, typeof(IActivity));
        }

        /// <summary>
        /// Only direct activity children count, and a missing section yields an empty array.
        /// </summary>
        private IActivity[] DeserializeActivities(XmlElement document, Context context)
        {
            XmlElement activities = document["activities"];
            if (activities != null)
            {
                // The document's format replaces the context's for the remainder of this call. It
                // then also applies to every DateTime property parsed afterwards, including those
                // on constraints and reservations.
                if (activities.Attributes["dateFormat"] != null)
                {
                    context.DateFormat = activities.Attributes["dateFormat"].InnerText;
                }
                DeserializeActivityPropertyDescriptors(activities, context);
                ArrayList list = new ArrayList();
                foreach (XmlNode node in activities.ChildNodes)
                {
                    if ((node is XmlElement) && (node.Name == "activity"))
                    {
                        IActivity activity = DeserializeActivity((node as XmlElement), context);
                        if (activity != null)
                        {
                            list.Add(activity);
                            XmlElementSerializedEventArgs e0 = context.Args;
                            e0.SetValues((node as XmlElement), activity, context);
                            OnXmlElementDeserialized(e0);
                        }
                    }
                }
                IActivity[] activitiesArray = (IActivity[])list.ToArray(typeof(IActivity));
                XmlElementSerializedEventArgs e = context.Args;
                e.SetValues(activities, activitiesArray, context);
                OnXmlElementDeserialized(e);
                return activitiesArray;

            }
            return new IActivity[0];
        }

        /// <summary>
        /// Requires id and renames on a clash in the same way as resources. The auto-milestone
        /// check comes last, after the attributes and the property elements, so an explicit
        /// milestone value is already in place. The check only ever turns Milestone on.
        /// </summary>
        protected virtual IActivity DeserializeActivity(XmlElement activity, Context context)
        {
            XmlAttribute id = activity.Attributes["id"];
            if (id == null)
            {
                throw new XmlException("Missing 'id' attribute for an activity", null);
            }
            IActivity a = context.GetNewActivity(id.InnerText);
            DeserializeActivityAttributes(activity.Attributes, a, context);
            DeserializeActivityElements(activity.ChildNodes, a, context);
            // Duration is read from the activity after start and end are set. With AutoMilestone
            // on, an element whose start and end give the same time comes back as a milestone.
            if (context.AutoMilestone && !a.Milestone && a.Duration == TimeSpan.Zero)
            {
                a.Milestone = true;
            }
            return a;
        }

        private void DeserializeActivityAttributes(XmlAttributeCollection attributes, IActivity activity,
            Context context)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name != "id")
                {
                    DeserializeActivityAttribute(attribute, activity, context);
                }
            }
        }

        /// <summary>
        /// start and end must match the context's format exactly, or XmlConvert throws
        /// FormatException. complete is read as an XML double narrowed to float. milestone accepts
        /// the XML boolean forms true, false, 1 and 0. Other attribute names are ignored.
        /// </summary>
        protected virtual void DeserializeActivityAttribute(XmlAttribute attribute, IActivity activity,
            Context context)
        {
            string attributeName = attribute.Name;
            if (attributeName == "name")
            {
                activity.Name = attribute.InnerText;
                return;
            }
            if (attributeName == "start")
            {
                activity.StartTime = XmlConvert.ToDateTime(attribute.InnerText, context.DateFormat);
                return;
            }
            if (attributeName == "end")
            {
                activity.EndTime = XmlConvert.ToDateTime(attribute.InnerText, context.DateFormat);
                return;
            }
            if (attributeName == "complete")
            {
                activity.WorkComplete = (float)XmlConvert.ToDouble(attribute.InnerText);
                return;
            }
            if (attributeName == "info")
            {
                activity.Info = attribute.InnerText;
                return;
            }
            if (attributeName == "milestone")
            {
                activity.Milestone = XmlConvert.ToBoolean( attribute.InnerText );
            }
        }

        private void DeserializeActivityElements(XmlNodeList elements, IActivity activity, Context context)
        {
            foreach (XmlNode element in elements)
            {
                if (element is XmlElement)
                {
                    DeserializeActivityElement(element as XmlElement, activity, context);
                    XmlElementSerializedEventArgs e = context.Args;
                    e.SetValues(element as XmlElement, activity, context);
                    OnXmlElementDeserialized(e);
                }
            }
        }

        /// <summary>
        /// A nested activity is attached to the parent's ChildActivities. Its own ID is still
        /// entered in the context, so constraints and reservations can refer to it.
        /// </summary>
        protected virtual void DeserializeActivityElement(XmlElement element, IActivity activity,
            Context context)
        {
            string elementName = element.Name;
            if (elementName == "activity")
            {
                IActivity a = DeserializeActivity(element, context);
                activity.ChildActivities.Add(a);
                return;
            }
            if (elementName == "property")
            {
                context.DeserializeXmlProperty(element, activity);
            }
        }

        private void DeserializeConstraintPropertyDescriptors(XmlElement element, Context context)
        {
            XmlElement properties = element["properties"];
            if (properties == null)
            {
                return;
            }
            context.DeserializeXmlPropertyDescriptors(properties, typeof(IConstraint));
        }

        /// <summary>
        /// Reading mirrors the other sections: the descriptors come first, then each constraint
        /// child, and a missing element yields an empty array.
        /// </summary>
        private IConstraint[] DeserializeConstraints(XmlElement document, Context context)
        {
            XmlElement constraints = document["constraints"];
            if (constraints != null)
            {
                DeserializeConstraintPropertyDescriptors(constraints, context);
                ArrayList list = new ArrayList();
                foreach (XmlNode node in constraints.ChildNodes)
                {
                    if ((node is XmlElement) && (node.Name == "constraint"))
                    {
                        IConstraint constraint = DeserializeConstraint((node as XmlElement), context);
                        if (constraint != null)
                        {
                            list.Add(constraint);
                            XmlElementSerializedEventArgs e0 = context.Args;
                            e0.SetValues((node as XmlElement), constraint, context);
                            OnXmlElementDeserialized(e0);
                        }
                    }
                }
                IConstraint[] constraintsArray = ((IConstraint[])list.ToArray(typeof(IConstraint)));
                XmlElementSerializedEventArgs e = context.Args;
                e.SetValues(constraints, constraintsArray, context);
                OnXmlElementDeserialized(e);
                return constraintsArray;
            }
            return new IConstraint[0];
        }

        /// <summary>
        /// from, to and type are all required. The IDs are resolved first against activities
        /// created earlier in this call, including renamed ones, and then against the model. Type
        /// text that is not one of the three other hyphenated forms falls through to StartToStart,
        /// so both Start-Start and an unrecognized value give StartToStart.
        /// </summary>
        protected virtual IConstraint DeserializeConstraint(XmlElement constraint, Context context)
        {
            XmlAttribute fromAttr = constraint.Attributes["from"];
            XmlAttribute toAttr = constraint.Attributes["to"];
            XmlAttribute typeAttr = constraint.Attributes["type"];
            if ((fromAttr == null) || (toAttr == null) || (typeAttr == null))
            {
                throw new XmlException("Missing attribute for a constraint", null);
            }
            IActivity from = context.GetActivity(fromAttr.InnerText);
            IActivity to = context.GetActivity(toAttr.InnerText);
            ConstraintType type = (ConstraintType)context.ConvertFromString(
                typeAttr.InnerText, typeof(ConstraintType));
            IConstraint c = context.CreateConstraint(from, to, type);
            DeserializeConstraintAttributes(constraint.Attributes, c, context);
            DeserializeConstraintElements(constraint.ChildNodes, c, context);
            return c;
        }

        /// <summary>
        /// The three attributes consumed while creating the constraint are excluded, so only the
        /// remaining ones reach the overridable handler.
        /// </summary>
        private void DeserializeConstraintAttributes(XmlAttributeCollection attributes,
            IConstraint constraint, Context context)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if ((attribute.Name != "from") && (attribute.Name != "to") && (attribute.Name != "type"))
                {
                    DeserializeConstraintAttribute(attribute, constraint, context);
                }
            }
        }

        /// <summary>
        /// info is the only attribute a constraint takes beyond the required three; others are
        /// ignored.
        /// </summary>
        protected virtual void DeserializeConstraintAttribute(XmlAttribute attribute,
            IConstraint constraint, Context context)
        {
            if (attribute.Name == "info")
            {
                constraint.Info = attribute.InnerText;
            }
        }

        private void DeserializeConstraintElements(XmlNodeList elements, IConstraint constraint,
            Context context)
        {
            foreach (XmlNode element in elements)
            {
                if (element is XmlElement)
                {
                    DeserializeConstraintElement(element as XmlElement, constraint, context);

                    XmlElementSerializedEventArgs e = context.Args;
                    e.SetValues(element as XmlElement, constraint, context);
                    OnXmlElementDeserialized(e);
                }
            }
        }

        protected virtual void DeserializeConstraintElement(XmlElement element, IConstraint constraint,
            Context context)
        {
            if (element.Name == "property")
            {
                context.DeserializeXmlProperty(element, constraint);
            }
        }

        private void DeserializeReservationPropertyDescriptors(XmlElement element, Context context)
        {
            XmlElement properties = element["properties"];
            if (properties == null)
            {
                return;
            }
            context.DeserializeXmlPropertyDescriptors(properties, typeof(IReservation));
        }

        private IReservation[] DeserializeReservations(XmlElement document, Context context)
        {
            XmlElement reservations = document["reservations"];
            if (reservations != null)
            {
                DeserializeReservationPropertyDescriptors(reservations, context);
                ArrayList list = new ArrayList();
                foreach (XmlNode node in reservations.ChildNodes)
                {
                    if ((node is XmlElement) && (node.Name == "reservation"))
                    {
                        IReservation reservation = DeserializeReservation(node as XmlElement, context);
                        if (reservation != null)
                        {
                            list.Add(reservation);
                            XmlElementSerializedEventArgs e0 = context.Args;
                            e0.SetValues((node as XmlElement), reservation, context);
                            OnXmlElementDeserialized(e0);
                        }
                    }
                }
                IReservation[] reservationsArray = (IReservation[])list.ToArray(typeof(IReservation));
                XmlElementSerializedEventArgs e = context.Args;
                e.SetValues(reservations, reservationsArray, context);
                OnXmlElementDeserialized(e);
                return reservationsArray;
            }
            return new IReservation[0];
        }

        /// <summary>
        /// activity and resource are both required. The resource is looked up before the activity,
        /// each first among objects read in this call and then in the model, and both are handed to
        /// the context's CreateReservation.
        /// </summary>
        protected virtual IReservation DeserializeReservation(XmlElement reservation, Context context)
        {
            XmlAttribute activityAttr = reservation.Attributes["activity"];
            XmlAttribute resourceAttr = reservation.Attributes["resource"];
            if ((activityAttr == null) || (resourceAttr == null))
            {
                throw new XmlException("Missing attribute for a reservation", null);
            }
            IResource r = context.GetResource(resourceAttr.InnerText);
            IActivity a = context.GetActivity(activityAttr.InnerText);
            IReservation reservationObject = context.CreateReservation(a, r);
            DeserializeReservationAttributes(reservation.Attributes, reservationObject, context);
            DeserializeReservationElements(reservation.ChildNodes, reservationObject, context);
            return reservationObject;
        }

        private void DeserializeReservationAttributes(XmlAttributeCollection attributes,
            IReservation reservation, Context context)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if ((attribute.Name != "activity") && (attribute.Name != "resource"))
                {
                    DeserializeReservationAttribute(attribute, reservation, context);
                }
            }
        }

        /// <summary>
        /// units is read as an XML double and narrowed to float, and info is copied as given; other
        /// names are ignored.
        /// </summary>
        protected virtual void DeserializeReservationAttribute(XmlAttribute attribute,
            IReservation reservation, Context context)
        {
            string attributeName = attribute.Name;
            if (attributeName == "units")
            {
                reservation.Units = (float)XmlConvert.ToDouble(attribute.InnerText);
                return;
            }
            if (attributeName == "info")
            {
                reservation.Info = attribute.InnerText;
            }
        }

        private void DeserializeReservationElements(XmlNodeList elements, IReservation reservation,
            Context context)
        {
            foreach (XmlNode element in elements)
            {
                if (element is XmlElement)
                {
                    DeserializeReservationElement(element as XmlElement, reservation, context);
                    XmlElementSerializedEventArgs e = context.Args;
                    e.SetValues(element as XmlElement, reservation, context);
                    OnXmlElementDeserialized(e);
                }
            }
        }

        protected virtual void DeserializeReservationElement(XmlElement element,
            IReservation reservation, Context context)
        {
            if (element.Name == "property")
            {
                context.DeserializeXmlProperty(element, reservation);
            }
        }


        //
        // ISupportInitialize
        //

        public void BeginInit()
        {
            // While this flag is set, SetFileName only records names; nothing is loaded until
            // EndInit.
            _initializing = true;
        }

        public void EndInit()
        {
            // The flag is cleared before the loop, and each recorded model is loaded in Hashtable
            // enumeration order, which follows no particular sequence.
            _initializing = false;
            foreach (DictionaryEntry entry in _fileNames)
            {
                LoadFileIntoModel(entry.Key as IGanttModel, entry.Value as string);
            }
        }

        //
        // IExtenderProvider
        //

        bool IExtenderProvider.CanExtend(Object target)
        {
            // Only Gantt models receive the FileName property.
            return target is IGanttModel;
        }

        [Category("Data")]
        [DefaultValue("")]
        [Editor(typeof(SDXLGenericEditor), typeof(UITypeEditor))]
        [Description("The SDXL file to load into the model.")]
        public string GetFileName(IGanttModel model)
        {
            // A model that has no entry reports an empty string, matching the DefaultValue of the
            // FileName property.
            string fileName = (string)_fileNames[model];
            if (fileName != null)
            {
                return fileName;
            }
            return fileName = string.Empty;
        }

        private bool _initializing;

        /// <summary>
        /// Empties the model's activities and resources, then, for a non-empty value, reads the
        /// file through an XmlTextReader opened on that path or URL. The reader is closed and the
        /// assert reverted in finally, and EndUpdate also sits in finally. An empty value therefore
        /// leaves the model emptied.
        /// </summary>
        private void LoadFileIntoModel(IGanttModel model, string value)
        {
            model.BeginUpdate();
            try
            {
                model.Activities.Clear();
                model.Resources.Clear();
                if (value.Length != 0)
                {
                    // File and web permissions are asserted because XmlTextReader may open either
                    // a local path or a URL. The assert is reverted in the inner finally right
                    // after the reader is closed.
                    PermissionSet permissionSet = new PermissionSet(null);
                    permissionSet.AddPermission(new FileIOPermission(PermissionState.Unrestricted));
                    permissionSet.AddPermission(new WebPermission(PermissionState.Unrestricted));
                    permissionSet.Assert();
                    XmlTextReader reader = null;
                    try
                    {
                        reader = new XmlTextReader(value);
                        Deserialize(reader, model);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                        CodeAccessPermission.RevertAssert();
                    }
                }
            }
            finally
            {
                model.EndUpdate();
            }
        }

        /// <summary>
        /// A null model is ignored, and a null value is treated as empty. An empty value removes
        /// the model's entry and unhooks ModelDisposed; a non-empty value hooks it and stores the
        /// name. Outside BeginInit and EndInit the model is reloaded at once, so setting an empty
        /// name clears the model.
        /// </summary>
        public void SetFileName(IGanttModel model, string value) 
        {
            if (model == null)
            {
                return;
            }
            if (value == null)
            {
                value = string.Empty;
            }
            if (value.Length == 0)
            {
                if (_fileNames.ContainsKey(model))
                {
                    if (model is IComponent)
                    {
                        ((IComponent)model).Disposed -= new EventHandler(ModelDisposed);
                    }
                    _fileNames.Remove(model);
                }
            }
            else
            {
                if (model is IComponent)
                {
                    ((IComponent)model).Disposed += new EventHandler(ModelDisposed);
                }
                _fileNames[model] = value;
            }
            if (!_initializing)
            {
                LoadFileIntoModel(model, value);
            }
        }

        /// <summary>
        /// Routes disposal through SetFileName with null, which removes the model's entry and
        /// unhooks this handler.
        /// </summary>
        private void ModelDisposed(object source, EventArgs e)
        {
            IGanttModel model = (IGanttModel) source ;
            SetFileName(model,null);
        }

        /// <summary>
        /// Maps each extended model to its non-empty file name; SetFileName keeps empty names out
        /// of it.
        /// </summary>
        private Hashtable _fileNames = new Hashtable();


        /// <summary>
        /// Shown as a modal editor for the FileName property. EditValue hands every edit to the
        /// file-name dialog editor.
        /// </summary>
        internal class SDXLGenericEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public bool IsInAWebForm(IComponent component)
            {
                ISite site = component.Site;
                if (site == null)
                {
                    return false;
                }
                IContainer container = site.Container;
                if (container == null)
                {
                    return false;
                }
                foreach (IComponent comp in container.Components)
                {
                    if (comp is System.Web.UI.Control)
                    {
                        return true;
                    }
                }
                return false;
            }

            private UITypeEditor _filenameEditor = new SDXLFileNameEditor();
            private UITypeEditor _urlEditor = new SDXLUrlEditor();

              public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)   
            {
                // The property grid's instance must be a component; anything else throws
                // NullReferenceException before a dialog opens.
                IComponent comp = context.Instance as IComponent;
                if (comp == null)
                {
                    throw new NullReferenceException("SDXL Editor not connected !");
                }
                UITypeEditor myeditor = this._filenameEditor;
                return myeditor.EditValue(context, provider, value);
            }

            internal class SDXLFileNameEditor : FileNameEditor
            {
                /// <summary>
                /// Restricts the open dialog to files with the sdxl extension and sets its caption.
                /// </summary>
                protected override void InitializeDialog(OpenFileDialog openFileDialog)
                {
                    openFileDialog.Filter = "SDXL Files(*.sdxl)|*.sdxl";
                    openFileDialog.Title = "Select SDXL File";
                }
            }

            internal class SDXLUrlEditor : System.Web.UI.Design.ImageUrlEditor
            {
                protected override string Caption
                {
                    get
                    {
                        return "Select SDXL URL";
                    }
                }

                protected override string Filter
                {
                    get
                    {
                        return "SDXL Files(*.sdxl)|*.sdxl";
                    }
                }
            }
        }

        //
        // Context
        //
        public class Context
        {
            /// <summary>
            /// Takes a snapshot of the serializer's DateFormat and AutoMilestone settings. Changes
            /// the serializer makes later do not affect this context, and changes made to the
            /// context, such as the one from a document's dateFormat attribute, do not reach the
            /// serializer.
            /// </summary>
            public Context(GanttModelXmlSerializer serializer, IGanttModel model)
            {
                _model = model;
                _dateFormat = serializer.DateFormat;
                _autoMilestone = serializer.AutoMilestone;
            }

            /// <summary>
            /// One args object per context, shared by every raise in a call. A handler that keeps a
            /// reference sees its values replaced by the next element.
            /// </summary>
            internal XmlElementSerializedEventArgs Args
            {
                get
                {
                    return _event;
                }
            }

            public IGanttModel GanttModel
            {
                get
                {
                    return _model;
                }
            }

            public string DateFormat
            {
                get
                {
                    return _dateFormat;
                }
                set
                {
                    _dateFormat = value;
                }
            }

            public bool AutoMilestone
            {
                get
                {
                    return _autoMilestone;
                }
                set
                {
                    _autoMilestone = value;
                }
            }

            /// <summary>
            /// Looks first in the IDs met during this call, which are document IDs when reading and
            /// model IDs when writing, and then in the model. The model's FindResource decides what
            /// happens for an unknown ID.
            /// </summary>
            public IResource GetResource(string id)
            {
                IResource resource = _resourceIDs[id] as IResource;
                if (resource != null)
                {
                    return resource;
                }
                return _model.FindResource(id);
            }

            /// <summary>
            /// Renames when the ID was already assigned in this call or exists in the model. With R
            /// in the model and two R elements in the document, the first becomes R(1) and the
            /// second R(2). The document ID R then maps to the second object, so later references
            /// bind to it.
            /// </summary>
            public virtual IResource GetNewResource(string id)
            {
                string newId = ((_resourceNewIDs[id] != null) ||
                    (_model.FindResource(id) != null)) ? GetNewResourceID(_model, id) : id;
                IResource r = CreateResource(newId);
                AddResource(id, r);
                return r;
            }

            protected virtual IResource CreateResource(string id)
            {
                IResource r = _model.NewResource();
                r.ID = id;
                return r;
            }

            /// <summary>
            /// Counts up from 1 and skips any candidate already taken in this call or in the model.
            /// With R(1) taken, R gives R(2).
            /// </summary>
            protected virtual string GetNewResourceID(IGanttModel model, string id)
            {
                int i = 0;
                string newId;
                do
                {
                    i++;
                    newId = id + "(" + i + ")";
                }
                while ((_resourceNewIDs[newId] != null) || (model.FindResource(newId) != null));
                return newId;
            }

            /// <summary>
            /// Used while writing: records the resource under its own ID as written, which is what
            /// Contains checks.
            /// </summary>
            internal void AddResource(IResource resource)
            {
                _resourceIDs[resource.ID] = resource;
            }

            /// <summary>
            /// Used while reading: the document ID maps to the object for reference lookups, and
            /// the possibly renamed ID is reserved so later renames avoid it.
            /// </summary>
            internal void AddResource(string id, IResource resource)
            {
                _resourceIDs[id] = resource;
                _resourceNewIDs[resource.ID] = resource;
            }

            internal bool Contains(IResource resource)
            {
                return _resourceIDs.Contains(resource.ID);
            }

            /// <summary>
            /// Resolves an activity ID the same way GetResource does, preferring activities from
            /// this call over the model's.
            /// </summary>
            public IActivity GetActivity(string id)
            {
                IActivity activity = _activityIDs[id] as IActivity;
                if (activity != null)
                {
                    return activity;
                }
                return _model.FindActivity(id);
            }

            /// <summary>
            /// The same renaming scheme as GetNewResource, applied to activities. New activities
            /// are not in the model yet, so _activityNewIDs is what catches clashes among them.
            /// </summary>
            public virtual IActivity GetNewActivity(string id)
            {

                string newId =((_activityNewIDs[id] != null) ||
                    (_model.FindActivity(id) != null) ) ? GetNewActivityID(_model, id) : id;
                IActivity activity = CreateActivity(newId);
                AddActivity(id, activity);
                return activity;
            }

            protected virtual IActivity CreateActivity(string id)
            {
                IActivity activity = _model.NewActivity();
                activity.ID = id;
                return activity;
            }

            /// <summary>
            /// Produces id(1), id(2) and so on until a candidate is free both in this call and in
            /// the model.
            /// </summary>
            protected virtual string GetNewActivityID(IGanttModel model, string id)
            {
                int i = 0;
                string newId;
                do
                {
                    i++;
                    newId = id + "(" + i + ")";
                }
                while ((_activityNewIDs[newId] != null) || (model.FindActivity(newId) != null));
                return newId;
            }

            internal void AddActivity(IActivity activity)
            {
                _activityIDs[activity.ID] = activity;
            }

            /// <summary>
            /// The old ID is used for reference lookup and the new ID for clash checks, so a
            /// renamed activity is reachable through the ID the document gave it.
            /// </summary>
            internal void AddActivity(string oldId, IActivity activity)
            {
                _activityIDs[oldId] = activity;
                _activityNewIDs[activity.ID] = activity;
            }

            internal bool Contains(IActivity activity)
            {
                return _activityIDs.Contains(activity.ID);
            }

            /// <summary>
            /// Overridable factory through which every deserialized constraint, and the placeholder
            /// used for descriptors, is created.
            /// </summary>
            public virtual IConstraint CreateConstraint(IActivity fromActivity, IActivity toActivity,
                ConstraintType type)
            {
                return _model.NewConstraint(fromActivity, toActivity, type);
            }

            public virtual IReservation CreateReservation(IActivity activity,
                IResource resource)
            {
                return _model.NewReservation(activity, resource);
            }

            /// <summary>
            /// A property table per runtime type, built once per context; a new call rebuilds it.
            /// </summary>
            private Hashtable _serializableProperties = new Hashtable();

            /// <summary>
            /// Dropping the entry makes the next lookup rebuild the table, so a custom property
            /// just added to the model is picked up.
            /// </summary>
            private void InvalidateSerializableProperties(Type type)
            {
                _serializableProperties.Remove(type);
            }

            /// <summary>
            /// Builds a name-to-descriptor table from GanttDescriptor's serializable properties.
            /// Read-only properties and names in the instance's exclusion set are skipped. The key
            /// is the XmlAttribute name when one is given and the property name otherwise, so a
            /// property Cost marked XmlAttribute("cost") is written and looked up as cost.
            /// </summary>
            [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
            private Hashtable GetSerializableProperties(object instance)
            {
                Hashtable shtable = _serializableProperties[instance.GetType()] as Hashtable;
                if (shtable == null)
                {
                    PropertyDescriptorCollection pds =  GanttDescriptor.GetSerializableProperties(instance);
                    shtable  = new Hashtable();
                    HashSet excludedProperties = GetExcludedProperties(instance);
                    foreach (PropertyDescriptor pd in pds)
                    {
                        if( pd.IsReadOnly )
                            continue;
                        if ((excludedProperties != null) && excludedProperties.Contains(pd.Name))
                        {
                            continue;
                        }
                        XmlAttributeAttribute xmlAttributeAttribute = (XmlAttributeAttribute)
                            pd.Attributes[typeof(XmlAttributeAttribute)];
                        string propertyName = (xmlAttributeAttribute != null) ?
                            xmlAttributeAttribute.AttributeName : pd.Name;
                        shtable[propertyName] = pd;
                    }
                    _serializableProperties[instance.GetType()] = shtable;
                }
                return shtable;
            }

            /// <summary>
            /// Writes one property element per property whose ShouldSerializeValue is true and
            /// whose value converts to a non-null string. The order follows Hashtable enumeration.
            /// The serialized event is raised per element only when a serializer is passed.
            /// </summary>
            [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
            internal void SerializeXmlProperties(XmlElement element,
                object instance, GanttModelXmlSerializer serializer)
            {
                Hashtable properties = GetSerializableProperties(instance);
                foreach (DictionaryEntry entry in properties)
                {
                    string propertyName = entry.Key as string;
                    PropertyDescriptor pd = entry.Value as PropertyDescriptor;
                    if (pd.ShouldSerializeValue(instance))
                    {
                        string value = this.ConvertToString(instance, pd);
                        if (value != null)
                        {
                            XmlElement propElement = element.OwnerDocument.CreateElement("property");
                            propElement.SetAttribute("name", propertyName);
                            propElement.InnerText = value;
                            element.AppendChild(propElement);
                            if (serializer != null)
                            {
                                this.Args.SetValues(propElement, instance, this);
                                serializer.OnXmlElementSerialized(this.Args);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns false and leaves the instance unchanged when the name attribute is missing,
            /// when the name is not a serializable property, or when the text converts to null.
            /// </summary>
            [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
            internal bool DeserializeXmlProperty(XmlElement element, object instance)
            {
                XmlAttribute nameAttribute = element.Attributes["name"];
                if (nameAttribute != null)
                {
                    Hashtable properties = GetSerializableProperties(instance);
                    PropertyDescriptor pd = properties[nameAttribute.InnerText] as PropertyDescriptor;
                    if (pd != null)
                    {
                        object value = ConvertFromString(element.InnerText, instance, pd);
                        if (value != null)
                        {
                            pd.SetValue(instance, value);
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Builds placeholder objects with null IDs through the overridable factories, only so
            /// that property descriptors can be read. IsAssignableFrom runs from the given type
            /// toward the interface, so passing the interface type itself matches its branch.
            /// </summary>
            private object CreateFakeObject(Type type)
            {
                if (type.IsAssignableFrom(typeof(IActivity)))
                {
                    return CreateActivity(null);
                }
                if (type.IsAssignableFrom(typeof(IResource)))
                {
                    return CreateResource(null);
                }
                if (type.IsAssignableFrom(typeof(IConstraint)))
                {
                    IActivity fromActivity = CreateActivity(null);
                    IActivity toActivity = CreateActivity(null);
                    return CreateConstraint(fromActivity, toActivity, ConstraintType.EndToStart);
                }
                if (type.IsAssignableFrom(typeof(IReservation)))
                {
                    IActivity activity = CreateActivity(null);
                    IResource resource = CreateResource(null);
                    return CreateReservation(activity, resource);
                }
                return null;
            }

            /// <summary>
            /// Describes each serializable property by name and XML type name. A default value is
            /// added when a CustomPropertyDescriptor or a DefaultValueAttribute supplies one and it
            /// converts to a string.
            /// </summary>
            [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
            internal void SerializeXmlPropertyDescriptors(XmlElement element, object instance)
            {
                Hashtable properties = GetSerializableProperties(instance);
                ArrayList list = new ArrayList();
                foreach (DictionaryEntry entry in properties)
                {
                    string propertyName = entry.Key as string;
                    PropertyDescriptor pd = entry.Value as PropertyDescriptor;
                    XmlElement propertyElement = element.OwnerDocument.CreateElement("property");
                    propertyElement.SetAttribute("name", propertyName);
                    propertyElement.SetAttribute("type", ConvertToXmlType(pd.PropertyType));
                    object defaultValue;
                    if (pd is CustomPropertyDescriptor)
                    {
                        defaultValue = ((CustomPropertyDescriptor)pd).DefaultValue;
                    }
                    else
                    {
                        DefaultValueAttribute defaultValueAttribute =
                            (DefaultValueAttribute)pd.Attributes[typeof(DefaultValueAttribute)];
                        defaultValue = (defaultValueAttribute != null) ? defaultValueAttribute.Value : null;
                    }
                    if (defaultValue != null)
                    {
                        string value = ConvertToString(instance, defaultValue, pd);
                        if (value != null)
                        {
                            propertyElement.SetAttribute("defaultValue", value);
                        }
                    }
                    element.AppendChild(propertyElement);
                }
            }

            /// <summary>
            /// When no placeholder exists for the type, nothing is written, and the caller then
            /// drops the empty properties element.
            /// </summary>
            internal void SerializeXmlPropertyDescriptors(XmlElement element, Type type)
            {
                object obj = CreateFakeObject(type);
                if (obj == null)
                {
                    return;
                }
                SerializeXmlPropertyDescriptors(element, obj);
            }

            /// <summary>
            /// Custom property collections are available only when the model is a BaseGanttModel;
            /// any other model returns null, and unknown properties in a properties section are
            /// then skipped.
            /// </summary>
            private CustomPropertyDescriptorCollection GetCustomPropertyDescriptorCollection(Type type)
            {
                BaseGanttModel model = GanttModel as BaseGanttModel;
                if (model == null)
                {
                    return null;
                }
                if (typeof(IActivity).IsAssignableFrom(type))
                {
                    return model.CustomActivityProperties;
                }
                if (typeof(IResource).IsAssignableFrom(type))
                {
                    return model.CustomResourceProperties;
                }
                if (typeof(IConstraint).IsAssignableFrom(type))
                {
                    return model.CustomConstraintProperties;
                }
                if (typeof(IReservation).IsAssignableFrom(type))
                {
                    return model.CustomReservationProperties;
                }
                return null;
            }

            /// <summary>
            /// Supplies a default for a custom property that declares none. Strings get an empty
            /// string and classes get a new instance from their parameterless constructor. Enums
            /// get their first value, bool gets true, char gets 'a', DateTime gets today's date and
            /// Color gets White. The remaining listed numeric types get zero. Any other type
            /// throws. string is tested before IsClass because it has no parameterless constructor.
            /// </summary>
            private object GetDefaultValueForType(Type type)
            {
                if (type == typeof(string))
                {
                    return string.Empty;
                }
                if (type.IsClass)
                {
                    ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                    if (ci != null)
                    {
                        return ci.Invoke(null);
                    }
                    throw new Exception("Cannot create default value for type " + type.Name);
                }
                if (type.IsEnum)
                {
                    Array list = Enum.GetValues(type);
                    if (list.Length > 0)
                    {
                        return list.GetValue(0);
                    }
                    throw new Exception("Cannot create default value for type " + type.Name);
                }
                if (type.IsValueType)
                {
                    if (type == typeof(bool))
                    {
                        return true;
                    }
                    if (type == typeof(byte))
                    {
                        return (byte)0;
                    }
                    if (type == typeof(char))
                    {
                        return 'a';
                    }
                    if (type == typeof(DateTime))
                    {
                        return DateTime.Today;
                    }
                    if (type == typeof(decimal))
                    {
                        return new decimal(0);
                    }
                    if (type == typeof(double))
                    {
                        return (double)0;
                    }
                    if (type == typeof(Color))
                    {
                        return Color.White;
                    }
                    if (type == typeof(short))
                    {
                        return (short)0;
                    }
                    if (type == typeof(int))
                    {
                        return 0;
                    }
                    if (type == typeof(long))
                    {
                        return (long)0;
                    }
                    if (type == typeof(float))
                    {
                        return (float)0;
                    }
                    if (type == typeof(TimeSpan))
                    {
                        return TimeSpan.FromDays(0);
                    }
                    throw new Exception("Cannot create default value for type " + type.Name);
                }
                throw new Exception("Cannot create default value for type " + type.Name);
            }

            internal void DeserializeXmlPropertyDescriptors(XmlElement element, Type type)
            {
                object obj = CreateFakeObject(type);
                if (obj == null)
                {
                    return;
                }
                DeserializeXmlPropertyDescriptors(element, obj);
            }

            /// <summary>
            /// For each property element, name and type are required. A name that is already known
            /// must declare exactly the descriptor's type, or InvalidCastException is thrown. An
            /// unknown name is registered as a custom property, and its default is parsed from
            /// defaultValue when present. For example, name cost with type Double and defaultValue
            /// 2.5 adds a double property defaulting to 2.5.
            /// </summary>
            [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
            internal void DeserializeXmlPropertyDescriptors(XmlElement element, object instance)
            {
                Hashtable properties = GetSerializableProperties(instance);
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement propertyElement = node as XmlElement;
                    if ((propertyElement != null) && (propertyElement.Name == "property"))
                    {
                        XmlAttribute nameAttribute = propertyElement.Attributes["name"];
                        if (nameAttribute == null)
                        {
                            throw new XmlException("Missing name attribute in a property description section.", null);
                        }
                        XmlAttribute typeAttribute = propertyElement.Attributes["type"];
                        if (typeAttribute == null)
                        {
                            throw new XmlException("Missing type attribute in a property description section.", null);
                        }
                        string propertyName = nameAttribute.InnerText;
                        PropertyDescriptor pd = properties[propertyName] as PropertyDescriptor;
                        Type type = ConvertFromXmlType(typeAttribute.InnerText, pd != null);
                        if (type == null)
                        {
                            throw new XmlException("Unknown type in a property description section : " + typeAttribute.InnerText, null);
                        }
                        if (pd != null)
                        {
                            if (pd.PropertyType != type)
                            {
                                throw new InvalidCastException("Mismatch between the XML type of a property section and a property descriptor.");
                            }
                        }
                        else
                        {
                            CustomPropertyDescriptorCollection col = GetCustomPropertyDescriptorCollection(instance.GetType());
                            if (col != null)
                            {
                                XmlAttribute defaultValueAttribute = propertyElement.Attributes["defaultValue"];
                                // ConvertFromString by type returns null for types it has no case
                                // for, so such a property is registered with a null default.
                                object defaultValue = (defaultValueAttribute == null) ? GetDefaultValueForType(type) :
                                    ConvertFromString(defaultValueAttribute.InnerText, type);
                                col.Add(propertyName, type, defaultValue);
                                // Clears the cached table so that the property just added becomes
                                // serializable for the items read afterwards.
                                InvalidateSerializableProperties(instance.GetType());
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Maps common types to XML type names, returning the same names ConvertFromXmlType
            /// accepts, so a round trip gets the same type back. bool maps to Boolean, double to
            /// Double, float to Float, and sbyte to Byte, while byte maps to unsignedByte. Any
            /// other type, such as Color or Guid, is written by its assembly-qualified name.
            /// </summary>
            private string ConvertToXmlType(Type type)
            {
                switch (type.FullName)
                {
                    case "System.Uri":
                        return "anyURI";
                    case "System.Byte[]":
                        return "hexBinary";
					case "System.Boolean":
						return "Boolean";
                    case "System.SByte":
                        return "Byte";
                    case "System.DateTime":
                        return "dateTime";
                    case "System.Decimal":
                        return "decimal";
					case "System.Double":
						return "Double";
                    case "System.TimeSpan":
                        return "duration";
                    case "System.String[]":
                        return "ENTITIES";
					case "System.String":
						return "string";
					case "System.Single":
						return "Float";
					case "System.Int32":
						return "int";
					case "System.Int64":
						return "long";
                    case "System.Xml.XmlQualifiedName":
                        return "QName";
					case "System.Int16":
						return "short";
					case "System.Byte":
						return "unsignedByte";
					case "System.UInt16":
						return "unsignedShort";
					case "System.UInt32":
						return "unsignedInt";
					case "System.UInt64":
						return "unsignedLong";
                    default:
                        return type.AssemblyQualifiedName;
                }
            }

            /// <summary>
            /// Several XML schema names fold onto one type. gYear, time and Date all give DateTime,
            /// and integer and its signed variants give decimal. Anything unlisted is resolved with
            /// Type.GetType, and an unresolved name returns null, which the caller reports as an
            /// unknown type.
            /// </summary>
            private Type ConvertFromXmlType(string type, bool knownProperty)
            {
                switch (type)
                {
                    case "anyURI":
                        return typeof(Uri);
                    case "hexBinary":
                    case "base64Binary":
                        return typeof(byte[]);
                    case "Boolean":
                        return typeof(bool);
                    case "Byte":
                        return typeof(sbyte);
                    case "gMonthDay":
                    case "gDay":
                    case "gYear":
                    case "gYearMonth":
                    case "dateTime":
                    case "time":
                    case "timePeriod":
                    case "month":
                    case "Date":
                        return typeof(DateTime);
                    case "integer":
                    case "negativeInteger":
                    case "nonNegativeInteger":
                    case "nonPositiveInteger":
                    case "positiveInteger":
                    case "decimal":
                        return typeof(decimal);
                    case "Double":
                        return typeof(double);
                    case "duration":
                        return typeof(TimeSpan);
                    case "IDREFS":
                    case "NMTOKENS":
                    case "ENTITIES":
                        return typeof(string[]);
                    case "ID":
                    case "IDREF":
                    case "language":
                    case "Name":
                    case "NCName":
                    case "string":
                    case "NMTOKEN":
                    case "token":
                    case "normalizedString":
                    case "NOTATION":
                    case "ENTITY":
                        return typeof(string);
                    case "Float":
                        return typeof(float);
                    case "int":
                        return typeof(int);
                    case "long":
                        return typeof(long);
                    case "QName":
                        return typeof(XmlQualifiedName);
                    case "short":
                        return typeof(short);
                    case "unsignedByte":
                        return typeof(byte);
                    case "unsignedInt":
                        return typeof(uint);
                    case "unsignedLong":
                        return typeof(ulong);
                    case "unsignedShort":
                        return typeof(ushort);
                    default:
                        Type resolved = Type.GetType(type, false);
                        // A known property's type is only compared, never constructed.
                        return ((resolved != null) && (knownProperty || resolved.IsValueType)) ? resolved : null;
                }
            }

            /// <summary>
            /// A minimal descriptor context handed to type converters. It exposes only the instance
            /// and the descriptor, offers no services or container, and answers false to
            /// OnComponentChanging.
            /// </summary>
            internal class InternalDescriptorContext : ITypeDescriptorContext, IServiceProvider
            {
                public object GetService(Type serviceType)
                {
                    return null;
                }

                public void OnComponentChanged()
                {
                }

                public IContainer Container
                {
                    get
                    {
                        return null;
                    }
                }

                public bool OnComponentChanging()
                {
                    return false;
                }

                public object Instance
                {
                    get
                    {
                        return _instance;
                    }
                }

                public PropertyDescriptor PropertyDescriptor
                {
                    get
                    {
                        return _pd;
                    }
                }

                public void ResetValues()
                {
                    _instance = null;
                    _pd = null;
                }

                public void SetValues(object instance, PropertyDescriptor pd)
                {
                    _instance = instance;
                    _pd = pd;
                }

                public InternalDescriptorContext()
                    : base()
                {
                }

                public InternalDescriptorContext(object instance, PropertyDescriptor pd)
                    : base()
                {
                    _instance = instance;
                    _pd = pd;
                }

                private object _instance;
                private PropertyDescriptor _pd;
            }

            /// <summary>
            /// Tries the built-in conversions first and then the property's TypeConverter with the
            /// invariant culture, if that converter accepts strings. The shared converter context
            /// is reset in finally after each use, and null comes back when neither path applies.
            /// </summary>
            internal object ConvertFromString(string value,
                object instance, PropertyDescriptor pd)
            {
                object obj = ConvertFromString(value, pd.PropertyType);
                if (obj != null)
                {
                    return obj;
                }
                TypeConverter converter = pd.Converter;
                if (converter != null)
                {
                    if (_converterContext == null)
                    {
                        _converterContext = new InternalDescriptorContext(instance, pd);
                    }
                    else
                    {
                        _converterContext.SetValues(instance, pd);
                    }
                    try
                    {
                        if (converter.CanConvertFrom(_converterContext, typeof(string)))
                        {
                            obj = converter.ConvertFromString(_converterContext,CultureInfo.InvariantCulture,
                                value);
                        }
                    }
                    finally
                    {
                        _converterContext.ResetValues();
                    }
                }
                return obj;
            }

            /// <summary>
            /// Converts XML text for the types it knows and returns null for any other type, enums
            /// other than ConstraintType included. DateTime uses the context's current DateFormat.
            /// Numbers and booleans use XmlConvert's invariant forms, so 2.5 and 1 for true are
            /// accepted, while a comma decimal is not.
            /// </summary>
            internal object ConvertFromString(string value, Type type)
            {
                if (type == typeof(string))
                {
                    return value;
                }
                if (type == typeof(ConstraintType))
                {
                    if (value == "End-End")
                    {
                        return ConstraintType.EndToEnd;
                    }
                    if (value == "End-Start")
                    {
                        return ConstraintType.EndToStart;
                    }
                    if (value == "Start-End")
                    {
                        return ConstraintType.StartToEnd;
                    }
                    return ConstraintType.StartToStart;
                }
                if (type == typeof(Guid))
                {
                    return XmlConvert.ToGuid(value);
                }
                if (type == typeof(DateTime))
                {
                    return XmlConvert.ToDateTime(value, DateFormat);
                }
                if (type == typeof(TimeSpan))
                {
                    return XmlConvert.ToTimeSpan(value);
                }
                if (type == typeof(double))
                {
                    return XmlConvert.ToDouble(value);
                }
                if (type == typeof(float))
                {
                    return (float)XmlConvert.ToDouble(value);
                }
                if (type == typeof(ulong))
                {
                    return XmlConvert.ToUInt64(value);
                }
                if (type == typeof(uint))
                {
                    return XmlConvert.ToUInt32(value);
                }
                if (type == typeof(ushort))
                {
                    return XmlConvert.ToUInt16(value);
                }
                if (type == typeof(byte))
                {
                    return XmlConvert.ToByte(value);
                }
                if (type == typeof(long))
                {
                    return XmlConvert.ToInt64(value);
                }
                if (type == typeof(int))
                {
                    return XmlConvert.ToInt32(value);
                }
                if (type == typeof(short))
                {
                    return XmlConvert.ToInt16(value);
                }
                if (type == typeof(sbyte))
                {
                    return XmlConvert.ToSByte(value);
                }
                if (type == typeof(decimal))
                {
                    return XmlConvert.ToDecimal(value);
                }
                if (type == typeof(char))
                {
                    return XmlConvert.ToChar(value);
                }
                if (type == typeof(bool))
                {
                    return XmlConvert.ToBoolean(value);
                }
                return null;
            }

            /// <summary>
            /// Reads the property value from the instance and converts it as ConvertToString with
            /// an explicit value does.
            /// </summary>
            internal string ConvertToString(object instance,
                PropertyDescriptor pd)
            {
                object obj = pd.GetValue(instance);
                return ConvertToString(instance, obj, pd);
            }

            /// <summary>
            /// Tries three steps in turn: the built-in string forms, then the property's
            /// TypeConverter with the invariant culture, then the value's own ToString. A Color,
            /// for example, takes the converter path when its converter can produce a string.
            /// </summary>
            internal string ConvertToString(object instance, object value,
                PropertyDescriptor pd)
            {
                string str = ConvertToString(value);
                if (str != null)
                {
                    return str;
                }
                TypeConverter converter = pd.Converter;
                if (converter != null)
                {
                    if (_converterContext == null)
                    {
                        _converterContext = new InternalDescriptorContext(instance, pd);
                    }
                    else
                    {
                        _converterContext.SetValues(instance, pd);
                    }
                    try
                    {
                        if (converter.CanConvertTo(_converterContext, typeof(string)))
                        {
                            str = converter.ConvertToString(_converterContext, CultureInfo.InvariantCulture,
                                value);
                        }
                    }
                    finally
                    {
                        _converterContext.ResetValues();
                    }
                }
                if (str == null)
                {
                    return value.ToString();
                }
                return str;
            }

            /// <summary>
            /// The inverse of ConvertFromString by type. Each check matches one exact boxed type,
            /// and any other value, including enums other than ConstraintType, returns null so the
            /// caller falls back to a converter.
            /// </summary>
            internal string ConvertToString(object instance)
            {
                if (instance is string)
                {
                    return (string)instance;
                }
                if (instance is ConstraintType)
                {
                    switch ((ConstraintType)instance)
                    {
                        case ConstraintType.EndToEnd:
                            return "End-End";
                        case ConstraintType.EndToStart:
                            return "End-Start";
                        case ConstraintType.StartToEnd:
                            return "Start-End";
                        case ConstraintType.StartToStart:
                        default:
                            return "Start-Start";
                    }
                }
                if (instance is Guid)
                {
                    return XmlConvert.ToString((Guid)instance);
                }
                if (instance is DateTime)
                {
                    // Uses the context's current format, so dates inside property elements follow
                    // the same format as activity start and end within a call.
                    return XmlConvert.ToString((DateTime)instance, DateFormat);
                }
                if (instance is TimeSpan)
                {
                    return XmlConvert.ToString((TimeSpan)instance);
                }
                if (instance is double)
                {
                    return XmlConvert.ToString((double)instance);
                }
                if (instance is float)
                {
                    return XmlConvert.ToString((float)instance);
                }
                if (instance is ulong)
                {
                    return XmlConvert.ToString((ulong)instance);
                }
                if (instance is uint)
                {
                    return XmlConvert.ToString((uint)instance);
                }
                if (instance is ushort)
                {
                    return XmlConvert.ToString((ushort)instance);
                }
                if (instance is byte)
                {
                    return XmlConvert.ToString((byte)instance);
                }
                if (instance is long)
                {
                    return XmlConvert.ToString((long)instance);
                }
                if (instance is int)
                {
                    return XmlConvert.ToString((int)instance);
                }
                if (instance is short)
                {
                    return XmlConvert.ToString((short)instance);
                }
                if (instance is sbyte)
                {
                    return XmlConvert.ToString((sbyte)instance);
                }
                if (instance is decimal)
                {
                    return XmlConvert.ToString((decimal)instance);
                }
                if (instance is char)
                {
                    return XmlConvert.ToString((char)instance);
                }
                if (instance is bool)
                {
                    return XmlConvert.ToString((bool)instance);
                }
                return null;
            }

            /// <summary>
            /// Created on first use and reused for every converter call made through this context.
            /// </summary>
            private GanttModelXmlSerializer.Context.InternalDescriptorContext _converterContext;
            private IGanttModel _model;
            private string _dateFormat;
            private bool _autoMilestone;
            /// <summary>
            /// The two ID tables map the IDs used in lookups, document IDs when reading and model
            /// IDs when writing, to objects. The two NewID tables hold the IDs actually assigned
            /// while reading, so renames avoid them.
            /// </summary>
            private Hashtable _activityIDs = new Hashtable();
            private Hashtable _resourceIDs = new Hashtable();
            private Hashtable _activityNewIDs = new Hashtable();
            private Hashtable _resourceNewIDs = new Hashtable();
            private XmlElementSerializedEventArgs _event = new XmlElementSerializedEventArgs();
        }

        /// <summary>
        /// Resolves external references met while a document is loaded. The DTD, matched by its
        /// public identifier or by the file name, and the schema, matched by its file name, are
        /// read from manifest resources named after this class's namespace plus the file name.
        /// Every other URI gets an empty stream, so no outside content is read through this
        /// resolver.
        /// </summary>
        internal class SDXLResolver : XmlUrlResolver
        {
            public static readonly string DTDPublicId = "-/ILOG/JViews/SDXL";
            public static readonly string DTD = "sdxl.dtd";
            public static readonly string SCHEMA = "sdxl.xsd";
            public static readonly SDXLResolver Instance = new SDXLResolver();

            public SDXLResolver() : base()
            {
            }

            [WebPermission(SecurityAction.Assert, Unrestricted=true)]
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                if ((absoluteUri.AbsoluteUri.IndexOf(DTDPublicId) != -1) || absoluteUri.AbsoluteUri.EndsWith(DTD))
                {
                    Assembly a = typeof(SDXLResolver).Assembly;
                    // GetManifestResourceStream returns null when the assembly has no resource of
                    // that name.
                    Stream stream = a.GetManifestResourceStream(typeof(SDXLResolver).Namespace + "." + DTD);
                    return stream;
                }
                if (absoluteUri.AbsoluteUri.EndsWith(SCHEMA))
                {
                    Assembly a = typeof(SDXLResolver).Assembly;
                    Stream stream = a.GetManifestResourceStream(typeof(SDXLResolver).Namespace + "." + SCHEMA);
                    return stream;
                }
                // An empty stream stands in for any other entity, so those references resolve to
                // no content rather than being fetched.
                return new MemoryStream(new byte[0]);
            }
        }
    }
}
