/*
 * Hosts the printer services panel. It has buttons that send command strings to the selected
 * printer through Module1 and ButtonPanelControl._buttons, a job history grid loaded from an XML
 * job log, and a printer information window filled from a status DataSet. The host passes shared
 * objects in through ImportSubjects, and after that, status and modeler events refresh the
 * information window while _printerInfoVisible is true. Most button handlers follow the same
 * order: take the panel-wide barrier with BlockGui(true), test the modeler state, check a password
 * where the printer needs one, send the command, show the outcome on the status bar, and release
 * the barrier with BlockGui(false). The history can be exported as tab-separated text or as XML,
 * and the selected row's report name decides whether a detailed job report can be downloaded. Grid
 * column layout is saved and restored through SaveSettings and RestoreSettings, and layout changes
 * are passed up to the host through SettingsChangedEvent.
 */
using commonnet;
using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ButtonPanel;
using ModelServerTypes;



namespace PrinterServices
{
   /// <summary>
   /// Summary description for PrinterServicesControl.
   /// </summary>
   public partial class PrinterServicesControl : System.Windows.Forms.UserControl
   {
      private ClippedPanel gbcMaintenance;
      private ClippedPanel gbcAdministration;
      private System.Windows.Forms.Button bc3DPrinterUpdate;
      private System.Windows.Forms.Button bcLaunchUpdater;
      private System.Windows.Forms.Button bcOnlineInfo;
      private System.Windows.Forms.Button bcCalibration;
      private System.Windows.Forms.Button bc3DPrinterLog;
      private System.Windows.Forms.Button bcReportProblem;
      private System.Windows.Forms.Button bcAbout;
      private System.Windows.Forms.Button bc3DPrinterPassword;
      private System.Windows.Forms.Button bc3DPrintTime;
      private System.Windows.Forms.SaveFileDialog saveFileDialog1;
      private System.Windows.Forms.Button bcExportConfig;
      private System.Windows.Forms.Button bcExportHistory;
      private System.Windows.Forms.ToolTip toolTip1;
      private System.Windows.Forms.OpenFileDialog openFileDialog1;
      /// <summary>
      /// History grid. CreateEmptyHistoryGrid and bc3DPrinterLog_Click set its DataSource to a
      /// read-only DataView, and the export and selection code cast DataSource back to DataView, so
      /// any other source type makes those paths fail into their catch blocks.
      /// </summary>
      private ConfigDataGrid dgJobLog;
      /// <summary>
      /// The single table style of the history grid. Its column styles decide both the visible
      /// columns and the columns of the empty table built in CreateEmptyHistoryGrid, and their
      /// HeaderText is reused as header text in the tab-separated export.
      /// </summary>
      private System.Windows.Forms.DataGridTableStyle tsJobLogStyle;
      private commonnet.DataGridROTextColumn tbcolJobName;
      private commonnet.DataGridROTextColumn tbcolOwner;
      private commonnet.DataGridROTextColumn tbcolStarted;
      private commonnet.DataGridROTextColumn tbcolFinish;
      /// <summary>
      /// Duration columns use DataGridRODurationColumn; SaveTxtFile recognises them by this exact
      /// type name and strips and localizes their time text before writing it.
      /// </summary>
      private commonnet.DataGridRODurationColumn tbcolDuration;
      private commonnet.DataGridRODurationColumn tbcolEstTime;
      private commonnet.DataGridROTextColumn tbcolSliceHeight;
      private commonnet.DataGridROTextColumn tbcolStatus;
      private commonnet.DataGridROTextColumn tbcolModelTip;
      private commonnet.DataGridROTextColumn tbcolModelMatl;
      private commonnet.DataGridROTextColumn tbcolModelVol;
      private commonnet.DataGridROTextColumn tbcolSupportVol;
      private commonnet.DataGridROTextColumn tbcolPackList;
      /// <summary>
      /// Panel holding the history grid and its export, delete, job report and close buttons. It is
      /// returned by ExpandedHistoryControl and passed with ResizePrinterHistoryEvent so the host
      /// can expand or collapse it.
      /// </summary>
      private commonnet.ClippedPanel gbcExpandedHistory;
      private System.Windows.Forms.Button bcCloseHistory;
      private System.Windows.Forms.Button bcExpandedExport;
      private System.Windows.Forms.Button bcDeleteLog;
      /// <summary>
      /// Starts disabled in InitializeComponent and after every history load; only
      /// EnableJobReportButton turns it on, when the selected row carries a usable report name.
      /// </summary>
      private System.Windows.Forms.Button bcDetailedJobReport;
      private System.Windows.Forms.Button bcSetup;
      private System.Windows.Forms.Button bcLicenseFile;

      /// <summary> 
      /// Required designer variable.
      /// </summary> 
      private System.ComponentModel.Container components = null;

      public PrinterServicesControl()
      {
         // This call is required by the Windows.Forms Form Designer.
         InitializeComponent();

         // The resource managers must exist before the text and tooltip assignments below, which
         // read _rmApp, and before any header formatting, which reads _rmStr; _rmPucApp is only
         // used to translate job completion statuses when the history is loaded.
         _rmApp = RaldezaUtil.GetApplicationResources();
         _rmStr = RaldezaUtil.GetStringResources();
         _rmPucApp = RaldezaUtil.GetPucApplicationResources();

         // These localized texts and tooltips run after InitializeComponent, so they replace the
         // ones it set from the control's own resource file.
         this.toolTip1.SetToolTip(this.bc3DPrinterUpdate, _rmApp.GetString("PrinterServices.bc3DPrinterUpdate.ToolTip"));
         this.toolTip1.SetToolTip(this.bcLaunchUpdater, _rmApp.GetString("PrinterServices.bcLaunchUpdater.ToolTip"));
         this.bcAbout.Text = _rmApp.GetString("PrinterServices.bcAbout.Text");
         this.toolTip1.SetToolTip(this.bcAbout, _rmApp.GetString("PrinterServices.bcAbout.ToolTip"));
         this.bc3DPrinterLog.Text = _rmApp.GetString("PrinterServices.bc3DPrinterLog.Text");
         this.toolTip1.SetToolTip(this.bc3DPrinterLog, _rmApp.GetString("PrinterServices.bc3DPrinterLog.ToolTip"));
         this.toolTip1.SetToolTip(this.bcExportConfig, _rmApp.GetString("PrinterServices.bcExportConfig.ToolTip"));
         this.bc3DPrinterPassword.Text = _rmApp.GetString("PrinterServices.bc3DPrinterPassword.Text");
         this.toolTip1.SetToolTip(this.bc3DPrinterPassword, _rmApp.GetString("PrinterServices.bc3DPrinterPassword.ToolTip"));
         this.bc3DPrintTime.Text = _rmApp.GetString("PrinterServices.bc3DPrintTime.Text");
         this.toolTip1.SetToolTip(this.bc3DPrintTime, _rmApp.GetString("PrinterServices.bc3DPrintTime.ToolTip"));
         this.toolTip1.SetToolTip(this.bcExportHistory, _rmApp.GetString("PrinterServices.bcExportHistory.ToolTip"));
         this.dgJobLog.CaptionText = _rmApp.GetString("PrinterServices.dgJobLog.CaptionText");
         this.toolTip1.SetToolTip(this.dgJobLog, _rmApp.GetString("PrinterServices.dgJobLog.ToolTip"));
         this.toolTip1.SetToolTip(this.bcExpandedExport, _rmApp.GetString("PrinterServices.bcExpandedExport.ToolTip"));
         this.toolTip1.SetToolTip(this.bcDeleteLog, _rmApp.GetString("PrinterServices.bcDeleteLog.ToolTip"));
         this.toolTip1.SetToolTip(this.bcDetailedJobReport, _rmApp.GetString("PrinterServices.bcDetailedJobReport.ToolTip"));
         this.toolTip1.SetToolTip(this.bcCloseHistory, _rmApp.GetString("PrinterServices.bcCloseHistory.ToolTip"));

         // Setup code and license buttons are made visible only when IsCatalystEX and
         // IsDesignjet3D are both false; otherwise they keep the visibility InitializeComponent
         // gave them.
         if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D()) {
             this.bcSetup.Visible = true;
             this.bcLicenseFile.Visible = true;
         }
         // The online information button stays visible only when IsDesignjet3D is true.
         if (!RaldezaUtil.IsDesignjet3D())
         {
             this.bcOnlineInfo.Visible = false;
         }

         // For the WaveFrontClient application the expanded-history export button takes its text
         // from a different resource key.
         if (RaldezaUtil.GetApplicationID() == ApplicationID.WaveFrontClient)
         {
             this.bcExpandedExport.Text = _rmApp.GetString("ExportHistoryButtonName");
         }

         // The external updater button is hidden for the same two application types that do not
         // get the setup and license buttons.
         if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
         {
             this.bcLaunchUpdater.Visible = false;
         }

         // Nothing has been imported yet and no information window exists; ImportSubjects fills
         // _modelerInfo, and bcAbout_Click sets _printerInfoVisible once a window is shown.
         _modelerInfo = null;
         _printerInfoVisible = false;
         _bIncludeOperationOdometers = false;

         // hide model and support columns in expanded history grid for non-T class modelers
         if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D()) {
             // Removing the two styles also drops these columns from the empty table built in
             // CreateEmptyHistoryGrid. A later history load may still contain such data columns
             // without a style, and SaveTxtFile then takes their header from a resource key
             // instead of a column style.
             this.tsJobLogStyle.GridColumnStyles.Remove(this.tbcolModelTip);
             this.tsJobLogStyle.GridColumnStyles.Remove(this.tbcolModelMatl);
         }

         // At exactly 120 DPI each column is widened by a fixed number of pixels; any other DPI
         // keeps the widths from resources. Example: a job name column 100 pixels wide becomes
         // 112.
         float dpi = this.CreateGraphics().DpiX;
         if (dpi == 120)
         {
            // 20% bigger
             {
                 this.tbcolJobName.Width = this.tbcolJobName.Width + 12;
                 this.tbcolOwner.Width = this.tbcolOwner.Width + 16;
                 this.tbcolStarted.Width = this.tbcolStarted.Width + 12;
                 this.tbcolFinish.Width = this.tbcolFinish.Width + 12;
                 this.tbcolDuration.Width = this.tbcolDuration.Width + 12;
                 // Estimate and slice height columns are widened only when their width is above
                 // zero, so a column kept hidden at width 0 does not become visible here.
                 if (this.tbcolEstTime.Width > 0) { this.tbcolEstTime.Width = this.tbcolEstTime.Width + 12; }
                 if (this.tbcolSliceHeight.Width > 0) { this.tbcolSliceHeight.Width = this.tbcolSliceHeight.Width + 12; }
                 this.tbcolStatus.Width = this.tbcolStatus.Width + 24;
                 this.tbcolModelTip.Width = this.tbcolModelTip.Width + 12;
                 this.tbcolModelMatl.Width = this.tbcolModelMatl.Width + 12;
                 this.tbcolModelVol.Width = this.tbcolModelVol.Width + 14;
                 this.tbcolSupportVol.Width = this.tbcolSupportVol.Width + 14;
                 this.tbcolPackList.Width = this.tbcolPackList.Width + 22;
             }
         }
         this.tbcolJobName.CellSelectMode = CellSelectMode.Entire;
         this.tbcolOwner.CellSelectMode = CellSelectMode.Entire;
         this.tbcolStarted.CellSelectMode = CellSelectMode.Entire;
         this.tbcolFinish.CellSelectMode = CellSelectMode.Entire;
         this.tbcolDuration.CellSelectMode = CellSelectMode.Entire;
         this.tbcolEstTime.CellSelectMode = CellSelectMode.Entire;
         this.tbcolSliceHeight.CellSelectMode = CellSelectMode.Entire;
         this.tbcolStatus.CellSelectMode = CellSelectMode.Entire;
         this.tbcolModelTip.CellSelectMode = CellSelectMode.Entire;
         this.tbcolModelMatl.CellSelectMode = CellSelectMode.Entire;
         this.tbcolModelVol.CellSelectMode = CellSelectMode.Entire;
         this.tbcolSupportVol.CellSelectMode = CellSelectMode.Entire;
         this.tbcolPackList.CellSelectMode = CellSelectMode.Entire;
         // The grid shows its own tooltips through the same ToolTip component as the buttons.
         this.dgJobLog.ToolTip = this.toolTip1;

         // Layout changes in the grid are forwarded through SettingsChangedHandler to this
         // control's SettingsChangedEvent, so the host learns when settings should be saved.
         this.dgJobLog.SettingsChangedEvent += new ConfigDataGrid.SettingsChangedEventHandler(this.SettingsChangedHandler);

         // helper delegate to access this.ButtonPanel.button[i].Enabled from other thread
         _enableJobReportButtonDelegate = new EnableJobReportButtonDelegate(this.EnableJobReportButton);
      }
      public void ExportSubjects(System.Collections.ArrayList subjects)
      {
      }

      /// <summary>
      /// Subjects are recognised by their exact runtime type name, so a derived type with another
      /// name, or any other object, is ignored. Each matched ModelerInfo or ModelerStatusData gets
      /// an event subscription. Importing the same object twice subscribes twice, and its handler
      /// then runs twice per change. A later subject of the same type replaces the stored
      /// reference, but the earlier subscription stays in place.
      /// </summary>
      public void ImportSubjects(System.Collections.ArrayList subjects)
      {
         foreach (Object subject in subjects)
         {
             if (subject.GetType().ToString().Equals("commonnet.ModelerInfo"))
            {
               // save the ModelerInfo object and register for changes to the modeler
               // state.
                _modelerInfo = (commonnet.ModelerInfo)subject;
               _modelerInfo.ModelerStatusChangeEvent += new commonnet.ModelerInfo.ModelerStatusEventHandler(this.ModelerStatusEventHandler);
            }
            else if (subject.GetType().ToString().Equals("commonnet.DisplayUnits"))
            {
               // save the DisplayUnits object which will be need by the Printer Info dialog
               _displayUnits = (commonnet.DisplayUnits)subject;
            }
            else if (subject.GetType().ToString().Equals("commonnet.ModelerStatusData"))
            {
               // save the ModelerStatusData Object and register for changes to the status data
               _modelerStatusData = (commonnet.ModelerStatusData)subject;
               _modelerStatusData.ModelerStatusDataChangeEvent += new commonnet.ModelerStatusData.ModelerStatusDataEventHandler(this.StatusPollEventHandler);
            }
         }
      }


      /// <summary>
      /// Writes exactly one serialized ConfigDataGridSettings object at the stream's current
      /// position. RestoreSettings reads one object back from the same position, so a host that
      /// stores several controls in one stream must restore them in the same order it saved them.
      /// </summary>
      public void SaveSettings(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, FileStream fs)
      {
          commonnet.ConfigDataGridSettings cdgs;

          cdgs = this.dgJobLog.ExtractSettings();
          bf.Serialize(fs, cdgs);
      }

      /// <summary>
      /// Defaults are cached before the stored settings are applied, so the grid keeps its designer
      /// names and hidden states for later reference. If the next object in the stream is not a
      /// ConfigDataGridSettings, the as cast gives null, and that null is what ApplySettings
      /// receives.
      /// </summary>
      public void RestoreSettings(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, FileStream fs)
      {
          commonnet.ConfigDataGridSettings cdgs;

          // cache the names and hidden state for future reference
          this.dgJobLog.CacheDefaults();

          cdgs = bf.Deserialize(fs) as commonnet.ConfigDataGridSettings;

          this.dgJobLog.ApplySettings(cdgs);
      }

        // handlers
        public event SettingsChangedEventHandler SettingsChangedEvent;
        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot leave the delegate null at the call.
        /// </summary>
        protected void raise_SettingsChangedEvent(Object sender)
        {
            SettingsChangedEventHandler eh = SettingsChangedEvent;
            if (eh != null)
            {
                eh(sender);
            }
        }

        public event ResizePrinterHistoryEventHandler ResizePrinterHistoryEvent;
        /// <summary>
        /// Raised with expand true after a history load and with false from the close button; the
        /// host receives a title and the gbcExpandedHistory panel to resize.
        /// </summary>
        protected void raise_ResizePrinterHistoryEvent(bool expand, string title, Control control)
        {
            ResizePrinterHistoryEventHandler eh = ResizePrinterHistoryEvent;
            if (eh != null)
            {
                eh(expand, title, control);
            }
        }
        /// <summary>
        /// The history panel the host places and sizes when ResizePrinterHistoryEvent asks it to
        /// expand or collapse.
        /// </summary>
        public Control ExpandedHistoryControl {
            get {
                return gbcExpandedHistory;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the component container is disposed first and
            // base.Dispose(true) runs in finally, so base cleanup happens even if a component
            // throws; the finalizer path goes straight to base.Dispose(false).
            if (disposing)
            {
                try {
                    // dispose of all owned objects
                    {
                        if (components != null) {
                            components.Dispose();
                        }
                    }
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }


        /// <summary>
        /// Event signatures for the two events this control raises; the settings sender is the
        /// grid's own sender argument, passed through unchanged.
        /// </summary>
        public delegate void SettingsChangedEventHandler(Object sender);
        public delegate void ResizePrinterHistoryEventHandler(bool expand, string title, Control control);


        /// <summary> 
        /// Create an empty history grid
        /// </summary>
        private void CreateEmptyHistoryGrid()
        {
            // Builds a table with one column per remaining column style, named by its MappingName,
            // so the grid shows headers and no rows. It runs on Load and after a successful
            // history delete, and it wraps the table in a DataView to keep the DataSource type the
            // export and selection code cast to.
            System.Data.DataSet ds = new System.Data.DataSet("Job");
            System.Data.DataTable HistoryTable = new System.Data.DataTable("Job");

            // add grid columns to dataset
            for (int j = 0; j < this.dgJobLog.TableStyles[0].GridColumnStyles.Count; ++j)
            {
                System.Data.DataColumn HistoryColumn = new System.Data.DataColumn(this.dgJobLog.TableStyles[0].GridColumnStyles[j].MappingName);
                HistoryTable.Columns.Add(HistoryColumn);
            }

            // reset column headers
            FormatLogColumnHeaders();
            // The caption becomes a prompt to load the history; bc3DPrinterLog_Click later
            // replaces it with the printer's history title.
            this.dgJobLog.CaptionText = _rmApp.GetString("PrinterServices.ClickViewPrinterHistory");

            // add table to dataset
            ds.Tables.Add(HistoryTable);

            // add dataset to view
            System.Data.DataView dv = new System.Data.DataView(ds.Tables[0]);
            // AllowEdit and AllowNew set to false keep the grid read only and stop the grid from
            // offering an empty new row.
            dv.AllowEdit = false;
            dv.AllowNew = false;
            this.dgJobLog.DataSource = dv;
        }


        /// <summary>
        /// Format the headers of the job log
        /// </summary>
        private void FormatLogColumnHeaders()
        {
            // Header texts are read from _rmStr each time this runs, so they follow the culture
            // loaded at that moment. Volume headers receive cubic units and slice height receives
            // linear units. Without an imported DisplayUnits, both receive an empty string, so a
            // format such as "Model Vol ({0})" becomes "Model Vol ()".
            this.tbcolDuration.HeaderText = _rmStr.GetString("PrinterServices.BuildDuration");
            this.tbcolEstTime.HeaderText = _rmStr.GetString("EstimateTimeHeaderText");
            this.tbcolModelTip.HeaderText = _rmStr.GetString("ModelTipHeaderText");
            string matlUnits = "";
            string sliceUnits = "";
            if (_displayUnits != null)
            {
                matlUnits = _displayUnits.CubicVolumeUnits;
                sliceUnits = _displayUnits.Units;
            }
            this.tbcolModelVol.HeaderText = string.Format(_rmStr.GetString("ModelVolHeaderText"), matlUnits);
            this.tbcolSupportVol.HeaderText = string.Format(_rmStr.GetString("SupportVolHeaderText"), matlUnits);

            // Slice Height only applicable to D Class
            if (_modelerInfo != null && Module1.isModelerDClassChar(_modelerInfo.ModelerType))
            {
                // could have set with designer
                ComponentResourceManager resources = new ComponentResourceManager(typeof(PrinterServicesControl));

                // need to reapply these
                resources.ApplyResources(this.tbcolSliceHeight, "tbcolSliceHeight");
            }
            else
            {
                // For non-D-class printers, or before a ModelerInfo is imported, the slice height
                // column is collapsed to width 0. For D class, reapplying the resource values
                // restores its resource width after an earlier collapse.
                this.tbcolSliceHeight.Width = 0;
            }

            // Header text is set after ApplyResources, so the unit-bearing text replaces whatever
            // the resources assign to the column.
            this.tbcolSliceHeight.HeaderText = string.Format(_rmStr.GetString("SliceHeightHeaderText"), sliceUnits);
        }

        /// <summary>
        /// Writes the grid's underlying table as XML inside a DataSet named Job. The table is
        /// copied because the view's table already belongs to another DataSet, and a DataTable can
        /// be in only one. The whole table is copied in table order, so a view sort does not change
        /// the file. FileMode.Create replaces any existing file.
        /// </summary>
        private void SaveXmlFile(string filename)
        {
            FileStream outFileStream = null;
            try
            {
                outFileStream = new FileStream(filename, FileMode.Create);

                System.Data.DataSet histDataSet = new System.Data.DataSet("Job");
                System.Data.DataView histDataView = (DataView)this.dgJobLog.DataSource;

                histDataSet.Tables.Add(histDataView.Table.Copy());
                histDataSet.WriteXml(outFileStream);

                // The success message names the chosen file; any exception, including a DataSource
                // that is not a DataView, falls to the generic failure message instead.
                RaldezaStatusBar.SetStatusText(string.Format("{0} {1}",
                   _rmStr.GetString( "PrinterServices.SavedHistoryFile"), filename), StatusMsgType.Info);

            }
            catch (Exception ex)
            {
                // Every failure gets one generic error on the status bar, and the stream is still
                // closed in finally.
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SaveHistoryFailed"), StatusMsgType.Error);
                Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.SaveXmlFile, [{0}]", ex.ToString()));
            }
            finally
            {
                if (outFileStream != null)
                {
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes tab-separated text: one header line, then a blank line, then one line per row.
        /// Every cell is followed by a tab, so each line ends with a trailing tab, and the file
        /// does not end with a newline. Like the XML export, it writes the underlying table in
        /// table order rather than the view's order.
        /// </summary>
        private void SaveTxtFile(string filename)
        {
            // Always true, so the comparison below simply selects the columns flagged as
            // durations.
            bool bIsTimeColumn = true;
            // StreamWriter writes anything written to it to a stream. 
            StreamWriter outStreamWriter = null;
            FileStream outFileStream = null;
            try
            {
                outFileStream = new FileStream(filename, FileMode.Create);
                outStreamWriter = new StreamWriter(outFileStream);

                System.Data.DataSet histDataSet = new System.Data.DataSet("Job");
                System.Data.DataView histDataView = this.dgJobLog.DataSource as System.Data.DataView;
                histDataSet.Tables.Add(histDataView.Table.Copy());
                System.Data.DataTable histDataTable = histDataSet.Tables[0];
                // Write the column headers
                StringBuilder msgBuilder = new StringBuilder(200);
                Module1.doInsightCmd("varDisplayValue modelerType", msgBuilder, msgBuilder.Capacity);
                int NumberOfColumns = histDataTable.Columns.Count;
                bool[] bIsTimeCol = new bool[NumberOfColumns];
                for (int i = 0; i < NumberOfColumns; i++)
                {
                    string colName = histDataTable.Columns[i].ColumnName;
                    string headerText = null;
                    bIsTimeCol[i] = false;
                    // When a column style maps this column, its header comes from that style.
                    // Columns without a style, such as the ones removed in the constructor, look
                    // up resource key PrinterServices.<column name> instead.
                    if (this.tsJobLogStyle.GridColumnStyles.Contains(colName))
                    {
                        headerText = this.tsJobLogStyle.GridColumnStyles[colName].HeaderText;

                        // Check if it is a time (need special handling for localization)
                        if (this.tsJobLogStyle.GridColumnStyles[colName].GetType().ToString().Equals("commonnet.DataGridRODurationColumn"))
                        {
                            // The type-name check is exact, so only styles that are exactly
                            // DataGridRODurationColumn have their cells reformatted below.
                            bIsTimeCol[i] = true;
                        }

                        // '\r' and '\n' can not be placed in a cell in a Excel spreadhead.  Convert to simple space.
                        headerText = headerText.Replace('\r', ' ').Replace('\n', ' ');
                        // A single Replace pass collapses pairs of spaces. So "Build\r\nTime"
                        // becomes "Build  Time" and then "Build Time", while three spaces in a row
                        // would still leave two.
                        headerText = headerText.Replace("  ", " "); // remove 2 continuous spaces
                    }
                    else
                    {
                        // ResourceManager.GetString returns null for a missing key, and
                        // string.Format writes a null argument as empty text, so such a header
                        // becomes an empty field.
                        headerText = _rmStr.GetString(string.Format("PrinterServices.{0}", colName));
                    }
                    Debug.WriteLine(headerText);
                    outStreamWriter.Write(string.Format("{0}\t", headerText));

                }
                outStreamWriter.WriteLine();

                // Write the History data grid
                for (int i = 0; i < histDataTable.Rows.Count; i++)
                {
                    System.Data.DataRow rowInput = null;
                    // Each row starts with WriteLine, which ends the previous line; before the
                    // first row this produces the blank line after the header.
                    outStreamWriter.WriteLine();
                    rowInput = histDataTable.Rows[i];
                    for (int j = 0; j < NumberOfColumns; j++)
                    {
                        // Cells are written with ToString, so DBNull cells come out as empty
                        // fields.
                        object cell = rowInput[j];
                        if (bIsTimeCol[j] == bIsTimeColumn)
                        {
                            // Leading zeros are stripped from duration text, and a leading colon
                            // gets one zero back before localizing. Example: "00:12:30" becomes
                            // ":12:30" and then "0:12:30", and "01:05:00" becomes "1:05:00". Cells
                            // that are not strings are written unchanged.
                            char[] Values = { '0' };
                            string s = cell as string;
                            if (s != null)
                            {
                                s = s.TrimStart(Values);
                                if (s.StartsWith(":"))
                                {
                                    s = string.Format("0{0}", s.ToString());
                                }
                                cell = RaldezaUtil.LocalizeTimeRemaining(s);
                            }
                            
                        }
                        outStreamWriter.Write(cell.ToString());
                        outStreamWriter.Write("\t");
                    }
                }
                RaldezaStatusBar.SetStatusText(string.Format("{0} {1}",
                _rmStr.GetString( "PrinterServices.SavedHistoryFile"), filename), StatusMsgType.Info);

            }
            catch (Exception excp)
            {
                // Any exception is reported once on the status bar; the file created by
                // FileMode.Create stays on disk with whatever was written so far.
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SaveHistoryFailed"), StatusMsgType.Error);
                Debug.WriteLine(excp.ToString());
            }
            finally
            {
                if (outStreamWriter != null)
                {
                    // The writer is flushed and closed before the file stream is closed, so
                    // buffered text reaches the file.
                    outStreamWriter.Flush();
                    outStreamWriter.Close();
                }
                if (outFileStream != null)
                {
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Shows an indefinite progress indicator while it asks the printer for its state and its
        /// internal state, reusing one buffer of capacity 100 that is cleared before each command.
        /// The serial number is fetched only when bFetchSerialNum is true, SerialNumber is not
        /// null, and the state is not Disconnected, InvalidConfiguration or Abort. Otherwise
        /// SerialNumber keeps the caller's value.
        /// </summary>
        private ModelerState ConnectAndGetModelerState(ref string sInternalState, bool bFetchSerialNum, ref string SerialNumber)
        {
            StringBuilder statusDisplayValue = new StringBuilder(100);
            RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
            // DoEvents lets the status bar paint the progress indicator before the blocking admin
            // commands run.
            System.Windows.Forms.Application.DoEvents();

            // Display Value translations are quick
            Module1.doAdminCmd("getAdminModelerState", statusDisplayValue, statusDisplayValue.Capacity);
            ModelerState modStatus = ModelerStateUtil.StatusStringToModelerState(statusDisplayValue.ToString());
            statusDisplayValue.Remove(0, statusDisplayValue.Length);
            // The internal state text is handed back through sInternalState for ValidUpgradeState,
            // which uses it to tell license mode from upgrade mode on some types.
            Module1.doAdminCmd("set adminInternalState", statusDisplayValue, statusDisplayValue.Capacity);
            sInternalState = statusDisplayValue.ToString();

            // fetch serial number only when necessary (this is very slow for older t classes that don't have serial
            // number embedded in controller build).
            if (bFetchSerialNum && SerialNumber != null)
            {
                if (modStatus != ModelerState.Disconnected && modStatus != ModelerState.InvalidConfiguration && modStatus != ModelerState.Abort)
                {
                    statusDisplayValue.Remove(0, statusDisplayValue.Length);
                    // The first command has the printer fetch its serial number and gives no
                    // output buffer; the second reads the stored variable into the cleared buffer.
                    Module1.doAdminCmd("getSerialNumber", null, 0);
                    Module1.doAdminCmd("set ::serialNumber", statusDisplayValue, statusDisplayValue.Capacity);
                    SerialNumber = statusDisplayValue.ToString();
                }
            }
            RaldezaStatusBar.StopInfiniteProgress();

            return modStatus;
        }

        /// <summary>
        /// Build information about a printer from its ModelerStatusData
        /// </summary>
        /// <param name="dataSet"> dataset containing the modeler information</param>
        /// <param name="modelerInfo">object containing basic modeler data</param>
       private void InfoFromDataSet(System.Data.DataSet dataSet, commonnet.ModelerInfo modelerInfo)
       {
           // Picks the form filler by application type: PrinterInfoFromDataSet for the two types
           // tested here, and TClassInfoFromDataSet for all others.
           if (RaldezaUtil.IsCatalystEX () ||  RaldezaUtil.IsDesignjet3D()) {
               PrinterInfoFromDataSet(dataSet, modelerInfo);
           } else {
               TClassInfoFromDataSet(dataSet, modelerInfo);
           }
       }

       /// <summary>
       /// Reads the status fields that exist into locals. Name, type and status start from
       /// ModelerInfo, and the other values start at -1 or empty text, meaning "not present". It
       /// then creates or reuses a PrinterInfoForm and fills only the sections whose data were
       /// found. An exception inside the try stops extraction at that point, keeps the values read
       /// so far, and the form is still filled. The caller is responsible for showing the form.
       /// </summary>
       private void PrinterInfoFromDataSet(System.Data.DataSet dataSet, commonnet.ModelerInfo modelerInfo)
       {
           // try to update the existing form. If no form active create a new one.
           string printerName = modelerInfo.ModelerName;
           string controllerVersion = "";
           string productVersion = "";
           string serialNum = "";
           string modelerType = modelerInfo.ModelerType;
           string modelerStatus = modelerInfo.ModelerStatus;
           string bayStatus = "";
           int envelopeCurrentTemp = -1;
           int envelopeSetTemp = -1;
           int partCurrentTemp = -1;
           int partSetTemp = -1;
           int supportCurrentTemp = -1;
           int supportSetTemp = -1;
           int runTimeInSec = -1;  // mariner boot time
           int buildTimeInSec = -1;
           int tipTimeInSec = -1;
           // Two bays is the count the UPrint-class labels use when no Cassette table with two or
           // more rows supplied one.
           int numberofbays = 2;
           int index;
           // The per-bay arrays have four slots. A Cassette table with more than four rows throws
           // inside the try, the catch ends extraction, and bFoundCassette stays false, so no
           // material rows are shown.
           string[] materialType = new string[4];
           string[] serial = new string[4];
           double[] volRemaining = new double[4];
           bool bFoundCassette = false;

           // Empty serials and volumes of -1 mark bays that no Cassette row filled; negative
           // volumes are shown as 0 when the material section is built.
           for (index = 0; index < 4; index++)
           {
               materialType[index] = "";
               serial[index] = "";
               volRemaining[index] = -1;
           }

           try
           {

               // extract and format the pertinent information from the status DataSet so that every time
               // we send a command <1KB we don't have to send the entire dataset which is 30+kB and can only
               // travel over the socket 1kB at a time.
               // Note: we use a specific table and not an index because one DataSet may have different tables in different
               // versions of firmware. In particular there is a boolean that might be a number so it is being displayed in XML
               // and the table therefore has an extra column.
               //
               if (dataSet.Tables.Contains("ExtractedStatus"))
               {
                   // Only the first row of each table is read; a table with no rows leaves the
                   // defaults in place.
                   if (dataSet.Tables["ExtractedStatus"].Rows.Count > 0)
                   {
                       System.Data.DataRow extractedStatus = dataSet.Tables["ExtractedStatus"].Rows[0];
                       if (extractedStatus.Table.Columns.Contains("currentModeler"))
                       {
                           // A name found in the status data replaces ModelerInfo's name for the
                           // window title and the form's ModelerName.
                           printerName = extractedStatus["currentModeler"].ToString();
                       }
                       if (extractedStatus.Table.Columns.Contains("controllerVersion"))
                       {
                           controllerVersion = extractedStatus["controllerVersion"].ToString();
                       }
                       if (extractedStatus.Table.Columns.Contains("statusExplanation"))
                       {
                           // Trailing spaces and colons are trimmed, so a value such as "Paused: "
                           // becomes "Paused".
                           char[] truncate = { ' ', ':' };
                           bayStatus = extractedStatus["statusExplanation"].ToString().TrimEnd(truncate);
                       }
                   }
               }

               if (dataSet.Tables.Contains("General"))
               {
                   if (dataSet.Tables["General"].Rows.Count > 0)
                   {
                       System.Data.DataRow generalRow = dataSet.Tables["General"].Rows[0];
                       if (generalRow.Table.Columns.Contains("modelerType"))
                       {
                           // A type from the General table overrides ModelerInfo's type, and all
                           // the class checks and bay labels below use it.
                           modelerType = generalRow["modelerType"].ToString();
                       }
                       if (generalRow.Table.Columns.Contains("modelerStatus"))
                       {
                           modelerStatus = generalRow["modelerStatus"].ToString();
                       }
                       if (generalRow.Table.Columns.Contains("envelopeCurrentTemp"))
                       {
                           // Temperatures are parsed as integers with the invariant culture. A
                           // value that does not parse throws and ends extraction, leaving the
                           // later temperatures at -1, so the temperature section is skipped.
                           envelopeCurrentTemp = int.Parse(generalRow["envelopeCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (generalRow.Table.Columns.Contains("envelopeSetTemp"))
                       {
                           envelopeSetTemp = int.Parse(generalRow["envelopeSetTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (generalRow.Table.Columns.Contains("partCurrentTemp"))
                       {
                           partCurrentTemp = int.Parse(generalRow["partCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (generalRow.Table.Columns.Contains("partSetTemp"))
                       {
                           partSetTemp = int.Parse(generalRow["partSetTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (generalRow.Table.Columns.Contains("supportCurrentTemp"))
                       {
                           supportCurrentTemp = int.Parse(generalRow["supportCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (generalRow.Table.Columns.Contains("supportSetTemp"))
                       {
                           supportSetTemp = int.Parse(generalRow["supportSetTemp"].ToString(), CultureInfo.InvariantCulture);
                       }
                   }
               }
               // Odometers, versions, serial number and cassettes are read only for P-class or
               // S-class type strings.
               if ( Module1.isModelerPClassChar(modelerType) || Module1.isModelerSClassChar(modelerType) )
               {
                   // The Mariner table is tried first. The solo table is used only when Mariner is
                   // absent or has no rows, and it supplies no tip time, version or door state.
                   if (dataSet.Tables.Contains("Mariner") && dataSet.Tables["Mariner"].Rows.Count > 0)
                   {
                       System.Data.DataRow marinerRow = dataSet.Tables["Mariner"].Rows[0];
                       if (marinerRow.Table.Columns.Contains("runTimeOdometer"))
                       {
                           runTimeInSec = int.Parse(marinerRow["runTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (marinerRow.Table.Columns.Contains("buildTimeOdometer"))
                       {
                           buildTimeInSec = int.Parse(marinerRow["buildTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (marinerRow.Table.Columns.Contains("tipTimeOdometer"))
                       {
                           tipTimeInSec = int.Parse(marinerRow["tipTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (marinerRow.Table.Columns.Contains("productVersion"))
                       {
                           productVersion = marinerRow["productVersion"].ToString();
                       }
                       if (marinerRow.Table.Columns.Contains("productSerialNumber"))
                       {
                           serialNum = marinerRow["productSerialNumber"].ToString();
                       }

                       // These two columns are read without a Contains check. A missing column, or
                       // a value that is not a string, throws (a null from the as cast fails on
                       // Contains) and ends extraction through the catch.
                       string currentDetailStatus = marinerRow["internalState"] as string;
                       string currentMacroStatus = marinerRow["homeState"] as string;
                       // Door open while the home state is build-ready overrides both modeler and
                       // bay status with a fixed text. Because bayStatus is then non-empty, that
                       // text later goes through LocalizeDetailStatusString.
                       if (currentDetailStatus.Contains("sttDoorOpen") && currentMacroStatus.Contains("sttBuildReady"))
                       {
                           modelerStatus = "Waiting for Part";
                           bayStatus = modelerStatus;
                       }
                   }
                   else if (dataSet.Tables.Contains("solo") && dataSet.Tables["solo"].Rows.Count > 0)
                   {
                       System.Data.DataRow soloRow = dataSet.Tables["solo"].Rows[0];
                       if (soloRow.Table.Columns.Contains("runTimeOdometer"))
                       {
                           runTimeInSec = int.Parse(soloRow["runTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (soloRow.Table.Columns.Contains("buildTimeOdometer"))
                       {
                           buildTimeInSec = int.Parse(soloRow["buildTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                       }
                       if (soloRow.Table.Columns.Contains("productSerialNumber"))
                       {
                           serialNum = soloRow["productSerialNumber"].ToString();
                       }
                   }
                   if (dataSet.Tables.Contains("Cassette"))
                   {
                       // A Cassette table with fewer than two rows is ignored, which leaves
                       // bFoundCassette false and numberofbays at 2.
                       if (dataSet.Tables["Cassette"].Rows.Count >= 2)
                       {
                           string bayState = null;
                           numberofbays = dataSet.Tables["Cassette"].Rows.Count;
                           for (index = 0; index < numberofbays; index++)
                           {
                               System.Data.DataRow cassetteRow = dataSet.Tables["Cassette"].Rows[index];
                               if (cassetteRow.Table.Columns.Contains("name"))
                               {
                                   serial[index] = cassetteRow["name"].ToString();
                               }
                               if (cassetteRow.Table.Columns.Contains("remainingMatl"))
                               {
                                   volRemaining[index] = double.Parse(cassetteRow["remainingMatl"].ToString(), CultureInfo.InvariantCulture);
                               }

                               // note the readyness matters. if not loaded neither the material type or the remaining
                               // should be displayed
                               bayState = "NOT LOADED";
                               // Without a status column, bayState stays NOT LOADED, so every bay
                               // is shown empty. Upper-casing with the invariant culture makes
                               // "Not Loaded" and "not loaded" compare equal.
                               if (cassetteRow.Table.Columns.Contains("status"))
                               {
                                   // XML nodes may be case insensitive, or not, depending upon the DOM implementation used.
                                   // in the PDB, tags are NOT case insensitive but the XML from the printer is.
                                   bayState = cassetteRow["status"].ToString().ToUpper(CultureInfo.InvariantCulture);
                               }
                               // Unloaded bays and bays with status "?" show no serial and a
                               // volume of 0, even when remainingMatl was read.
                               if (bayState.Equals("NOT LOADED") || bayState.Equals("?"))
                               {
                                   serial[index] = "";
                                   volRemaining[index] = 0;
                               }
                           }
                           bFoundCassette = true;
                       }
                   }
               }// if ( material monitor )


           }
           catch (System.Exception excp)
           {
               // Extraction failures are only logged; the form is still built from whatever was
               // read before the exception.
               Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.PrinterInfoFromDataSet(), extracting info from DataSet, [{0}]", excp.ToString()));
           }



           // now populate the printer info dialog
           if (!_printerInfoVisible)
           {
               // A new form is built whenever no window is open. Its Closed event clears
               // _printerInfoVisible, so the next request builds a fresh form again.
               _pPrinterInfo = new PrinterInfoForm(_displayUnits, _bIncludeOperationOdometers);
               _pPrinterInfo.Closed += new System.EventHandler(this.OnPrinterInfoClosed);
           }
           else
           {
               // if the current information being displayed is not for the selected printer
               if (!String.Equals(modelerInfo.ModelerName, ((_pPrinterInfo as PrinterInfoForm).ModelerName)))
               {
                   (_pPrinterInfo as PrinterInfoForm).ClearAll();
               }
           }

           PrinterInfoForm printerInfo = _pPrinterInfo as PrinterInfoForm;
           // With a UI culture override active, the string resources are reloaded so titles and
           // labels follow the current override.
           if (RaldezaUtil.UseUICultureOverride)
           {
               this._rmStr = RaldezaUtil.GetStringResources();
           }
           printerInfo.SetTitle(string.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), printerName));
           printerInfo.ModelerName = printerName;

           // version combines firmware version with topazapp version
           if (!controllerVersion.Equals("") || !productVersion.Equals(""))
           {
               // Product version comes first, then controller build, each through its own format
               // string; when only one is known, only that part appears.
               StringBuilder sb = new StringBuilder(40);
               if (!productVersion.Equals(""))
               {
                   sb.AppendFormat(_rmStr.GetString("PrinterServices.Version"), productVersion);
               }
               if (!controllerVersion.Equals(""))
               {
                   sb.AppendFormat(_rmStr.GetString("PrinterServices.Build"), controllerVersion);
               }
               printerInfo.SWVersion = sb.ToString();
           }

           if (!modelerType.Equals(""))
           {
               // The displayed type name is derived from the internal type string.
               printerInfo.ModelerType = Modeler.DisplayTypeFromInternalMType(modelerType);
               // in General, the BayStatus of the UPrintPlus is the same as the modelerStatus
               // in the Cassette the modelerStatus is always 'READY' in UPrintPlus
               if (Module1.isModelerUPrintClassChar(modelerType))
               {
                   printerInfo.BayHeader = _rmStr.GetString("PrinterServices.Carrier");
                   // UPrint-class bay labels depend on the bay count: two bays give M1 and S1,
                   // four give M1, M2, S1 and S2, and any other count leaves the labels empty.
                   if (numberofbays == 2)
                   {
                       materialType[0] = "M1";
                       materialType[1] = "S1";
                   }
                   else if (numberofbays == 4)
                   {
                       materialType[0] = "M1";
                       materialType[1] = "M2";
                       materialType[2] = "S1";
                       materialType[3] = "S2";
                   }
               }
               // T
               else
               {
                   // Other types label only the first two bays, as model and support; with four
                   // bays the last two labels stay empty.
                   printerInfo.BayHeader = _rmStr.GetString("PrinterServices.Cartridge");
                   materialType[0] = _rmStr.GetString("PrinterServices.Model");
                   materialType[1] = _rmStr.GetString("PrinterServices.Support");
               }

           }
           else
           {
               printerInfo.BayHeader = _rmStr.GetString("PrinterServices.Cartridge");

           }

           // Bay status takes priority over modeler status and goes through the detail localizer;
           // the general status is used only when no explanation and no door override were found.
           if (!bayStatus.Equals(""))
           {
               printerInfo.ModelerStatus = ModelerStateUtil.LocalizeDetailStatusString(bayStatus);
           }
           else if (!modelerStatus.Equals(""))
           {
               printerInfo.ModelerStatus = ModelerStateUtil.LocalizeStatusString(modelerStatus);
           }

           // Change Serial number not valid for LFFS
           if (!serialNum.Equals(""))
           {
               printerInfo.SerialNumber = serialNum;
           }

           // The temperature section is rebuilt only when all six readings are present and
           // non-negative; otherwise the form keeps whatever it showed before.
           if (envelopeCurrentTemp >= 0 && envelopeSetTemp >= 0
              && partCurrentTemp >= 0 && partSetTemp >= 0
              && supportCurrentTemp >= 0 && supportSetTemp >= 0)
           {
               // if they are invalid may have to blank the dialog, clear all the info.
               printerInfo.ClearTempInfo();
               printerInfo.AddTempInfo(_rmStr.GetString("PrinterServices.Envelope"), envelopeCurrentTemp.ToString(), envelopeSetTemp.ToString());
               printerInfo.AddTempInfo(_rmStr.GetString("PrinterServices.ModelHead"), partCurrentTemp.ToString(), partSetTemp.ToString());
               printerInfo.AddTempInfo(_rmStr.GetString("PrinterServices.SupportHead"), supportCurrentTemp.ToString(), supportSetTemp.ToString());
           }

           // S-class types always rebuild the odometer section, even with no readings; H-class
           // types need all three readings. Run and print times also need
           // _bIncludeOperationOdometers, and tip time is shown only for H class.
           if ((runTimeInSec >= 0 && buildTimeInSec >= 0 && tipTimeInSec >= 0 && Module1.isModelerHClassChar(modelerType))
               || Module1.isModelerSClassChar(modelerType))
           {
               // if they are invalid may have to blank the dialog, clear all the info.
               printerInfo.ClearOdometerInfo();
               if (this._bIncludeOperationOdometers && runTimeInSec >= 0)
               {
                   // Seconds become a TimeSpan, so 3725 seconds shows as 1 hour, 2 minutes and 5
                   // seconds.
                   TimeSpan elapsedTime = TimeSpan.FromSeconds((double)runTimeInSec);
                   printerInfo.AddOdoInfo(_rmStr.GetString("PrinterServices.Operational"), elapsedTime);
               }
               if (this._bIncludeOperationOdometers && buildTimeInSec >= 0)
               {
                   TimeSpan elapsedTime = TimeSpan.FromSeconds((double)buildTimeInSec);
                   printerInfo.AddOdoInfo(_rmApp.GetString("PrinterServices.Printing"), elapsedTime);
               }
               if (tipTimeInSec >= 0 && Module1.isModelerHClassChar(modelerType))
               {
                   TimeSpan elapsedTime = TimeSpan.FromSeconds((double)tipTimeInSec);
                   printerInfo.AddOdoInfo(_rmStr.GetString("PrinterServices.Tip"), elapsedTime);
               }
           }

           // Material rows are rebuilt only after a Cassette table with two or more rows was read
           // in full.
           if (bFoundCassette == true)
           {
               // if they are invalid may have to blank the dialog, clear all the info.
               printerInfo.ClearMaterialInfo();
               for (index = 0; index < numberofbays; index++)
               {
                   // Volumes still at -1, because remainingMatl was missing, are shown as 0.
                   if (volRemaining[index] < 0)
                   {
                       volRemaining[index] = 0;
                   }
                   printerInfo.AddMaterialInfo(materialType[index], serial[index], volRemaining[index]);
               }
           }
       }

        /// <summary>
        /// handle the change notification of the status data
        /// </summary>
        /// <param name="subj">ModelerInfo</param>
        /// <param name="owner">ModelerInfo</param>
       private void StatusPollEventHandler(object subj, object owner)
        {
            // With omit fixed at true, the comparison is just a visibility test. Each status data
            // change refreshes the open window from the latest DataSet, and nothing happens while
            // the window is closed.
            const bool omit = true;
            if (_printerInfoVisible == omit)
            {
                System.Data.DataSet dataSet = _modelerStatusData.DataSet;
                InfoFromDataSet(dataSet, _modelerInfo);
            }
        }

        private void ModelerStatusEventHandler(object subj, object owner)
        {
            // When the printer of the open window reports Disconnected, only title, name, type and
            // status are rewritten from ModelerInfo. The form class is chosen by application type,
            // the same way InfoFromDataSet chooses its filler.
            const bool omit = true;
            // if the cart info box is open and the status changed to disconnected clear out all the data.
            if ((_printerInfoVisible == omit) && _modelerInfo.ModelerStatus.Equals("Disconnected"))
            {
               // The T-class branch casts the window to TClassInfoForm; the other branch casts it
               // to PrinterInfoForm.
               if ( ! RaldezaUtil.IsCatalystEX() && ! RaldezaUtil.IsDesignjet3D() ) {
                TClassInfoForm tClassInfo = _pPrinterInfo as TClassInfoForm;
                tClassInfo.SetTitle(string.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), _modelerInfo.ModelerName));
                tClassInfo.ModelerName = _modelerInfo.ModelerName;
                tClassInfo.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);
                tClassInfo.ModelerStatus = ModelerStateUtil.ModelerStateToLocalizedString(_modelerInfo.ModelerState);
               } else {
                   PrinterInfoForm spInfo = _pPrinterInfo as PrinterInfoForm;
                   spInfo.SetTitle(string.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), _modelerInfo.ModelerName));
                   spInfo.ModelerName = _modelerInfo.ModelerName;
                   spInfo.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);
                   spInfo.ModelerStatus = ModelerStateUtil.ModelerStateToLocalizedString(_modelerInfo.ModelerState);
	           }
            }
        }


       /// <summary>
       /// Decides what the T-class window pictures. It shows an error label when the type is
       /// unknown, a stock picture for printers without a camera, and a freshly fetched camera
       /// image only when the camera is enabled and confidential is false.
       /// </summary>
       private void DisplayCameraImage(TClassInfoForm formTClassInfo, bool hasCamera, bool enableCamera, bool confidential)
       {
           // Fixed at true, so the camera branch below runs only when the confidential argument is
           // false.
           bool isConfidential = true;
          if (string.IsNullOrEmpty(this._modelerInfo.ModelerType))
           {
               formTClassInfo.ShowLabelErrorMsg();
               return;
           }

           // it is a non-camera modeler
           if (hasCamera == false )
           {
               formTClassInfo.ShowPrinterPictureByType(_modelerInfo.ModelerType);
               return;
           }

           if (enableCamera == true && isConfidential != confidential)
           {

               StringBuilder sb = new StringBuilder();
               // The image path is <data dir>\<printer name>.jpg, so each printer name maps to one
               // image file.
               sb.AppendFormat( @"{0}\{1}.jpg", RaldezaUtil.StrataDatadir, _modelerInfo.ModelerName );
               string cameraImageFile = sb.ToString();

               // A non-zero result from the fetch, called with timeout argument 6000, shows the
               // error label instead of an image.
               if (0 != Module1.ClientGetCameraImageFile(_modelerInfo.ModelerName,_modelerInfo.ModelerIP, 6000, cameraImageFile))
               {
                   formTClassInfo.ShowLabelErrorMsg();
                   return;
               }
               // ensure image file was created
               FileInfo fileInfo = new FileInfo(cameraImageFile);
               // The file's existence and non-zero length are also checked, so a zero result alone
               // does not lead to showing an image.
               if (!fileInfo.Exists)
               {
                   formTClassInfo.ShowLabelErrorMsg();
                   return;
               }
               // ensure image file size > 0, here ignore the image whether corrupted or not.
               if (fileInfo.Length <= 0)
               {
                   formTClassInfo.ShowLabelErrorMsg();
                   return;
               }
                   formTClassInfo.ShowCameraImage(cameraImageFile);
               }
               // if the printer hardware version has the camera but the camera can not be displayed
               // for certain reason,will show error label instead.
               else
               {
                // Reached when the camera is disabled or the job is confidential.
                formTClassInfo.ShowLabelErrorMsg();
               }

           }

       /// <summary>
       /// Returns the named column's value from the selected history row. It returns
       /// strDefaultValue when there is no selection, no DataView, no such column, or no row. A
       /// cell that is not a string, such as DBNull, returns null instead of the default. An
       /// exception, such as a selected index beyond the view's rows, also returns the default.
       /// </summary>
       private string GetJobColumnValue(string strColumnName, string strDefaultValue)
       {
           string strClosedPathName = strDefaultValue;
           string strArchivedFileValue = strDefaultValue;

           try
           {

               // get the report name from the selected row in the grid
               int nRowIndex = dgJobLog.SelectedRowIndex;
               // A negative SelectedRowIndex means no row is selected, which is also the case for
               // an empty grid.
               if (nRowIndex < 0)
               {
                   strArchivedFileValue = strDefaultValue;
                   return strArchivedFileValue;
               }

               DataView dvHistData = this.dgJobLog.DataSource as DataView;

               if (null == dvHistData)
               {
                   Debug.WriteLine("PrinterServicesControl::GetJobColumnValue() --- dynamic cast failed");
                   strArchivedFileValue = strDefaultValue;
                   return strArchivedFileValue;
               }

               // The table copy is used only to find the column index, by exact case-sensitive
               // name; the value is read from the view's row, which has the same column order.
               DataSet dataSet = new DataSet("Job");
               dataSet.Tables.Add(dvHistData.Table.Copy());
               System.Data.DataTable datatable = dataSet.Tables[0];

               // find the column
               System.Data.DataColumn dcColumn;
               int iNumCols = datatable.Columns.Count;
               int nIdxColumn = -1;
               for (int nIdx = 0; nIdx < iNumCols; ++nIdx)
               {
                   dcColumn = datatable.Columns[nIdx];
                   if (strColumnName == dcColumn.ColumnName)
                   {
                       nIdxColumn = nIdx;
                       break;
                   }
               }

               if (nIdxColumn < 0)
               {
                   strArchivedFileValue = strClosedPathName;
                   return strArchivedFileValue;
               }

               // The row is taken by index from the view, so it follows the order shown in the
               // grid, including any sorting.
               System.Data.DataRow rowAtPoint = dvHistData[this.dgJobLog.SelectedRowIndex].Row;
               if (null == rowAtPoint)
               {
                   strArchivedFileValue = strClosedPathName;
                   return strArchivedFileValue;
               }
               // The as cast gives null for DBNull or any non-string value, and that null is
               // returned to the caller.
               strClosedPathName = rowAtPoint[nIdxColumn] as string;

               if (null == strClosedPathName)
               {
                   Debug.WriteLine(string.Format("PrinterServicesControl::GetJobColumnValue() --- dynamic cast for value of ReportName (row {0}, column {1}) failed", nRowIndex, nIdxColumn) );
                   strArchivedFileValue = strClosedPathName;
                   return strArchivedFileValue;
               }
           }
           catch (Exception ex)
           {
               Debug.WriteLine("PrinterServicesControl::GetJobColumnValue() - " + ex.ToString());
           }

           return strClosedPathName;
       }

    /// <summary>
    /// Downloads the selected row's report into &lt;data dir&gt;\jobs\reports under an .xml name
    /// and returns that local path. It returns empty text, after setting a status message, when the
    /// job is confidential, when the name would leave the reports folder, or when the download
    /// fails. The progress indicator is stopped in finally on every path.
    /// </summary>
    private string GetJobReportFromPrinter()
    {
        string strReportOnPrinter;
        int result;
        StringBuilder strURL;
        string strTemp = null;

        try
        {
            // The fallback name is the one OnHistoryUpdateSelection treats as unsupported, so the
            // button is disabled for rows without a report name.
            strReportOnPrinter = GetJobColumnValue("ReportName", "JobReport_NotSupported.sjr");

            // Both the bare and the .sjr forms of the confidential marker are refused before any
            // connection is attempted.
            if ("JobReport_Confidential" == strReportOnPrinter || "JobReport_Confidential" + ".sjr" == strReportOnPrinter)
            {
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorJobIsConfidential"), StatusMsgType.Error);
                return "";
            }

            RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));

            strURL = new StringBuilder();
            strURL.AppendFormat(@"{0}\jobs\reports", RaldezaUtil.StrataDatadir);
            // CreateDirectory also succeeds when the folder already exists, so this only makes
            // sure it is present.
            DirectoryInfo cDirInfo = System.IO.Directory.CreateDirectory(strURL.ToString());
            string strReportsDir = System.IO.Path.GetFullPath(strURL.ToString());

            // bulding local file path to save the report file
            strURL.AppendFormat(@"\{0}", strReportOnPrinter);
            // change the extension from .sjr to .xml for local
            string strLocalReport = System.IO.Path.ChangeExtension(strURL.ToString(), ".xml");

            // the local report file must stay inside the reports folder
            if (!IsPathInsideFolder(strLocalReport, strReportsDir))
            {
                // A report name with ..\ parts resolves outside the reports folder. For example,
                // "..\..\x.sjr" lands two levels up and is refused here, before anything is
                // downloaded.
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToGetJobReport"), StatusMsgType.Error);
                return "";
            }
            strTemp = strLocalReport;

            // change the extension from .xml to .sjr for report name
            string strJobReportNameWithOutPath = System.IO.Path.ChangeExtension(strReportOnPrinter, ".sjr");
            // The printer-side name always ends in .sjr. A row value of "Job7" or "Job7.sjr" both
            // request "Job7.sjr", while the local copy is "Job7.xml".
            result = Module1.ClientGetJobReportFile(_modelerInfo.ModelerName, _modelerInfo.ModelerIP, 6000, strJobReportNameWithOutPath, strTemp);

            if (0 != result)
            {
                // Known negative result codes map to specific messages; any other non-zero code
                // gets the general job report error.
                switch (result)
                {
                    case -9:
                        RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorCommandTooLong"), StatusMsgType.Error);
                        break;
                    case -7:
                        RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnknownFileType"), StatusMsgType.Error);
                        break;
                    case -1:
                        RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                    break;
                    case -5:
                        RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToGetFile"), StatusMsgType.Error);
                    break;
                    default:
                        RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToGetJobReport"), StatusMsgType.Error);
                        break;
                }
                return "";
            }
            
            return strTemp;
        }
        catch (System.Exception excp)
        {
           // After an exception, control falls through to return strTemp. That is null before the
           // local path was set and the local path afterwards, which is why the caller checks that
           // the file exists.
           Debug.WriteLine("PrinterServicesControl::GetJobReportFromPrinter()" + excp.ToString());
        }
        finally
        {
           RaldezaStatusBar.StopInfiniteProgress();
        }

        return strTemp;
    }

    /// <summary>
    /// Normalizes both paths and requires the file path to start with the folder plus one
    /// separator, ignoring case. Example: folder C:\d\reports accepts C:\d\reports\a.xml but not
    /// C:\d\reports2\a.xml, and the folder path itself fails the length test.
    /// </summary>
    private static bool IsPathInsideFolder(string strPath, string strFolder)
    {
        string strFullFolder = System.IO.Path.GetFullPath(strFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
            + System.IO.Path.DirectorySeparatorChar;
        string strFullPath = System.IO.Path.GetFullPath(strPath);
        return strFullPath.StartsWith(strFullFolder, StringComparison.OrdinalIgnoreCase)
            && strFullPath.Length > strFullFolder.Length;
    }

    /// <summary>
    /// Lets the user choose where to keep the downloaded report, then copies it there and deletes
    /// the download. On cancel, or when the copy throws, the downloaded file stays in the reports
    /// folder.
    /// </summary>
    private void SaveJobReport(string strReportFile)
    {
        saveFileDialog1.Title = _rmApp.GetString("PrinterServices.SaveJobReport");

		// XML is the first filter, so FilterIndex 1 selects it, and DefaultExt with AddExtension
		// appends .xml when the user types no extension.
		saveFileDialog1.Filter = string.Format("{0} (*.xml)|*.xml|{1} (*.*)|*.*", _rmStr.GetString("XMLFiles"), _rmStr.GetString("AllFiles"));
		saveFileDialog1.FilterIndex = 1 ;

		saveFileDialog1.DefaultExt = ".xml";
		saveFileDialog1.AddExtension = true;
		saveFileDialog1.CheckPathExists = true;
		saveFileDialog1.RestoreDirectory = false;

      // The suggested name is JobReport_ plus the row's job name. Without a JobName column, the
      // downloaded file's name is used, giving for example JobReport_Job7.xml. A null or empty
      // value leaves the dialog's previous file name.
      string strJobName =  GetJobColumnValue("JobName", System.IO.Path.GetFileName(strReportFile));

      if (!string.IsNullOrEmpty(strJobName))
      {
          saveFileDialog1.FileName =  string.Format("JobReport_{0}", strJobName);
      }

      if (saveFileDialog1.ShowDialog() == DialogResult.OK)
      {
         // allow the window to draw itself
         System.Windows.Forms.Application.DoEvents();

         // save file as xml
         try
         {
             // Copying with overwrite and then deleting means the downloaded file is removed only
             // after a successful copy.
             File.Copy(strReportFile, saveFileDialog1.FileName, true);
             File.Delete(strReportFile);
         }
         catch (System.Exception excp)
         {
             // can not use tryOpenFilein here, the saveFileDialog1 can handle the hide chars.
             Debug.WriteLine("PrinterServicesControl::SaveJobReport()" + excp.ToString());
         }
      }
    }


        /// <summary>
        /// callback when the cart printer window is closed.
        /// </summary>
        /// <param name="sender">printerInfoForm</param>
        /// <param name="e">EventsArgs</param>
        private void OnPrinterInfoClosed(object sender, System.EventArgs e)
        {
            // Clearing the flag stops event-driven refreshes and makes the next information
            // request build a new form.
            _printerInfoVisible = false;
        }

        private void SettingsChangedHandler(object sender)
        {
           raise_SettingsChangedEvent(sender);
        }
        // instance attributes
        private commonnet.ModelerInfo _modelerInfo;
        /// <summary>
        /// Supplies header units and the information form's units; while it is null, headers get
        /// empty unit text.
        /// </summary>
        private commonnet.DisplayUnits _displayUnits;
        /// <summary>
        /// Source of the DataSet read by StatusPollEventHandler and LicenseFileSystem; it stays
        /// null until ImportSubjects receives one.
        /// </summary>
        private commonnet.ModelerStatusData _modelerStatusData;
        /// <summary>
        /// Set to true in bcAbout_Click just before the form is shown and cleared by the form's
        /// Closed event. It gates event-driven refreshes and decides whether PrinterInfoFromDataSet
        /// builds a new form.
        /// </summary>
        private bool _printerInfoVisible = false;
        /// <summary>
        /// Holds either a PrinterInfoForm or a TClassInfoForm, depending on application type, and
        /// is cast to the matching class where it is used.
        /// </summary>
        private System.Windows.Forms.Form _pPrinterInfo; //cart info dialog

        /// <summary>
        /// Controls whether operational and printing odometers are added to the information form,
        /// and is also passed to the form's constructor.
        /// </summary>
        private bool _bIncludeOperationOdometers = false;

        /// <summary>
        /// Loaded in the constructor; _rmStr is reloaded in PrinterInfoFromDataSet when a UI
        /// culture override is active.
        /// </summary>
        private System.Resources.ResourceManager _rmApp = null;
        private System.Resources.ResourceManager _rmStr = null;
        private System.Resources.ResourceManager _rmPucApp = null;

        //helper delegate to access this.ButtonPanel.button[i].Enabled from other thread
        public delegate void EnableJobReportButtonDelegate(bool bEnable);
        /// <summary>
        /// Created once in the constructor so EnableJobReportButton can hand it to Invoke when
        /// called off the UI thread.
        /// </summary>
        public EnableJobReportButtonDelegate _enableJobReportButtonDelegate;

        /// <summary>
        /// Returns true for Disconnected, Busy and InvalidConfiguration after showing a warning and
        /// releasing the panel barrier itself, so callers need no release of their own on that
        /// path. Any other state returns false and leaves the barrier held.
        /// </summary>
        private bool TestInvalidModelerState(ModelerState mState)
        {
           bool retVal = false;
           switch (mState)
           {
           case ModelerState.Disconnected:
           case ModelerState.Busy:
              RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterDisconnected"), StatusMsgType.Warning);
              ButtonPanelControl._buttons.BlockGui(false);
              retVal = true;
              break;
           case ModelerState.InvalidConfiguration:
              RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Warning);
              ButtonPanelControl._buttons.BlockGui(false);
              retVal = true;
              break;
           }
           return retVal;
        }

        /// <summary>
        /// Searches baseDir and every subfolder. A missing or unreadable folder throws, and
        /// bc3DPrinterUpdate_Click catches that.
        /// </summary>
        private string[] FindAllUPGFiles( string baseDir )
        {
           return Directory.GetFiles( baseDir, "*.upg", SearchOption.AllDirectories );
        }

        /// <summary>
        /// Keeps the paths whose upper-cased form ends with this type's .upg name, then returns the
        /// one written most recently, or empty text when none match. Example: if a.upg and b.upg
        /// both match and b.upg was written later, b.upg is returned.
        /// </summary>
        private string FindMatchingUPGFile( string[] upgArray, string modelerType )
        {
           string foundFilename = "";
           ArrayList pucFilenames = new ArrayList();
           string targetFilename;

           //## (1) loop through files and narrow down the list
           targetFilename = Modeler.UpgFromInternalMType( modelerType );
           for ( int i = 0; i < upgArray.Length; ++i )
           {
              // Both sides are upper-cased, so X.UPG and x.upg match the same target name.
              if ( upgArray[i].ToUpper().EndsWith(targetFilename.ToUpper()) )
              {
                 pucFilenames.Add( upgArray[i] );
              }
           }

           //## (2) Iterate on the matching files and find the last one written to.
           int indexMatch = -1;
           // Starting at DateTime tick 0 makes any existing file newer, so the first match that
           // exists becomes the first candidate; only a strictly later time replaces it, so on
           // equal times the earlier-listed file wins.
           System.DateTime lastWriteDate = new System.DateTime(0);
           System.DateTime currWriteDate = lastWriteDate;
           for ( int i=0; i<pucFilenames.Count; ++i )
           {
              if ( System.IO.File.Exists( pucFilenames[i].ToString() ) )
              {
                 currWriteDate = System.IO.File.GetLastWriteTime( pucFilenames[i].ToString() );
                 if ( System.DateTime.Compare(lastWriteDate, currWriteDate) < 0 )
                 {
                    // new last file
                    indexMatch = i;
                    lastWriteDate = currWriteDate;
                 }
              }
           }

           //## (3)
           if ( indexMatch >= 0 )
           {
              foundFilename = pucFilenames[indexMatch].ToString();
           }

           return foundFilename;
        }

        /// <summary>
        /// True only when the state is Upgrade. For waikiki, kahuku and kula, the internal state
        /// must also match: license work needs "licenseMode", and software work accepts
        /// "upgradeMode" or empty text. All other types ignore sInternalState.
        /// </summary>
        private bool ValidUpgradeState(ModelerState modState, UpgradeType upgType, string modelerType, string sInternalState )
        {
           bool bRetVal = ( modState == ModelerState.Upgrade );

           // T-Class Upgrade/License systems get special treatment
           if ( modelerType.Equals("waikiki") || modelerType.Equals("kahuku") || modelerType.Equals("kula") )
           {
              if( bRetVal )
              {
                 if ( upgType == UpgradeType.License )
                 {
                    bRetVal = sInternalState.Equals("licenseMode");
                 }
                 else
                 {
                    bRetVal = ( sInternalState.Equals("upgradeMode") || sInternalState.Equals("") );
                 }
              }
           }
           return bRetVal;
        }


        /// <summary>
        /// Exact, case-sensitive match against a fixed list of internal type names; any other
        /// value, including null, returns false.
        /// </summary>
        private bool SetupCodeSystem( string modelerType )
        {
            bool bRet = false;
            // L-Class not included - it uses the PFS
            if ( modelerType == "fox" || modelerType == "titanti"
                || modelerType == "lffs" || modelerType == "f900"
                || modelerType == "mercury" || modelerType == "caesara"
                || modelerType == "caesarb" || modelerType == "caesarc"
                || modelerType == "caesarx" || modelerType == "mc360"
                || modelerType == "mc360l" || modelerType == "vt2s"
                || modelerType == "vt2l" )
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Returns true outright for kahuku, waikiki, kula and tarpon1. Of the names in the second
        /// test, only lffs, f900, mc360, mc360l, vt2s and vt2l can reach it. For those types the
        /// answer is the General table's xmlMaterialLicensing flag. A missing table, row or column,
        /// or text that Boolean.TryParse rejects, gives false.
        /// </summary>
        private bool LicenseFileSystem(string modelerType)
        {
            bool bRet = false;

            // T-Class has a MOTD license system
            if (modelerType == "kahuku" || modelerType == "waikiki" 
                || modelerType == "kula" || modelerType == "tarpon1")
            {
                bRet = true;
            }
            else if (modelerType == "kahuku" || modelerType == "kula" 
                || modelerType == "lffs" || modelerType == "f900"
                || modelerType == "mc360" || modelerType == "mc360l"
                || modelerType == "vt2s" || modelerType == "vt2l"
                || modelerType == "waikiki")
            {
                // models product of waikiki and higher generation printers should
                // be able to display the xml license system
                bRet = false;
                // Reads the latest status DataSet, so the answer can change between calls as
                // status updates arrive, and it depends on a ModelerStatusData having been
                // imported.
                System.Data.DataSet dataSet = _modelerStatusData.DataSet;
                if (dataSet.Tables.Contains("General") && dataSet.Tables["General"].Rows.Count > 0)
                {
                    System.Data.DataRow generalRow = dataSet.Tables["General"].Rows[0];
                    if (generalRow.Table.Columns.Contains("xmlMaterialLicensing"))
                    {
                        Boolean.TryParse(generalRow["xmlMaterialLicensing"].ToString(), out bRet);
                    }
                }
            }

            return bRet;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterServicesControl));
            this.gbcMaintenance = new commonnet.ClippedPanel();
            this.bcSetup = new System.Windows.Forms.Button();
            this.bcLicenseFile = new System.Windows.Forms.Button();
            this.bc3DPrinterUpdate = new System.Windows.Forms.Button();
            this.bcLaunchUpdater = new System.Windows.Forms.Button();
            this.bcOnlineInfo = new System.Windows.Forms.Button();
            this.bcCalibration = new System.Windows.Forms.Button();
            this.bcAbout = new System.Windows.Forms.Button();
            this.gbcAdministration = new commonnet.ClippedPanel();
            this.bc3DPrinterLog = new System.Windows.Forms.Button();
            this.bcExportConfig = new System.Windows.Forms.Button();
            this.bcReportProblem = new System.Windows.Forms.Button();
            this.bc3DPrinterPassword = new System.Windows.Forms.Button();
            this.bc3DPrintTime = new System.Windows.Forms.Button();
            this.bcExportHistory = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dgJobLog = new commonnet.ConfigDataGrid();
            this.tsJobLogStyle = new System.Windows.Forms.DataGridTableStyle();
            this.tbcolJobName = new commonnet.DataGridROTextColumn();
            this.tbcolOwner = new commonnet.DataGridROTextColumn();
            this.tbcolStarted = new commonnet.DataGridROTextColumn();
            this.tbcolFinish = new commonnet.DataGridROTextColumn();
            this.tbcolDuration = new commonnet.DataGridRODurationColumn();
            this.tbcolEstTime = new commonnet.DataGridRODurationColumn();
            this.tbcolSliceHeight = new commonnet.DataGridROTextColumn();
            this.tbcolStatus = new commonnet.DataGridROTextColumn();
            this.tbcolModelTip = new commonnet.DataGridROTextColumn();
            this.tbcolModelMatl = new commonnet.DataGridROTextColumn();
            this.tbcolModelVol = new commonnet.DataGridROTextColumn();
            this.tbcolSupportVol = new commonnet.DataGridROTextColumn();
            this.tbcolPackList = new commonnet.DataGridROTextColumn();
            this.bcExpandedExport = new System.Windows.Forms.Button();
            this.bcDeleteLog = new System.Windows.Forms.Button();
            this.bcDetailedJobReport = new System.Windows.Forms.Button();
            this.bcCloseHistory = new System.Windows.Forms.Button();
            this.gbcExpandedHistory = new commonnet.ClippedPanel();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.gbcMaintenance.SuspendLayout();
            this.gbcAdministration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgJobLog)).BeginInit();
            this.gbcExpandedHistory.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbcMaintenance
            // 
            resources.ApplyResources(this.gbcMaintenance, "gbcMaintenance");
            this.gbcMaintenance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcMaintenance.ClipBottomLeft = false;
            this.gbcMaintenance.ClipBottomRight = false;
            this.gbcMaintenance.ClipTopLeft = false;
            this.gbcMaintenance.ClipTopRight = false;
            this.gbcMaintenance.ColoredBorder = false;
            this.gbcMaintenance.Controls.Add(this.bcSetup);
            this.gbcMaintenance.Controls.Add(this.bcLicenseFile);
            this.gbcMaintenance.Controls.Add(this.bc3DPrinterUpdate);
            this.gbcMaintenance.Controls.Add(this.bcLaunchUpdater);
            this.gbcMaintenance.Controls.Add(this.bcOnlineInfo);
            this.gbcMaintenance.Controls.Add(this.bcCalibration);
            this.gbcMaintenance.Controls.Add(this.bcAbout);
            this.gbcMaintenance.Name = "gbcMaintenance";
            // 
            // bcSetup
            // 
            resources.ApplyResources(this.bcSetup, "bcSetup");
            this.bcSetup.Name = "bcSetup";
            this.toolTip1.SetToolTip(this.bcSetup, resources.GetString("bcSetup.ToolTip"));
            this.bcSetup.Click += new System.EventHandler(this.bcSetup_Click);
            // 
            // bcLicenseFile
            // 
            resources.ApplyResources(this.bcLicenseFile, "bcLicenseFile");
            this.bcLicenseFile.Name = "bcLicenseFile";
            this.toolTip1.SetToolTip(this.bcLicenseFile, resources.GetString("bcLicenseFile.ToolTip"));
            this.bcLicenseFile.Click += new System.EventHandler(this.bcLicenseFile_Click);
            // 
            // bc3DPrinterUpdate
            // 
            resources.ApplyResources(this.bc3DPrinterUpdate, "bc3DPrinterUpdate");
            this.bc3DPrinterUpdate.Name = "bc3DPrinterUpdate";
            this.toolTip1.SetToolTip(this.bc3DPrinterUpdate, resources.GetString("bc3DPrinterUpdate.ToolTip"));
            this.bc3DPrinterUpdate.Click += new System.EventHandler(this.bc3DPrinterUpdate_Click);
            // 
            // bcLaunchUpdater
            // 
            resources.ApplyResources(this.bcLaunchUpdater, "bcLaunchUpdater");
            this.bcLaunchUpdater.Name = "bcLaunchUpdater";
            this.toolTip1.SetToolTip(this.bcLaunchUpdater, resources.GetString("bcLaunchUpdater.ToolTip"));
            this.bcLaunchUpdater.Click += new System.EventHandler(this.bcLaunchUpdater_Click);
            // 
            // bcOnlineInfo
            // 
            resources.ApplyResources(this.bcOnlineInfo, "bcOnlineInfo");
            this.bcOnlineInfo.Name = "bcOnlineInfo";
            this.toolTip1.SetToolTip(this.bcOnlineInfo, resources.GetString("bcOnlineInfo.ToolTip"));
            this.bcOnlineInfo.Click += new System.EventHandler(this.bcOnlineInfo_Click);
            // 
            // bcCalibration
            // 
            resources.ApplyResources(this.bcCalibration, "bcCalibration");
            this.bcCalibration.Name = "bcCalibration";
            this.toolTip1.SetToolTip(this.bcCalibration, resources.GetString("bcCalibration.ToolTip"));
            this.bcCalibration.Click += new System.EventHandler(this.bcConstruction_Click);
            // 
            // bcAbout
            // 
            resources.ApplyResources(this.bcAbout, "bcAbout");
            this.bcAbout.Name = "bcAbout";
            this.toolTip1.SetToolTip(this.bcAbout, resources.GetString("bcAbout.ToolTip"));
            this.bcAbout.Click += new System.EventHandler(this.bcAbout_Click);
            // 
            // gbcAdministration
            // 
            resources.ApplyResources(this.gbcAdministration, "gbcAdministration");
            this.gbcAdministration.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcAdministration.ClipBottomLeft = false;
            this.gbcAdministration.ClipBottomRight = false;
            this.gbcAdministration.ClipTopLeft = false;
            this.gbcAdministration.ClipTopRight = false;
            this.gbcAdministration.ColoredBorder = false;
            this.gbcAdministration.Controls.Add(this.bc3DPrinterLog);
            this.gbcAdministration.Controls.Add(this.bcExportConfig);
            this.gbcAdministration.Controls.Add(this.bcReportProblem);
            this.gbcAdministration.Controls.Add(this.bc3DPrinterPassword);
            this.gbcAdministration.Controls.Add(this.bc3DPrintTime);
            this.gbcAdministration.Controls.Add(this.bcExportHistory);
            this.gbcAdministration.Name = "gbcAdministration";
            // 
            // bc3DPrinterLog
            // 
            this.bc3DPrinterLog.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.bc3DPrinterLog, "bc3DPrinterLog");
            this.bc3DPrinterLog.Name = "bc3DPrinterLog";
            this.toolTip1.SetToolTip(this.bc3DPrinterLog, resources.GetString("bc3DPrinterLog.ToolTip"));
            this.bc3DPrinterLog.UseVisualStyleBackColor = false;
            this.bc3DPrinterLog.Click += new System.EventHandler(this.bc3DPrinterLog_Click);
            // 
            // bcExportConfig
            // 
            resources.ApplyResources(this.bcExportConfig, "bcExportConfig");
            this.bcExportConfig.Name = "bcExportConfig";
            this.toolTip1.SetToolTip(this.bcExportConfig, resources.GetString("bcExportConfig.ToolTip"));
            this.bcExportConfig.Click += new System.EventHandler(this.bcExportConfig_Click);
            // 
            // bcReportProblem
            // 
            resources.ApplyResources(this.bcReportProblem, "bcReportProblem");
            this.bcReportProblem.Name = "bcReportProblem";
            this.toolTip1.SetToolTip(this.bcReportProblem, resources.GetString("bcReportProblem.ToolTip"));
            this.bcReportProblem.Click += new System.EventHandler(this.bcConstruction_Click);
            // 
            // bc3DPrinterPassword
            // 
            resources.ApplyResources(this.bc3DPrinterPassword, "bc3DPrinterPassword");
            this.bc3DPrinterPassword.Name = "bc3DPrinterPassword";
            this.toolTip1.SetToolTip(this.bc3DPrinterPassword, resources.GetString("bc3DPrinterPassword.ToolTip"));
            this.bc3DPrinterPassword.Click += new System.EventHandler(this.bc3DPrinterPassword_Click);
            // 
            // bc3DPrintTime
            // 
            resources.ApplyResources(this.bc3DPrintTime, "bc3DPrintTime");
            this.bc3DPrintTime.Name = "bc3DPrintTime";
            this.toolTip1.SetToolTip(this.bc3DPrintTime, resources.GetString("bc3DPrintTime.ToolTip"));
            this.bc3DPrintTime.Click += new System.EventHandler(this.bc3DPrintTime_Click);
            // 
            // bcExportHistory
            // 
            resources.ApplyResources(this.bcExportHistory, "bcExportHistory");
            this.bcExportHistory.Name = "bcExportHistory";
            this.toolTip1.SetToolTip(this.bcExportHistory, resources.GetString("bcExportHistory.ToolTip"));
            this.bcExportHistory.Click += new System.EventHandler(this.bcExportHistory_Click);
            // 
            // dgJobLog
            // 
            this.dgJobLog.AlternatingBackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.dgJobLog, "dgJobLog");
            this.dgJobLog.BackColor = System.Drawing.Color.DarkGray;
            this.dgJobLog.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgJobLog.CaptionBackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(75)), ((byte)(75)));
            this.dgJobLog.CaptionForeColor = System.Drawing.Color.White;
            this.dgJobLog.DataMember = "";
            this.dgJobLog.DragColumnDisplay = commonnet.DragColumnDisplayMode.NameAndValue;
            this.dgJobLog.ForeColor = System.Drawing.Color.Black;
            this.dgJobLog.GridLineColor = System.Drawing.Color.Black;
            this.dgJobLog.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
            this.dgJobLog.HeaderBackColor = System.Drawing.Color.Silver;
            this.dgJobLog.HeaderFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgJobLog.HeaderForeColor = System.Drawing.Color.Black;
            this.dgJobLog.LinkColor = System.Drawing.Color.Navy;
            this.dgJobLog.Name = "dgJobLog";
            this.dgJobLog.ParentRowsBackColor = System.Drawing.Color.White;
            this.dgJobLog.ParentRowsForeColor = System.Drawing.Color.Black;
            this.dgJobLog.ParentRowsVisible = false;
            this.dgJobLog.RowHeadersVisible = false;
            this.dgJobLog.RowHeaderWidth = 10;
            this.dgJobLog.RowSelectable = true;
            this.dgJobLog.SelectionBackColor = System.Drawing.Color.Navy;
            this.dgJobLog.SelectionForeColor = System.Drawing.Color.White;
            this.dgJobLog.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.tsJobLogStyle});
            this.toolTip1.SetToolTip(this.dgJobLog, resources.GetString("dgJobLog.ToolTip"));
            this.dgJobLog.UpdateSelection += new commonnet.ConfigDataGrid.SelectionChangedEventsHandler(this.OnHistoryUpdateSelection);
            // 
            // tsJobLogStyle
            // 
            resources.ApplyResources(this.tsJobLogStyle, "tsJobLogStyle");
            this.tsJobLogStyle.DataGrid = this.dgJobLog;
            this.tsJobLogStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.tbcolJobName,
            this.tbcolOwner,
            this.tbcolStarted,
            this.tbcolFinish,
            this.tbcolDuration,
            this.tbcolEstTime,
            this.tbcolStatus,
            this.tbcolSliceHeight,
            this.tbcolModelTip,
            this.tbcolModelMatl,
            this.tbcolModelVol,
            this.tbcolSupportVol,
            this.tbcolPackList});
            // 
            // tbcolJobName
            // 
            resources.ApplyResources(this.tbcolJobName, "tbcolJobName");
            // 
            // tbcolOwner
            // 
            resources.ApplyResources(this.tbcolOwner, "tbcolOwner");
            // 
            // tbcolStarted
            // 
            resources.ApplyResources(this.tbcolStarted, "tbcolStarted");
            // 
            // tbcolFinish
            // 
            resources.ApplyResources(this.tbcolFinish, "tbcolFinish");
            // 
            // tbcolDuration
            // 
            resources.ApplyResources(this.tbcolDuration, "tbcolDuration");
            // 
            // tbcolEstTime
            // 
            resources.ApplyResources(this.tbcolEstTime, "tbcolEstTime");
            // 
            // tbcolStatus
            // 
            resources.ApplyResources(this.tbcolStatus, "tbcolStatus");
            // 
            // tbcolSliceHeight
            // 
            resources.ApplyResources(this.tbcolSliceHeight, "tbcolSliceHeight");
            // 
            // tbcolModelTip
            // 
            resources.ApplyResources(this.tbcolModelTip, "tbcolModelTip");
            // 
            // tbcolModelMatl
            // 
            resources.ApplyResources(this.tbcolModelMatl, "tbcolModelMatl");
            // 
            // tbcolModelVol
            // 
            resources.ApplyResources(this.tbcolModelVol, "tbcolModelVol");
            // 
            // tbcolSupportVol
            // 
            resources.ApplyResources(this.tbcolSupportVol, "tbcolSupportVol");
            // 
            // tbcolPackList
            // 
            resources.ApplyResources(this.tbcolPackList, "tbcolPackList");
            // 
            // bcExpandedExport
            // 
            resources.ApplyResources(this.bcExpandedExport, "bcExpandedExport");
            this.bcExpandedExport.Name = "bcExpandedExport";
            this.toolTip1.SetToolTip(this.bcExpandedExport, resources.GetString("bcExpandedExport.ToolTip"));
            this.bcExpandedExport.Click += new System.EventHandler(this.bcExportHistory_Click);
            // 
            // bcDeleteLog
            // 
            resources.ApplyResources(this.bcDeleteLog, "bcDeleteLog");
            this.bcDeleteLog.Name = "bcDeleteLog";
            this.toolTip1.SetToolTip(this.bcDeleteLog, resources.GetString("bcDeleteLog.ToolTip"));
            this.bcDeleteLog.Click += new System.EventHandler(this.bcDeleteLog_Click);
            // 
            // bcDetailedJobReport
            // 
            resources.ApplyResources(this.bcDetailedJobReport, "bcDetailedJobReport");
            this.bcDetailedJobReport.Name = "bcDetailedJobReport";
            this.bcDetailedJobReport.Enabled = false;
            this.toolTip1.SetToolTip(this.bcDetailedJobReport, resources.GetString("bcDetailedJobReport.ToolTip"));
            this.bcDetailedJobReport.Click += new System.EventHandler(this.bcDetailedJobReport_Click);
            // 
            // bcCloseHistory
            // 
            resources.ApplyResources(this.bcCloseHistory, "bcCloseHistory");
            this.bcCloseHistory.Name = "bcCloseHistory";
            this.toolTip1.SetToolTip(this.bcCloseHistory, resources.GetString("bcCloseHistory.ToolTip"));
            this.bcCloseHistory.Click += new System.EventHandler(this.bcCloseHistory_Click);
            // 
            // gbcExpandedHistory
            // 
            this.gbcExpandedHistory.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcExpandedHistory.ClipBottomLeft = false;
            this.gbcExpandedHistory.ClipBottomRight = false;
            this.gbcExpandedHistory.ClipTopLeft = false;
            this.gbcExpandedHistory.ClipTopRight = false;
            this.gbcExpandedHistory.ColoredBorder = false;
            this.gbcExpandedHistory.Controls.Add(this.bcExpandedExport);
            this.gbcExpandedHistory.Controls.Add(this.bcDeleteLog);
            this.gbcExpandedHistory.Controls.Add(this.bcDetailedJobReport);
            this.gbcExpandedHistory.Controls.Add(this.bcCloseHistory);
            this.gbcExpandedHistory.Controls.Add(this.dgJobLog);
            resources.ApplyResources(this.gbcExpandedHistory, "gbcExpandedHistory");
            this.gbcExpandedHistory.Name = "gbcExpandedHistory";
            // 
            // PrinterServicesControl
            // 
            this.Controls.Add(this.gbcAdministration);
            this.Controls.Add(this.gbcMaintenance);
            this.Controls.Add(this.gbcExpandedHistory);
            this.Name = "PrinterServicesControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PrinterServicesControl_Load);
            this.gbcMaintenance.ResumeLayout(false);
            this.gbcAdministration.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgJobLog)).EndInit();
            this.gbcExpandedHistory.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        // event handlers for buttons


        /// <summary>
        /// export the printer configuration settings.
        /// </summary>
        private void bcExportConfig_Click(object sender, System.EventArgs e)
        {
           // When another operation holds the barrier, BlockGui(true) returns false and the click
           // does nothing. No modeler state test is made; connection failure is recognised from
           // the reply text.
           bool bIGotBarrier = ButtonPanelControl._buttons.BlockGui(true);
           if (bIGotBarrier ) {

               saveFileDialog1.Title = _rmApp.GetString("PrinterServices.ExportPrinterConfiguration");
               // Only .cfg is offered, and AddExtension with DefaultExt appends .cfg to a bare
               // name.
               saveFileDialog1.Filter = string.Format("{0} (*.cfg)|*.cfg", _rmStr.GetString("PrinterServices.ConfigFilesFilter"));
               saveFileDialog1.FilterIndex = 1;
               saveFileDialog1.DefaultExt = ".cfg";
               saveFileDialog1.AddExtension = true;
               saveFileDialog1.RestoreDirectory = false;
               saveFileDialog1.CheckPathExists = true;
               // The suggested file name is the printer name.
               saveFileDialog1.FileName = _modelerInfo.ModelerName;
               if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               {
                   StringBuilder cmdResult;
                   string saveAsAttempt = saveFileDialog1.FileName.ToString();

                   StringBuilder msgBuilder = new StringBuilder();
                   cmdResult = new StringBuilder(200);

                   // Doubled braces produce literal braces. For printer P1 and path C:\out\P1.cfg,
                   // the command becomes getConfigFiles {P1} {C:/out/P1.cfg}; the slash
                   // replacement applies to the whole command, printer name included.
                   msgBuilder.AppendFormat("getConfigFiles {{{0}}}", _modelerInfo.ModelerName);
                   msgBuilder.AppendFormat(" {{{0}}}", saveAsAttempt);
                   // convert "\" to "/"
                   msgBuilder.Replace('\\', '/');

                   RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));

                   // signal to printer that a slow running window is displayed (so the pop up error
                   // windows are not displayed simultaneously).
                   Module1.doAdminCmd("setVar raldezaRPCMessage {Retrieving printer configuration file}", null, 0);
                   System.Windows.Forms.Application.DoEvents();

                   // An empty reply means success; failure texts are recognised by substring
                   // below, and any other reply gets the general configuration error.
                   ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, msgBuilder.ToString(), cmdResult);

                   // The busy message on the printer is cleared before the reply is examined,
                   // whatever the outcome.
                   Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);
                   RaldezaStatusBar.ClearAll();

                   if (cmdResult.Length == 0)
                   {
                       cmdResult.AppendFormat(_rmStr.GetString("PrinterServices.SavedConfigFile"), saveAsAttempt);
                       RaldezaStatusBar.SetStatusText(cmdResult.ToString(), StatusMsgType.Info);
                   }
                   else if (cmdResult.ToString().IndexOf("Unable to establish") != -1)
                    {
                       Debug.WriteLine(cmdResult.ToString());
                       RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                    }
                   else if (cmdResult.ToString().IndexOf("File path for get file is too long.") != -1)
                   {
                       Debug.WriteLine(cmdResult.ToString());
                       RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorFilePathTooLong"), StatusMsgType.Error);
                   }
                   else
                   {
                       Debug.WriteLine(cmdResult.ToString());
                       RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterConfiguration"), StatusMsgType.Error);
                   }
               }
               else
               {
                  RaldezaStatusBar.ClearAll();
               }
               ButtonPanelControl._buttons.BlockGui(false);
           }
        }

        /// <summary>
        /// Sends a chosen .upg software package to the printer. The printer must be in Upgrade
        /// state, pass ValidUpgradeState, report its queue ready, and pass the password check. The
        /// first step that fails writes its status message and leaves the switch with break. The
        /// barrier is released in finally on every path, including after an unexpected exception,
        /// which is only logged.
        /// </summary>
        private void bc3DPrinterUpdate_Click(object sender, System.EventArgs e)
        {
           StringBuilder cmdResult;
           StringBuilder msgBuilder;
           string startPath;
           DirectoryInfo dirInfo;
           ModelerState modState;
           Exception excpt;

           ValidatePassword vp = null;
           string sInternalState = null;
           // Fallback folder for the package search and for the dialog when no start path is set
           // below.
           startPath = "C:\\";
           dirInfo = null;
           System.Reflection.Assembly myExe = null;
           string[] upgFileArray;
           Exception baseExcp;
           baseExcp = null;
           string sUpgradeFilename;
           sUpgradeFilename = null;

           // prepare and format variables used extensively below...
           msgBuilder = new StringBuilder(100);
           cmdResult = new StringBuilder(100);
           DialogResult dialogResult;

		   sInternalState = null;
           if (ButtonPanelControl._buttons.BlockGui(true))
           {
                try
                {
                    // issue commands to modeler.
                    string sSerial = "foo";
                    // No serial number is requested here; the string only gives the ref argument a
                    // non-null value.
                    modState = ConnectAndGetModelerState(ref sInternalState, false, ref sSerial);

                    switch (modState)
                    {
                        case ModelerState.Disconnected:
                        case ModelerState.Busy:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                            break;
                        case ModelerState.InvalidConfiguration:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Error);
                            break;
                        case ModelerState.Upgrade:
                            {
                                if (!ValidUpgradeState(ModelerState.Upgrade, UpgradeType.Software, this._modelerInfo.ModelerType, sInternalState))
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeMode"), StatusMsgType.Error);
                                    break;
                                }

                                // check to see if the queue has items in it. for W-Class we should be able to do upgrade if idle.
                                msgBuilder.Append("adminQueueReadyForUpgrade");
                                Module1.doAdminCmd(msgBuilder.ToString(), cmdResult, cmdResult.Capacity);
                                // Only the exact reply "false" stops the update; any other reply,
                                // including empty text, lets it continue.
                                if (cmdResult.ToString().Equals("false"))
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorQueueNotEmpty"), StatusMsgType.Error);
                                    break;
                                }

                                // validate password for update of code-critical system info
                                vp = new ValidatePassword(_modelerInfo.ModelerName);
                                bool bPassword = vp.ValidatePasswordNeeds();
                                if (false == bPassword)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorUpdateSoftwarePassword"), StatusMsgType.Error);
                                    break;
                                }

                                // Properly constructed pathname
                                sUpgradeFilename = "";
                                // Find all the .upg files in the above path
                                // then narrow down to the right one for this modeler type.
                                try
                                {
                                    if (RaldezaUtil.IsDesignjet3D())
                                    {
                                        // For this application type, packages are searched in a
                                        // fixed folder under the common application data
                                        // directory.
                                        startPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MellaDor");
                                    }
                                    else
                                    {
                                        // Otherwise the search starts three Parent steps above the
                                        // entry assembly's file. For C:\A\B\C\app.exe, the first
                                        // Parent is C:\A\B\C and the start path is C:\A.
                                        myExe = Assembly.GetEntryAssembly();
                                        dirInfo = new DirectoryInfo(myExe.Location);
                                        startPath = dirInfo.Parent.Parent.Parent.FullName;
                                    }
                                    upgFileArray = this.FindAllUPGFiles(startPath);
                                    sUpgradeFilename = this.FindMatchingUPGFile(upgFileArray, _modelerInfo.ModelerType);
                                }
                                catch (Exception ex)
                                {
                                    // A failed search only means no file is preselected; the
                                    // dialog still opens at startPath.
                                    baseExcp = ex;
                                    Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl::bc3DPrinterUpdate_Click while looking for matching .upg--will just use default, [{0}]", baseExcp.Message));
                                }

                                // Ready to display the File dialog...
                                openFileDialog1.Reset();
                                // The dialog was reset just above because the license handler
                                // shares it. When a match was found, the dialog opens in that
                                // file's folder with the file preselected.
                                if (!sUpgradeFilename.Equals(""))
                                {
                                    dirInfo = new DirectoryInfo(sUpgradeFilename);
                                    openFileDialog1.InitialDirectory = dirInfo.Parent.FullName;
                                    openFileDialog1.FileName = sUpgradeFilename;
                                }
                                else
                                {
                                    openFileDialog1.InitialDirectory = startPath;
                                }
                                Debug.WriteLine(string.Format("CATEX: OFD InitialDirectory for .upg load set to [{0}]", startPath));
                                openFileDialog1.Title = string.Format(_rmStr.GetString("PrinterServices.UpdateSoftwareFor"), _modelerInfo.ModelerName);
                                openFileDialog1.Filter = string.Format("{0} (*.upg)|*.upg", _rmStr.GetString("PrinterServices.UpgradeFilesFilter"));
                                openFileDialog1.DefaultExt = ".upg";
                                openFileDialog1.CheckFileExists = true;
                                openFileDialog1.RestoreDirectory = true;

                                dialogResult = openFileDialog1.ShowDialog();
                                // Only Cancel stops the update; with CheckFileExists set, OK means
                                // an existing file was chosen.
                                if (DialogResult.Cancel == dialogResult)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.UpdateCanceled"), StatusMsgType.Info);
                                    break;
                                }

                                // bulding the upgrade file path on client
                                string upgradeFile = openFileDialog1.FileName.ToString().Replace('\\', '/');

                                // Both buffers are cleared because they still hold the queue query
                                // and its reply.
                                cmdResult.Remove(0, cmdResult.Length);
                                msgBuilder.Remove(0, msgBuilder.Length);
                                msgBuilder.AppendFormat("sendFile {0} {{{1}}} {{{2}}} software",
                                   _modelerInfo.ModelerIP, upgradeFile, Environment.UserName);

                                // signal to printer that a slow running window is displayed (so the pop up error
                                // windows are not displayed simultaneously).
                                Module1.doAdminCmd("setVar raldezaRPCMessage {Downloading printer upgrade file}", null, 0);
                                System.Windows.Forms.Application.DoEvents();

                                // sendScript performs a get from the client to the modeler
                                ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, msgBuilder.ToString(), cmdResult);

                                // The busy message is cleared before the result is judged; an
                                // empty reply means the package was sent.
                                Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);

                                if (cmdResult.Length == 0)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.SuccessfulUpgrade"), StatusMsgType.Info);
                                }
                                else
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToUpdate"), StatusMsgType.Error);
                                }
                                break;
                            }
                        // Idle, Build, Abort and every other state not handled above get the
                        // not-in-upgrade-mode message.
                        default:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeMode"), StatusMsgType.Error);
                            break;
                    } // end switch
                }
                catch (System.Exception excp)
                {
                   excpt = excp;
                   Debug.WriteLine(string.Format( "CATEX: ** Unexpected exception in PrinterServicesControl::bc3DPrinterUpdate_Click: [{0}]\n{1}\n",
                      excpt.Message, excpt.StackTrace) );
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        /// <summary>
        /// Starts the updater executable under RaldezaUtil.Stratadir without waiting for it when
        /// the file exists; otherwise shows a warning.
        /// </summary>
        private void bcLaunchUpdater_Click(object sender, System.EventArgs e)
        {
            string strExe = System.IO.Path.Combine(RaldezaUtil.Stratadir, @"BrisaviaUpdater\nt\BrisaviaUpdater.exe");
            if (System.IO.File.Exists(strExe))
            {
                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(strExe);
            }
            else
            {
                RaldezaStatusBar.SetStatusText(
                    _rmApp.GetString("PrinterServices.NoUpdateManager"),
                    StatusMsgType.Warning);
            }
        }

        /// <summary>
        /// Opens a fixed support web address with the system's default handler; the button is
        /// visible only when IsDesignjet3D is true.
        /// </summary>
        private void bcOnlineInfo_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.printer-support.example/go/3dprinter/knowledgecenter");
        }

        /// <summary>
        /// save the history table to a file
        /// </summary>
        private void bcExportHistory_Click(object sender, EventArgs e)
        {
           // Shared by both history export buttons. The state test runs only after the barrier is
           // taken, and on an invalid state TestInvalidModelerState has already released it, so
           // the body, including the release at its end, is skipped.
           if (ButtonPanelControl._buttons.BlockGui(true) && TestInvalidModelerState(_modelerInfo.ModelerState) == false)
           {

                saveFileDialog1.Title = _rmApp.GetString("PrinterServices.ExportPrinterHistory");
                // Text is filter 1 and the default extension, so a bare file name is saved as
                // .txt.
                saveFileDialog1.Filter = string.Format("{0} (*.txt)|*.txt|{1} (*.xml)|*.xml", _rmStr.GetString("TextFiles"), _rmStr.GetString("XMLFiles"));
                saveFileDialog1.FilterIndex = 1;
                saveFileDialog1.DefaultExt = ".txt";
                saveFileDialog1.AddExtension = true;
                saveFileDialog1.CheckPathExists = true;
                saveFileDialog1.RestoreDirectory = false;
                saveFileDialog1.FileName = _modelerInfo.ModelerName;
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // allow the window to draw itself
                    System.Windows.Forms.Application.DoEvents();

                    // save file as either txt or xml depending upon user selection
                    string ext = Path.GetExtension(saveFileDialog1.FileName.ToString());
                    // Only an exact ".xml" or ".XML" extension writes XML; anything else,
                    // including ".Xml", writes tab-separated text.
                    if (!string.Equals(ext, ".xml") && !string.Equals(ext, ".XML"))
                    {
                        SaveTxtFile(saveFileDialog1.FileName);
                    }
                    else
                    {
                        SaveXmlFile(saveFileDialog1.FileName);
                    }
                }
                else
                {
                   RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ExportPrinterHistoryCanceled"), StatusMsgType.Info);
                }
               ButtonPanelControl._buttons.BlockGui(false);
           }
        }

        /// <summary>
        /// Has the printer write its job log as XML into a local temp file, loads that file into
        /// the grid with completion statuses translated, and asks the host to expand the history
        /// panel. If the command reply is non-empty, the temp file is deleted, the barrier is
        /// released, and nothing else changes. Otherwise the finally block resets the caption,
        /// headers and report button and raises the resize event, even when loading failed.
        /// </summary>
        private void bc3DPrinterLog_Click(object sender, System.EventArgs e)
        {
           StringBuilder cmdResult;
           StringBuilder msgBuilder;
           String sTempFile;
           Exception excp;
           DataSet dataSetHistory = null;
           DataTable dataHistory = null;
           DataRow rowHistory = null;
           object objStatus = null;
           char[] replaceValues;
          StringBuilder internationalizeKey = null;
           string strStatus = null;
          DataView dataView = null;

           // get the printer history as an XML document
           if (ButtonPanelControl._buttons.BlockGui(true) && TestInvalidModelerState(_modelerInfo.ModelerState) == false)
           {
               // Prepare variables used extensively below...
               sTempFile = System.IO.Path.GetTempFileName();
               // Workaround for tcl path issue. TCL expects fowardslash.
               string sTempFileParm = sTempFile.Replace('\\', '/');
               msgBuilder = new StringBuilder();
               cmdResult = new StringBuilder(200);
               // Doubled braces give a literal pair, so the command reads raldeza_saveXmlJobLog
               // {<temp path with forward slashes>}.
               msgBuilder.AppendFormat("raldeza_saveXmlJobLog {{{0}}}", sTempFileParm);
               cmdResult.Remove(0, cmdResult.Length);

               RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));

               Module1.doSpdqCmd("setGlobal wantEstTime true", null, 0);

               // signal to printer that a slow running window is displayed (so the pop up error
               // windows are not displayed simultaneously).
               Module1.doSpdqCmd("setVar raldezaRPCMessage {Retrieving printer history}", null, 0);
               System.Windows.Forms.Application.DoEvents();

               // execute the sendScript command on the printer to retrieve the summary
               ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.PRINTER, msgBuilder.ToString(), cmdResult);

               Module1.doSpdqCmd("setVar raldezaRPCMessage { }", null, 0);

               // Connection failure is tested before emptiness, and only an empty reply counts as
               // success.
               if (cmdResult.ToString().IndexOf("Unable to establish") != -1)
               {
                   Debug.WriteLine(cmdResult.ToString());
                   RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
               }
               else if (cmdResult.Length == 0)
               {
                   msgBuilder.Remove(0, msgBuilder.Length);
                   msgBuilder.AppendFormat(_rmApp.GetString("PrinterServices.RetrievedHistory"), _modelerInfo.ModelerName);
                   RaldezaStatusBar.SetStatusText(msgBuilder.ToString(), StatusMsgType.Info);
               }
               else
               {
                   RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterHistory"), StatusMsgType.Error);
                   Debug.WriteLine(string.Format("CATEX: Unexp error in PrinterServicesControl::bc3DPrinterLog_Click, cmdresult=[{0}]", cmdResult.ToString()));
               }

               // Every non-empty reply ends here. The temp file is removed and the barrier
               // released by hand, because the try block below is never entered.
               if (cmdResult.Length != 0)
               {
                   File.Delete(sTempFile);
                   ButtonPanelControl._buttons.BlockGui(false);
                   return;
               }

               // open the document and format as a data grid
               try
               {
                   dataSetHistory = new DataSet("Job");
                   // The grid is detached before the file is read, so a failed read leaves it with
                   // no data source at all.
                   this.dgJobLog.DataSource = null;


                   // XmlReadMode.Auto infers the schema from the file. Tables[0] then throws if
                   // the file produced no table, and the catch shows the exception message.
                   dataSetHistory.ReadXml(sTempFile, XmlReadMode.Auto);
                    dataHistory = null;
                    rowHistory = null;
                    objStatus = null;

                    dataHistory = dataSetHistory.Tables[0];
                    for(int i=0;i<dataHistory.Rows.Count;i++)
                    {
                        rowHistory = dataHistory.Rows[i];
                        // Each status cell is replaced by its translation. Surrounding double
                        // quotes are trimmed and the text is looked up in _rmPucApp as
                        // CompletionStatus.<status>, so a stored "Done" in quotes is looked up as
                        // CompletionStatus.Done. A missing status column throws into the catch.
                        objStatus = rowHistory[tbcolStatus.MappingName];
                        internationalizeKey = new StringBuilder();
                       replaceValues = new char[]{'"'};
                        strStatus = objStatus.ToString().Trim(replaceValues);
                       internationalizeKey.AppendFormat("CompletionStatus.{0}", strStatus);
                 rowHistory[tbcolStatus.MappingName] = _rmPucApp.GetString(internationalizeKey.ToString());
                    }

                    // The new view is read only, like the one from CreateEmptyHistoryGrid, so the
                    // export and selection code can cast DataSource back to a DataView.
                    dataView = new DataView(dataSetHistory.Tables[0]);
                    dataView.AllowEdit = false;
                    dataView.AllowNew = false;
                    this.dgJobLog.DataSource = dataView;
               }
               catch (System.Exception excp1)
               {
                  excp = excp1;
                   Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.bc3DPrinterLog_Click() populating XML Document, [{0}], [{1}]",
                      excp.Message, excp.ToString()));
                     RaldezaStatusBar.SetStatusText(excp.Message, StatusMsgType.Error);
               }
               finally
               {
                   // delete temp file
                   File.Delete(sTempFile);


                   // reset the title
                   this.dgJobLog.CaptionText = string.Format(_rmApp.GetString("PrinterServices.PrinterHistory"), _modelerInfo.ModelerName);
                   // The caption text is set but hidden; the same title goes to the host with the
                   // resize event below.
                   this.dgJobLog.CaptionVisible = false;
                   // No row is selected in the new data, so the report button starts disabled
                   // until OnHistoryUpdateSelection runs.
                   this.bcDetailedJobReport.Enabled = false;

                   // Slice Height only applicable to D Class
                   FormatLogColumnHeaders();

                   // resize the dging
                   this.raise_ResizePrinterHistoryEvent(true, string.Format(_rmApp.GetString("PrinterServices.PrinterHistory"), _modelerInfo.ModelerName), this.gbcExpandedHistory);

                   // restore the gui changes
                   ButtonPanelControl._buttons.BlockGui(false);
               }
            }
        }

        /// <summary>
        /// Collapses the history panel through the host and clears the status bar; the title passed
        /// here is a fixed English string, unlike the localized one sent when expanding.
        /// </summary>
        private void bcCloseHistory_Click(object sender, System.EventArgs e)
        {
            this.raise_ResizePrinterHistoryEvent(false, "Printer History", this.gbcExpandedHistory);
            RaldezaStatusBar.ClearAll();
        }

        /// <summary>
        /// delete the printer history log file.
        /// </summary>
        private void bcDeleteLog_Click(object sender, System.EventArgs e)
        {
            // Deletes the printer's job history after a confirmation, a fresh state check and a
            // password check. Disconnected and Busy refuse with a connection error, Build and Idle
            // refuse with a printing error, and every other state continues. Each return inside
            // the try goes through the finally, which releases the barrier.
            if (ButtonPanelControl._buttons.BlockGui(true) && TestInvalidModelerState(_modelerInfo.ModelerState) == false)
            {
                try
                {
                   DialogResult dr = DialogResult.None;
                   dr = MessageBox.Show((IWin32Window)this, _rmApp.GetString("PrinterServices.DeleteHistoryQuery"),
                      _rmApp.GetString("PrinterServices.ConfirmDeleteHistory"),
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                   if (dr == DialogResult.No )
                   {
                      return;
                   }
                    StringBuilder msgBuilder = new StringBuilder(100);
                    StringBuilder cmdResult = new StringBuilder(100);
                    string sInternalState = null;

                    // in this case the text must be valid, but we don't need the serial number
                    string sSerial = "foo";
                    ModelerState modState = ConnectAndGetModelerState(ref sInternalState, false, ref sSerial);
                    switch (modState)
                    {
                        case ModelerState.Disconnected:
                        case ModelerState.Busy:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                            return;
                        case ModelerState.Build:
                        case ModelerState.Idle:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToDeleteHistoryWhenBuilding"), StatusMsgType.Error);
                            return;
                    }

                    // validate password for delete log
                    ValidatePassword vp = new ValidatePassword(_modelerInfo.ModelerName);
                    bool bPassword = vp.ValidatePasswordNeeds();
                    if (false == bPassword)
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorPasswordDeleteHistory"), StatusMsgType.Error);
                        return;
                    }

                    // The purge runs as an admin command with its reply in cmdResult; an empty
                    // reply means the history was deleted.
                    msgBuilder.Append("sendScript purge" );
                    RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.DeletingHistory"));
                    // Update repaints the control now, so the progress indicator shows before the
                    // blocking command runs.
                    this.Update(); // force repainting the screen.
                    Module1.doAdminCmd(msgBuilder.ToString(), cmdResult, cmdResult.Capacity);
                    RaldezaStatusBar.StopInfiniteProgress();

                    if (cmdResult.Length == 0)
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.DeletedPrinterHistory"), StatusMsgType.Info);
                        // On success the grid is replaced with an empty table rather than reloaded
                        // from the printer.
                        CreateEmptyHistoryGrid();
                    }
                    else
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToDeleteHistory"), StatusMsgType.Error);
                    }
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        /// <summary>
        /// called to retrieve a job report from the printer
        /// </summary>
       private void bcDetailedJobReport_Click(object sender, System.EventArgs e)
       {
           if (!ButtonPanelControl._buttons.BlockGui(true))
           {
               // BlockGui(true) returns false when another operation already holds the panel.
               // In that case the panel is left to that operation.
               return;
           }
           try
           {
               // An invalid state stops here, with the warning already set by
               // TestInvalidModelerState.
               if (TestInvalidModelerState(_modelerInfo.ModelerState) == true)
               {
                   ButtonPanelControl._buttons.BlockGui(false);
                   return;
               }

               // Gives the local path of the downloaded .xml report, or empty text after a status
               // message has already been shown.
               string strJobName = GetJobReportFromPrinter();
               if (string.IsNullOrEmpty(strJobName))
               {
                   return;
               }

               // A path can also come back after an exception during the download, so the file's
               // presence is checked before offering to save it.
               FileInfo theJobReport = new FileInfo(strJobName);
               if (!theJobReport.Exists)
               {
                   RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorJobReportFileDoesNotExist"), StatusMsgType.Error);
                   return;
               }
               this.SaveJobReport(strJobName);
           }
           finally
           {
               ButtonPanelControl._buttons.BlockGui(false);
           }
       }

        /// <summary>
        /// The empty grid is built on Load, after the constructor has removed hidden column styles,
        /// so the table matches the visible columns.
        /// </summary>
        private void PrinterServicesControl_Load(object sender, System.EventArgs e)
        {
            // create an empty grid
            CreateEmptyHistoryGrid();
        }

        /// <summary>
        /// change the 3d printer date/time. On machines that could set the controller. 
        /// </summary>
        ///
        private void bc3DPrintTime_Click(object sender, System.EventArgs e)
        {
          StringBuilder strTempBuffer;
          ModelerTime tDlg;
          string[] day_validate;
          ModelerState state;
          string[] treat_month_as_numeric;
          StringBuilder strCmd            = null;
          bool bCanAsk4TimeZone = false;
          bool bWithOlsonTimezone = false;
          string strInternalState = null;           

          // The printer must report a state other than those listed in the switch below, and the
          // password check must pass, before the time dialog opens. Every return inside the try
          // goes through finally, which releases the barrier.
          if (ButtonPanelControl._buttons.BlockGui(true) && TestInvalidModelerState(_modelerInfo.ModelerState) == false)
          {
               try
               {
                   strCmd          = new StringBuilder(100);
                   strTempBuffer   = new StringBuilder(100);
                   strInternalState = null;

                   string sSerial = "foo";
                   // A fresh state from the printer is checked here, in addition to the cached
                   // ModelerInfo state tested above.
                   state = ConnectAndGetModelerState(ref strInternalState, false, ref sSerial);
                   switch (state)
                   {
                   case ModelerState.Disconnected:
                   case ModelerState.Busy:
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                      return;
                   case ModelerState.Build:
                   case ModelerState.Idle:
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNoChangePrinting"), StatusMsgType.Error);
                      return;
                   case ModelerState.Unknown:
                   case ModelerState.Upgrade:
                   case ModelerState.Abort:
                   case ModelerState.InvalidConfiguration:
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotIdle"), StatusMsgType.Error);
                      return;
                   }
                   
                   // validate password for time change
                   ValidatePassword vp = new ValidatePassword(_modelerInfo.ModelerName);
                   bool bPassword = vp.ValidatePasswordNeeds();
                   if (false == bPassword)
                   {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorPasswordDateTime"), StatusMsgType.Error);
                      return;
                   }
                   
                   // The time zone field is offered when usesTimeZone answers "true" in any letter
                   // case, or when the type is waikiki, kahuku or kula.
                   Module1.doAdminCmd("set usesTimeZone", strTempBuffer, strTempBuffer.Capacity);
                      if ( ( strTempBuffer.ToString().Length > 0 ) && ( 0 == (string.Compare(strTempBuffer.ToString(), "true", true)) ) )
                           bWithOlsonTimezone = true;

                      if( string.Equals( _modelerInfo.ModelerType, "waikiki") 
                          || string.Equals(_modelerInfo.ModelerType, "kahuku") 
                          || string.Equals(_modelerInfo.ModelerType, "kula")  
                          || (true == bWithOlsonTimezone) )
                          bCanAsk4TimeZone = true;
                      
                      // We need to send the Hours and Minutes over as a parameter to the TCL interface.
                      strTempBuffer.Remove(0, strTempBuffer.Length);
                      // The printer's current date and time are read as text and parsed with the
                      // invariant culture. Text that does not parse throws out of the handler, and
                      // finally still releases the barrier.
                      Module1.doAdminCmd("set adminRaldezaTimeData", strTempBuffer, strTempBuffer.Capacity);

                      //## construct form for entry of new date/time
                      tDlg = new ModelerTime(bCanAsk4TimeZone);
                      tDlg.Text = string.Format(_rmStr.GetString("PrinterServices.TimeDlgText"), _modelerInfo.ModelerName);

                      // Both variables hold the same parsed value; the old-value display takes its
                      // date from one and its time from the other.
                      DateTime oldDateTime = System.DateTime.Parse(strTempBuffer.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                      DateTime oldTime = System.DateTime.Parse(strTempBuffer.ToString(), CultureInfo.InvariantCulture);
                      
                      tDlg.OldDateTime = string.Format("{0}   {1}", oldTime.ToShortDateString(), oldDateTime.ToLongTimeString());
                  // Cancel leaves the printer's time unchanged and only reports the cancellation.
                  if (tDlg.ShowDialog() == DialogResult.Cancel)
                  {
                     RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.TimeChangeCanceled"), StatusMsgType.Info);
                     return;
                  }
                  int iNDay       = tDlg.NewDay;
                  // Each value is formatted with the invariant culture and no padding, so hour 9
                  // and minute 5 are sent as 9 and 5.
                  string szNewDay = iNDay.ToString(CultureInfo.InvariantCulture);
                  int iNewMonth   = tDlg.NewMonth;
                  string szNewMonth = iNewMonth.ToString(CultureInfo.InvariantCulture); 
                  int iNewYear       = tDlg.NewYear;
                  string szNewYear    = iNewYear.ToString(CultureInfo.InvariantCulture);
                  int iNewHour        = tDlg.NewHour;
                  string szNewHour    = iNewHour.ToString(CultureInfo.InvariantCulture);
                  int iNewMinute      = tDlg.NewMinute;
                  string szNewMinute  = iNewMinute.ToString(CultureInfo.InvariantCulture);
                  int iNewSecond      = tDlg.NewSecond;
                  string szNewSecond  = iNewSecond.ToString(CultureInfo.InvariantCulture);
                  string szNewOlsonTimeZone = tDlg.NewOlsonTimeZone;
                  // we are now ready to construct and ship the command to the printer to change
                  // the date.
                  strTempBuffer.Remove(0, strTempBuffer.Length);
                  strCmd.Remove(0, strCmd.Length);
                  // Arguments go in the order hour, minute, second, day, month, year, plus the
                  // time zone name when it can be asked. The string array is accepted as the
                  // params object array through array covariance, so each element fills one
                  // numbered placeholder.
                  if ( true != bCanAsk4TimeZone )
                  {
                      day_validate = new string[6];
                      day_validate[0] = szNewHour;
                      day_validate[1] = szNewMinute;
                      day_validate[2] = szNewSecond;
                      day_validate[3] = szNewDay;
                      day_validate[4] = szNewMonth;
                      day_validate[5] = szNewYear;
                      strCmd.AppendFormat("setAdminModelerTime {0} {1} {2} {3} {4} {5}", day_validate);
                  }
                  else
                  {
                      treat_month_as_numeric = new string[7];
                      treat_month_as_numeric[0] = szNewHour;
                      treat_month_as_numeric[1] = szNewMinute;
                      treat_month_as_numeric[2] = szNewSecond;
                      treat_month_as_numeric[3] = szNewDay;
                      treat_month_as_numeric[4] = szNewMonth;
                      treat_month_as_numeric[5] = szNewYear;
                      treat_month_as_numeric[6] = szNewOlsonTimeZone;
                      strCmd.AppendFormat("setAdminModelerTimeWithZone {0} {1} {2} {3} {4} {5} {6}", treat_month_as_numeric); 
                  }
                  RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.ChangingTime"));
                  // Changing time might take a few seconds.  Display a pop up so the user knows the application is busy.

                  System.Windows.Forms.Application.DoEvents();
                  Module1.doAdminCmd(strCmd.ToString(), strTempBuffer, strTempBuffer.Capacity);
                  RaldezaStatusBar.StopInfiniteProgress();

                  // An empty reply means the printer accepted the new time.
                  if (strTempBuffer.Length == 0)
                  {
                     RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ChangeTimeSuccess"), StatusMsgType.Info);
                  }
                  else
                  {
                     RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToChangeTime"), StatusMsgType.Error);
                  }
               }
               finally
               {
                   ButtonPanelControl._buttons.BlockGui(false);
               }
            }
        }

        /// <summary>
        /// Reads the current admin password, opens the change dialog, sends the new password, and
        /// confirms by reading it back. There is no try/finally, so each early return releases the
        /// barrier explicitly.
        /// </summary>
        private void bc3DPrinterPassword_Click(object sender, System.EventArgs e)
        {
           bool bHaveDefaultPassword = false;
           bool bPasswordChanged = false;
          StringBuilder msgBuilder = new StringBuilder(100);
          StringBuilder cmdResult = new StringBuilder(100);
          string sCurrentPassword = "";
          string sDefaultPassword = null;
          PasswordChange passwordDlg;

           if (ButtonPanelControl._buttons.BlockGui(true) && TestInvalidModelerState(_modelerInfo.ModelerState) == false)
           {


               // ask for the current password
               msgBuilder.Append("getAdminPassword");

               RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.RetrievingPrinterPassword"));
               System.Windows.Forms.Application.DoEvents();
               ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, msgBuilder.ToString(), cmdResult);
               RaldezaStatusBar.StopInfiniteProgress();

               // An empty reply sets bHaveDefaultPassword for the dialog and skips fetching
               // current and default passwords; a reply starting with "Error" aborts.
               if (cmdResult.Length == 0)
               {
                   bHaveDefaultPassword = true;
               }
               else
               {
                 if (cmdResult.ToString().StartsWith("Error"))
                 {
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToRetrievePassword"), StatusMsgType.Error);
                    ButtonPanelControl._buttons.BlockGui(false);
                    return;
                 }

                 sCurrentPassword = cmdResult.ToString();

                 // ask for the default password of the respective printer
                 cmdResult.Remove(0, cmdResult.Length);

                 // When a current password came back, the printer's default password is also read
                 // for the dialog.
                 Module1.doAdminCmd("set defaultPW", cmdResult, cmdResult.Capacity);
                 sDefaultPassword = cmdResult.ToString();
               }


                // The dialog receives the default-password flag plus the current and default
                // values, which stay empty and null when the first reply was empty.
                passwordDlg = new PasswordChange(bHaveDefaultPassword);
                passwordDlg.Text = string.Format(_rmStr.GetString("PrinterServices.ChangePassword"), _modelerInfo.ModelerName);
                passwordDlg.CurrentPassword = sCurrentPassword;
                passwordDlg.DefaultPassword = sDefaultPassword;

                if (passwordDlg.ShowDialog() == DialogResult.Cancel)
                {
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.PasswordChangeCanceled"), StatusMsgType.Info);
                    ButtonPanelControl._buttons.BlockGui(false);
                    return;
                }

                string sNewPassword = passwordDlg.NewPassword;

                // initiate the change of the password
                msgBuilder.Remove(0, msgBuilder.Length);
                // The new password is sent inside braces, for example sendCommand admin {abc}.
                msgBuilder.AppendFormat("sendCommand admin {{{0}}}", sNewPassword);

                cmdResult.Remove(0, cmdResult.Length);
                RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.ChangingPassword"));
                System.Windows.Forms.Application.DoEvents();
                ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, msgBuilder.ToString(), cmdResult);

                // confirm the result of the password change
                if (cmdResult.Length == 0)
                {
                    // The read-back runs only when the send left cmdResult empty, so the buffer
                    // holds just the fresh reply, which must match the new password exactly.
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, "getAdminPassword", cmdResult);
                    bPasswordChanged = string.Equals(sNewPassword, cmdResult.ToString());
                }
                RaldezaStatusBar.StopInfiniteProgress();

                if (true == bPasswordChanged)
                {
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ChangePasswordSuccess"), StatusMsgType.Info);
                }
                else
                {
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorChangePasswordFail"), StatusMsgType.Error);
                }

                ButtonPanelControl._buttons.BlockGui(false);
             }
        }

        /// <summary>
        /// Opens the printer information window. If a window is already open, it is brought to the
        /// front. Otherwise a synchronous status poll writes XML into a temp file, which is loaded
        /// into a DataSet and passed to InfoFromDataSet. Each exit path releases the barrier
        /// explicitly.
        /// </summary>
        private void bcAbout_Click(object sender, System.EventArgs e)
        {
            string printerStatus;
            string statusFile;
            Exception baseExcp;
            StatusWorker sw;
            System.IO.FileInfo fi;
            System.Data.DataSet dataSetStatus;
            Exception excp;
            System.IO.FileStream fs;
            baseExcp       = null;
            fs             = null;
            excp           = null;
            // cart information window


         if (ButtonPanelControl._buttons.BlockGui(true))
         {
            baseExcp        = null;
            
            // The barrier is released before Activate, because nothing else is done on this path.
            if (this._printerInfoVisible)
            {
               ButtonPanelControl._buttons.BlockGui(false);
               // just call activate on the form to bring it to the top
               _pPrinterInfo.Activate();
               return;
            }
            
            if( TestInvalidModelerState(_modelerInfo.ModelerState) )
            {
               ButtonPanelControl._buttons.BlockGui(false);
               return;
            }


            // Updates to T-Class status windows occur very frequently.  We want the updates to the Window
            // to occur on the same thread they were created on.  We will keep the user updated on the client
            // connection with a infinite progress display.
            RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));

           // The poll runs on this thread with StatusTimeoutMS 1000 and returns any error text
           // through printerStatus; the worker is disposed right after.
           sw = new StatusWorker();

            // make a temp file
            statusFile = System.IO.Path.GetTempFileName();

                printerStatus = string.Empty;
                int numLoaded = 0;
                sw.StatusTimeoutMS = 1000;
                sw.GetStatusSynch( statusFile, _modelerInfo.ModelerName, _modelerInfo.ModelerIP,
                    ref printerStatus, ref numLoaded);
                sw.Dispose();

            // remove the busy indicator
            RaldezaStatusBar.ClearAll();

            // Known error substrings map to specific messages; any other non-empty text counts as
            // a general status failure.
            if (printerStatus.IndexOf("Error: Unable to establish") != -1)
            {
                Debug.WriteLine(printerStatus);
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
            }
            else if (printerStatus.IndexOf("Error: Not responding") != -1)
            {
                Debug.WriteLine(printerStatus);
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorNotResponding"), StatusMsgType.Error);
            }
            else if (printerStatus.IndexOf("Error: Invalid printer") != -1)
            {
                Debug.WriteLine(printerStatus);
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Error);
            }
            else if (printerStatus.Length != 0)
            {
               Debug.WriteLine (printerStatus);
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterStatus"), StatusMsgType.Error);
            }

            // Any non-empty status text ends the request after deleting the temp file.
            if (printerStatus.Length != 0)
            {
                 try
                 {
                   File.Delete(statusFile);
                 }
                 catch (System.Exception excp1)
                 {
                    baseExcp = excp1;
                    Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.bcAbout_Click, deleting file [{0}]", baseExcp.ToString()));
                 }
                 ButtonPanelControl._buttons.BlockGui(false);
                 return;
            }

            // load the data from the poll file into a data set
            // Using a data set may not be the most efficient way to get the data but it handles most of the detail for us and
            // assumes the printer did all of the right error checking when the file was generated.
            dataSetStatus = new DataSet ("Status");
            fs            = null;
            fi            = new FileInfo(statusFile);
            // A missing or zero-length status file shows nothing and sets no message; only the
            // barrier is released.
            if (fi.Exists && fi.Length > 0 )
            {
               try 
               {
                   fs = File.OpenRead(statusFile);
                   dataSetStatus.ReadXml(fs, XmlReadMode.Auto);
                   fs.Close();
                   fs = null;

                   // InfoFromDataSet runs while _printerInfoVisible is still false, so it builds a
                   // new form; the flag is set only afterwards, just before Show.
                   this.InfoFromDataSet(dataSetStatus, this._modelerInfo);
                   this._printerInfoVisible = true;
                   _pPrinterInfo.Show();
               }
               catch (System.Exception excp1)
                {
                    excp      = excp1;
                    Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.bcAbout_Click(), consuming DataSet, [{0}]", excp.ToString()));
                } 
               finally
               {
                   // add this so we have a way to delete the files if the exception occurs before the catch
                   if (fs != null)
                   {
                        fs.Close();
                   }
                   // The temp file is removed in finally whether or not loading succeeded.
                   File.Delete(statusFile);
               }
            }
                ButtonPanelControl._buttons.BlockGui(false);
         }
        }

        /// <summary>
        /// Shared by the calibration and report-problem buttons; it only shows a fixed message box.
        /// </summary>
        private void bcConstruction_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("Not yet implemented. Press OK to continue.",
                "Under Construction", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Sends a user-entered setup code to the printer as a file. The type must pass
        /// SetupCodeSystem before the barrier is taken. After that the printer must be in Upgrade
        /// state, pass ValidUpgradeState for license work, and pass the password check. Every
        /// return inside the try goes through finally, which releases the barrier.
        /// </summary>
        private void bcSetup_Click(object sender, System.EventArgs e)
        {
          StringBuilder cmdResult = new StringBuilder(1000);
          string savedSerialNumber;
          string savedSerialNumberPrefix;
          string command;
          ModelerState modState;

          savedSerialNumber         = "";
          savedSerialNumberPrefix   = "";

          if (!SetupCodeSystem(_modelerInfo.ModelerType))
          {
              RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodesNotAllowed"), StatusMsgType.Info);
              return;
          }

         bool bIGotBarrier = ButtonPanelControl._buttons.BlockGui(true);
         if (bIGotBarrier ) {
          try
          {
           bool bFetchSerialNumIfMissing = false;
            // An empty stored serial number asks ConnectAndGetModelerState to fetch one. Otherwise
            // a serial starting with a digit gets the type's prefix, so 12345 with prefix P
            // becomes P12345.
            if(_modelerInfo.ModelerSerialNumber.Equals(""))
            {
                 bFetchSerialNumIfMissing = true;
                  savedSerialNumber="";
              }
              else
              {
                 savedSerialNumber = _modelerInfo.ModelerSerialNumber;
                 if(Char.IsDigit(savedSerialNumber.ToCharArray()[0]))
                 {
                    savedSerialNumberPrefix = Modeler.SerialNumberPrefixFromInternalType(_modelerInfo.ModelerType);
                    savedSerialNumber = savedSerialNumberPrefix+savedSerialNumber;
                 }
              }

              // check the modeler connection and first ensure that we are in upgrade mode
              string sInternalState = null;
              // savedSerialNumber is passed by ref and receives the fetched serial when one was
              // requested and the printer is reachable; the setup code dialog then shows it.
              modState = ConnectAndGetModelerState(ref sInternalState, bFetchSerialNumIfMissing, ref savedSerialNumber);

              if (modState == ModelerState.Disconnected)
              {
                  RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
              }
              else if (modState == ModelerState.InvalidConfiguration)
              {
                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterSelect.InvalidPrinterConfigurationError"), StatusMsgType.Error);
              }
              else if ( modState != ModelerState.Upgrade )
              {
                  if (SetupCodeSystem(_modelerInfo.ModelerType))
                  {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeModeCode"), StatusMsgType.Error);
                  }
                  else
                  {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInLicenseMode"), StatusMsgType.Error);
                  }
               }
               else
               {
                  if (!ValidUpgradeState(ModelerState.Upgrade, UpgradeType.License, this._modelerInfo.ModelerType, sInternalState))
                  {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInLicenseMode"), StatusMsgType.Error);
                      return;
                  }

                  // validate password for update of code-critical system info
                  ValidatePassword vp = new ValidatePassword(_modelerInfo.ModelerName);
                  bool bPassword = vp.ValidatePasswordNeeds();
                  if (false == bPassword)
                  {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorUpdateCodePassword"), StatusMsgType.Error);
                        return;
                  }



               if (SetupCodeSystem(_modelerInfo.ModelerType))
               { 
                            // after all this, we finally get the setup code from the user.
                            SetupCode scInput = new SetupCode();
                            scInput.ModelerName = _modelerInfo.ModelerName;
                            scInput.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);

                            scInput.ModelerSerialNumber = savedSerialNumber;
                            if (scInput.ShowDialog() == DialogResult.Cancel)
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeCanceled"), StatusMsgType.Info);
                                return;
                            }


                            string userSetupCode = scInput.UserSetupCode;

                            // it is valid, save it to the printer in the expected place.
                            // because this is tricky over TCL, we will first save the file to the printer
                            // using the temp module, then move it into the proper place.
                            command = "tempFilename [file join $::tempFileDir setup.code] create";
                            cmdResult.Remove(0, cmdResult.Length);
                            // The admin command creates a temporary setup.code name in the folder
                            // named by the Tcl variable tempFileDir and returns its path; an empty
                            // reply aborts with the failure message.
                            Module1.doAdminCmd(command, cmdResult, cmdResult.Capacity);
                            string tempFilename;
                            string filenameLocalHost;
                            tempFilename = cmdResult.ToString();
                            if (tempFilename.Equals(""))
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                                return;
                            }

                            // workaround for TCL file arg issue.
                            filenameLocalHost = tempFilename.Replace("/", "\\");

                            // The returned path uses forward slashes. A backslash copy is used for
                            // the local write, while the original form is sent in the sendFile
                            // command.
                            StreamWriter outputSetupFile = null;
                            bool streamOpenOK = false;
                            try
                            {
                                // The code is written as a single line, replacing any existing
                                // file. On failure the local name is blanked and the send below is
                                // skipped.
                                outputSetupFile = new StreamWriter(filenameLocalHost, false);
                                outputSetupFile.WriteLine(userSetupCode);
                                streamOpenOK = true;
                            }
                            catch (Exception)
                            {
                                filenameLocalHost = "";
                            }
                            finally
                            {
                                if (outputSetupFile != null)
                                {
                                    outputSetupFile.Close();
                                }
                            }

                            // send the file to the printer and move it to the proper place, if the local file was safely open
                            // earlier
                            if (streamOpenOK == true)
                            {
                                // signal to printer that a slow running window is displayed (so the pop up error
                                // windows are not displayed simultaneously).
                                Module1.doAdminCmd("setVar raldezaRPCMessage {Downloading setup code}", null, 0);
                                System.Windows.Forms.Application.DoEvents();

                                cmdResult.Remove(0, cmdResult.Length);
                                string sendCmd = string.Format("sendFile {0} {{{1}}} {{{2}}} software",
                                   _modelerInfo.ModelerIP, tempFilename, Environment.UserName);
                                // Sent with the software category, the same category used for
                                // upgrade packages.
                                ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, sendCmd, cmdResult);

                                Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);

                                if (cmdResult.Length == 0)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeSuccess"), StatusMsgType.Info);
                                    // After a successful send, a status refresh is requested for
                                    // the current printer.
                                    ButtonPanelControl._buttons.RequestStatusCurrentModeler();
                                }
                                else
                                {
                                    RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                                    Debug.WriteLine("Setup code download failure.");
                                    Debug.WriteLine(cmdResult.ToString());
                                }

                                // done with file
                                try
                                {
                                    // The local file is deleted whether or not the send succeeded;
                                    // a failed delete is only logged.
                                    File.Delete(filenameLocalHost);
                                }
                                catch (System.Exception excp)
                                {
                                    Debug.WriteLine(string.Format( "CATEX: ** Excep in PrinterServicesControl.bcSetup_Click() deleting file, [{0}]", excp.ToString()));
                                }
                            }
                            else
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                            }
                        }
                    } // end else modState == Upgrade
          }
          finally
          {
                ButtonPanelControl._buttons.BlockGui(false);
          }
         }
        }
       /// <summary>
       /// Sends a chosen .lic file to the printer with the license category, after the same state,
       /// license-mode and password checks as the setup code. Unlike bcSetup_Click, a stored serial
       /// number always gets the type's prefix, whatever its first character.
       /// </summary>
       private void bcLicenseFile_Click(object sender, System.EventArgs e)
        {
          StringBuilder cmdResult = new StringBuilder(1000);
          string savedSerialNumber;
          string savedSerialNumberPrefix;
          ModelerState modState;

          savedSerialNumber         = "";
          savedSerialNumberPrefix   = "";

          // LicenseFileSystem is checked before the barrier is taken and again after the password
          // check. For the types that depend on xmlMaterialLicensing, the second call reads the
          // status data current at that moment.
          if (!LicenseFileSystem(_modelerInfo.ModelerType))
          {
              RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.LicenseFilesNotAllowed"), StatusMsgType.Info);
              return;
          }

         bool bIGotBarrier = ButtonPanelControl._buttons.BlockGui(true);
         if (bIGotBarrier ) {
          try
          {
           bool bFetchSerialNumIfMissing = false;
            if(_modelerInfo.ModelerSerialNumber.Equals(""))
            {
                 bFetchSerialNumIfMissing = true;
                  savedSerialNumber="";
              }
              else
              {
                 savedSerialNumber = _modelerInfo.ModelerSerialNumber;
                 savedSerialNumberPrefix = Modeler.SerialNumberPrefixFromInternalType(_modelerInfo.ModelerType);
                 savedSerialNumber = savedSerialNumberPrefix+savedSerialNumber;
              }

              // check the modeler connection and first ensure that we are in upgrade mode
              string sInternalState = null;
              modState = ConnectAndGetModelerState(ref sInternalState, bFetchSerialNumIfMissing, ref savedSerialNumber);

              if (modState == ModelerState.Disconnected)
              {
                  RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
              }
              else if (modState == ModelerState.InvalidConfiguration)
              {
                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterSelect.InvalidPrinterConfigurationError"), StatusMsgType.Error);
              }
              else if ( modState != ModelerState.Upgrade )
              {
                  if (SetupCodeSystem(_modelerInfo.ModelerType))
                  {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeModeCode"), StatusMsgType.Error);
                  }
                  else
                  {
                      RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInLicenseMode"), StatusMsgType.Error);
                  }
               }
               else
               {
                  if (!ValidUpgradeState(ModelerState.Upgrade, UpgradeType.License, this._modelerInfo.ModelerType, sInternalState ))
                  {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInLicenseMode"), StatusMsgType.Error);
                        return;
                  }

                  // validate password for update of code-critical system info
                  ValidatePassword vp = new ValidatePassword(_modelerInfo.ModelerName);
                  bool bPassword = vp.ValidatePasswordNeeds();
                  if (false == bPassword)
                  {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorUpdateCodePassword"), StatusMsgType.Error);
                        return;
                  }



                if (LicenseFileSystem(_modelerInfo.ModelerType))
                {
                    DialogResult dlgResult;

                    // Reset clears the folder, file name and filter left by the software update
                    // dialog, which shares openFileDialog1.
                    openFileDialog1.Reset();
                    openFileDialog1.Title = string.Format(_rmStr.GetString("PrinterServices.UpdateLicenseFor"), _modelerInfo.ModelerName);
                    openFileDialog1.Filter = string.Format("{0} (*.lic)|*.lic", _rmStr.GetString("PrinterServices.LicenseFilesFilter"));
                    openFileDialog1.DefaultExt = ".lic";
                    openFileDialog1.CheckFileExists = true;
                    openFileDialog1.RestoreDirectory = true;

                    dlgResult = openFileDialog1.ShowDialog();
                    if (DialogResult.Cancel == dlgResult)
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.LicenseUpdateCanceled"), StatusMsgType.Info);
                        return;
                    }

                    string licenseFile = openFileDialog1.FileName.ToString().Replace('\\', '/');

                    cmdResult.Remove(0, cmdResult.Length);
                    // Example: for address A, file C:\l\k.lic and user U, the command is sendFile
                    // A {C:/l/k.lic} {U} license.
                    String sSendCmd = string.Format("sendFile {0} {{{1}}} {{{2}}} license",
                        _modelerInfo.ModelerIP, licenseFile, Environment.UserName);

                    Module1.doAdminCmd("setVar raldezaRPCMessage {Downloading system license file}", null, 0);
                    System.Windows.Forms.Application.DoEvents();
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.CLIENT, sSendCmd, cmdResult);

                    Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);

                    // An empty reply means the license file was sent; any text is treated as
                    // failure.
                    if (cmdResult.Length == 0)
                    {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.SuccessfulLicense"), StatusMsgType.Info);
                    }
                    else
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToUpdateLicense"), StatusMsgType.Error);
                    }

                }
              }
          }
          finally
          {
                ButtonPanelControl._buttons.BlockGui(false);
          }
         }
        }

      #region Handlers
        /// <summary>
        /// select rows when clicking on the history table. only one row can be selected.
        /// change state of buttons associated with selected row.
        /// </summary>
        /// <param name="sender">PrinterServicesControl</param>
        private void OnHistoryUpdateSelection(object sender)
        {
             // Each selection change clears the status bar and recomputes the report button. With
             // no selection, GetJobColumnValue returns the not-supported default, so the button
             // ends up disabled. The not-supported name and both forms of the disabled marker
             // disable it, and any other value, including a null cell, enables it.
             RaldezaStatusBar.ClearAll();
            
            //no data or nothing selected, currentRowIndex is -1, disable jobreport
            if(dgJobLog.SelectedRowIndex < 0)
            {
                EnableJobReportButton(false);
            }

            string strTemp = GetJobColumnValue("ReportName",
               "JobReport_NotSupported.sjr" );

            if ("JobReport_NotSupported.sjr" == strTemp || "JobReport_Disabled" == strTemp
               || ("JobReport_Disabled" + ".sjr") == strTemp  )
            {
                EnableJobReportButton(false);
            }
            else
            {
                EnableJobReportButton(true);
            }
        }

       /// <summary>
       /// Enable or disable the job report button, switching to the UI thread when needed.
       /// </summary>
       /// <param name="bEnable"></param>
       
        private void EnableJobReportButton(bool bEnable)
        {
             // Off the UI thread, Invoke runs this same method on the control's thread through the
             // delegate built in the constructor and blocks the caller until it finishes; on the
             // UI thread the button is set directly.
             if (this.InvokeRequired)
            {
                object[] parameter = new object[]{bEnable};
                     this.Invoke(_enableJobReportButtonDelegate, parameter);
                 }
            else
            {
                    bcDetailedJobReport.Enabled = bEnable;
                }
        }
        #endregion
   }
}
