using System;
using System.IO;
using System.Data;
using System.Text;
using System.Xml;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections.Generic;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{

  /// <summary>
  /// Provides clipboard support for resources, activities, constraints and reservations.
  /// </summary>
  /// 
  [UIPermission(SecurityAction.Assert, Unrestricted = true)]
  public sealed class GanttClipboard
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    GanttClipboard()
    {
    }

    /// <summary>
    /// Returns null both when the clipboard holds no text and when the text is empty, so callers
    /// test only for null.
    /// </summary>
    static private String GetStringData()
    {
      IDataObject data = Clipboard.GetDataObject();
      if (data != null)
      {
        object by_example = data.GetData(DataFormats.StringFormat);
        // An empty string is treated like a missing one, which makes IsEmpty report true for it.
        if (by_example == null || by_example.ToString().Length == 0)
          return null;
        return by_example.ToString();
      }
      return null;
    }

    /// <summary>
    /// Returns null when there is nothing to parse; the caller owns the returned reader and must
    /// close it.
    /// </summary>
    static TextReader GetXmlReader()
    {
      String xml_str = GetStringData();
      if (xml_str == null || xml_str.Length == 0)
        return null;
      return new StringReader(xml_str);
    }

    /// <summary>
    /// A plain StringWriter reports UTF-16, which the XML writer would copy into the declaration;
    /// overriding Encoding makes the text on the clipboard declare UTF-8.
    /// </summary>
    private class StringWriterUTF8 : StringWriter
    {
      public override Encoding Encoding
      {
        get { return Encoding.UTF8; }
      }
    }

    /// <summary>
    /// Shared by every clipboard call in the process, so replacing it changes how both copy and
    /// paste read and write XML.
    /// </summary>
    static GanttModelXmlSerializer _serializer = new GanttModelXmlSerializer();

    /// <summary>
    /// Use a custom serializer to write and parse paste data.
    /// </summary>
    /// <param name="serializer">The serializer to use.</param>
    public static void SetSerializer(GanttModelXmlSerializer serializer)
    {
      // No null check is made; passing null makes every later put or get fail with a null
      // reference.
      _serializer = serializer;
    }

    /// <summary>
    /// Determine whether there are any resources in the clipboard.
    /// </summary>
    public static Boolean IsEmpty()
    {
      // True only when no non-empty text is on the clipboard; any text counts as content, even if
      // it does not parse as resources.
      return (GetStringData() == null);
    }

    //
    // Private method serializing resources.
    //
    static private void PutResources(IResource[] resources)
    {
      TextWriter xml_writer = new StringWriterUTF8();
      try
      {
        _serializer.SerializeResources(xml_writer, resources);
        // Only the string format is offered, so other applications see the XML as plain text.
        DataObject new_data  = new DataObject(DataFormats.StringFormat, xml_writer.ToString());
        Clipboard.SetDataObject(new_data);
      }
      finally
      {
        xml_writer.Close();
      }
    }

    /// <summary>
    /// Retrieve the resources present in the clipboard, if any.
    /// </summary>
    /// <param name="model">The data model in which to find/create the timelines associated with the the resources.</param>
    public static IResource[] GetResources(IGanttModel model)
    {
      TextReader xml_reader = GetXmlReader();
      IResource[] view = null;
      if (xml_reader != null)
      {
        try
        {
          // Malformed XML yields an empty result instead of an exception; other exception types
          // still reach the caller.
          view =_serializer.DeserializeResources (xml_reader, model);
        }
        catch (XmlException)
        {
        }
        finally
        {
          xml_reader.Close();
        }
      }

      if (view != null)
        return view;
      // Never returns null, so callers can check Length alone.
      return new IResource[0];
    }

    /// <summary>
    /// Cut the specified resources to the clipboard.
    /// </summary>
    /// <param name="resources">The resources to cut.</param>
    /// <param name="temporary">The selected flag for resource.</param>
    /// <param name="sorted">Whether resource was sorted.</param>
    static internal void CutToClipboard(IResource[] resources, bool temporary, bool sorted)
    {
      // An empty selection leaves the clipboard untouched instead of overwriting it with an empty
      // list.
      if (resources.Length != 0)
      {
        // The resources are written out before removal, so the XML holds their state as it was
        // before they left the model.
        PutResources(resources);
        GanttModelUtil.RemoveResources(resources, temporary, sorted);
      }
    }

    /// <summary>
    /// Cut the selected resources in the controller to the clipboard.
    /// </summary>
    /// <param name="controller">The resource controller from which to select the resources to move.</param>
    /// <param name="sorted">Whether is sorted.</param>
    static internal void CutToClipboard(IResourceRowController controller, bool sorted)
    {
      CutToClipboard(controller.GetSelectedResources(), true, sorted);
    }

    /// <summary>
    /// Cut the specified resource to the clipboard and remove it from the table.
    /// The resource is also removed from the model it belongs to, if any.
    /// </summary>
    /// <param name="resources">The resources to cut.</param>
    public static void CutToClipboard(IResource[] resources)
    {
      CutToClipboard(resources, false, false);
    }

    /// <summary>
    /// Copy the resources of the specified resource rows to the clipboard.
    /// </summary>
    /// <param name="controller">The row controller from which to select the resources to move.</param>
    static internal void CopyToClipboard(IResourceRowController controller)
    {
      CopyToClipboard(controller.GetSelectedResources());
    }

    /// <summary>
    /// Copy the specified resources to the clipboard.
    /// </summary>
    /// <param name="resources">The resources to copy.</param>
    public static void CopyToClipboard(IResource[] resources)
    {
      // Unlike cut, an empty array still replaces the clipboard contents.
      PutResources(resources);
    }

    /// <summary>
    /// Paste the resources from the clipboard at the current row.
    /// </summary>
    /// <param name="controller">The table to which to paste the resources.</param>
    static internal void PasteResourcesFromClipboard(ResourceTable controller)
    {
      IGanttModel model = controller.GanttModel;
      if (model == null) return;
      IResource[] resources = GetResources(model);
      if (resources == null || resources.Length == 0) return;
      IResourceCollection coll;
      int pos;
      // With no rows there is no current row to anchor on, so items go at the start of the
      // top-level collection.
      if (controller.RowCount == 0)
      {
        pos = 0;
        coll = model.Resources;
      }
      else
      {
        IResource resource = controller.GetResourceAt(controller.CurrentRow);
        // The position is among the siblings under the current row's parent, so the paste lands
        // before the current row at the same level.
        pos = controller.GetIndexOfChild(resource.Parent, resource);
        // In a mapped view the nodes are placed first at the view position, and insertion into the
        // model collection then starts at 0; for example a current row at position 3 with two
        // pasted items moves them to view positions 3 and 4.
        if (controller.NeedsMapping)
        {
          // Make sure the pasted nodes are visible
          foreach (IResource res in resources)
            controller.TreeModelView.MoveNode(res, pos++);
          pos = 0;
        }
        coll = (resource.Parent == null) ? model.Resources : resource.Parent.ChildResources;
      }
      // Inserted before the row that was current, so that row shifts down past the pasted items.
      coll.InsertRange(pos, resources);
      // Selects the first pasted item; -1 means it has no visible row and the selection is left as
      // it was.
      int row = controller.IndexOfRow(resources[0]);
      if (row != -1)
      {
        controller.SetSelectionInterval(row, row);
        controller.CurrentRow = row;
      }
    }

    //
    // Private method serializing activities.
    //
    static private void PutActivities(IActivity[] activities)
    {
      TextWriter xml_writer = new StringWriterUTF8();
      try
      {
        _serializer.SerializeActivities(xml_writer, activities);
        DataObject new_data = new DataObject(DataFormats.StringFormat, xml_writer.ToString());
        Clipboard.SetDataObject(new_data);
      }
      finally
      {
        xml_writer.Close();
      }
    }

    /// <summary>
    /// Retrieve the activities present in the clipboard, if any.
    /// </summary>
    /// <param name="model">The data model in which to find/create the timelines associated with the the activities.</param>
    /// <param name="constraints">An array in which to store the constraints between activities present in the clipboard, if any.</param>
    public static IActivity[] GetActivities(IGanttModel model, out IConstraint[] constraints)
    {
      TextReader xml_reader = GetXmlReader();
      // Set before the try so the out parameter is assigned even when reading throws.
      constraints = null;
      IActivity[] view = null;
      if (xml_reader != null)
      {
        try
        {
          view = _serializer.DeserializeActivities(xml_reader, model, out constraints);
        }
        catch (XmlException)
        {
        }
        finally
        {
          xml_reader.Close();
        }
      }

      // Normalised to an empty array so the caller can read Length without a null test.
      if (constraints == null)
        constraints = new IConstraint[0];

      if (view != null)
        return view;
      return new IActivity[0];
    }

    /// <summary>
    /// Cut the specified activities to the clipboard.
    /// </summary>
    /// <param name="temporary">The selected flag for activity.</param>
    /// <param name="sorted">Whether activity was sorted.</param>
    static internal void CutToClipboard(IActivity[] activities, bool temporary, bool sorted)
    {
      if (activities.Length != 0)
      {
        PutActivities(activities);
        GanttModelUtil.RemoveActivities(activities, temporary, sorted);
      }
    }

    /// <summary>
    /// Cut the selected activities in the controller to the clipboard.
    /// </summary>
    /// <param name="controller">The activity controller from which to select the activities to move.</param>
    /// <param name="sorted">Whether is sorted.</param>
    static internal void CutToClipboard(IActivityRowController controller, bool sorted)
    {
      CutToClipboard(controller.GetSelectedActivities(), true, sorted);
    }

    /// <summary>
    /// Cut the specified activities to the clipboard and remove it from the table.
    /// The activities are also removed from the model they belongs to, if any.
    /// They are removed from the gantt-chart as well.
    /// </summary>
    /// <param name="activities">The activities to cut.</param>
    public static void CutToClipboard(IActivity[] activities)
    {
      CutToClipboard(activities, false, false);
    }

    /// <summary>
    /// Copy the activities of the specified activity rows to the clipboard.
    /// </summary>
    /// <param name="controller">The row controller from which to select the activities to move.</param>
    static internal void CopyToClipboard(IActivityRowController controller)
    {
      CopyToClipboard(controller.GetSelectedActivities());
    }

    /// <summary>
    /// Copy the specified activities to the clipboard.
    /// </summary>
    /// <param name="activities">The activities to copy.</param>
    public static void CopyToClipboard(IActivity[] activities)
    {
      PutActivities(activities);
    }

    /// <summary>
    /// Paste the activities from the clipboard at the current row.
    /// </summary>
    /// <param name="controller">The controller to which to paste the activities.</param>
    static internal void PasteActivitiesFromClipboard(ActivityTable controller)
    {
      IGanttModel model = controller.GanttModel;
      if (model == null) return;
      IConstraint[] constraints;
      IActivity[] activities = GetActivities(model, out constraints);
      if (activities == null || activities.Length == 0) return;
      IActivityCollection coll;
      int pos;
      if (controller.RowCount == 0)
      {
        pos = 0;
        coll = model.Activities;
      }
      else
      {
        IActivity activity = controller.GetActivityAt(controller.CurrentRow);
        pos = controller.GetIndexOfChild(activity.Parent, activity);
        if (controller.NeedsMapping)
        {
          // Make sure the pasted nodes are visible
          foreach (IActivity act in activities)
            controller.TreeModelView.MoveNode(act, pos++);
          pos = 0;
        }
        coll = (activity.Parent == null) ? model.Activities : activity.Parent.ChildActivities;
      }
      coll.InsertRange(pos, activities);
      int row = controller.IndexOfRow(activities[0]);
      if (row != -1)
      {
        controller.SetSelectionInterval(row, row);
        controller.CurrentRow = row;
      }
      // Constraints are added only after the activities are in the model, since they link those
      // activities.
      if (constraints.Length > 0)
        model.Constraints.AddRange(constraints);
    }

    /// <summary>
    /// Retrieve the constraints present in the clipboard, if any.
    /// </summary>
    /// <param name="model">The data model in which to find/create the constraints.</param>
    public static IConstraint[] GetConstraints(IGanttModel model)
    {
      TextReader xml_reader = GetXmlReader();
      IConstraint[] view = null;
      if (xml_reader != null)
      {
        try
        {
          view = _serializer.DeserializeConstraints(xml_reader, model);
        }
        catch (XmlException)
        {
        }
        finally
        {
          xml_reader.Close();
        }
      }
      if (view != null)
        return view;
      return new IConstraint[0];
    }

    /// <summary>
    /// Retrieve the reservations present in the clipboard, if any.
    /// </summary>
    /// <param name="model">The data model in which to find/create the reservations.</param>
    public static IReservation[] GetReservations(IGanttModel model)
    {
      TextReader xml_reader = GetXmlReader();
      IReservation[] view = null;
      if (xml_reader != null)
      {
        try
        {
          view = _serializer.DeserializeReservations(xml_reader, model);
        }
        catch (XmlException)
        {
        }
        finally
        {
          xml_reader.Close();
        }
      }
      if (view != null)
        return view;
      return new IReservation[0];
    }

  }
}
