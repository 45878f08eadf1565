using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Telnedex.ProcessingHistory {
	/// <summary>
	/// The record of one print operation: the settings it ran with, the printer, the parts loaded,
	/// the packs made of them, and how far it got. Saved as XML in the history folder.
	/// </summary>
	public class ProcHistPrintOperation {
		public DateTime Started { get; set; }
		public string SupportType { get; set; }
		public string PartInterior { get; set; }
		public float SliceHeight { get; set; }
		public double GutterX { get; set; }
		public double GutterY { get; set; }
		public ProcHistPrinter Printer { get; set; }
		public List<ProcHistPart> Parts { get; set; }
		public List<ProcHistPack> Packs { get; set; }
		public string LastOperation { get; set; }
		public string LastOperationProgress { get; set; }
		public string OperationResult { get; set; }
		public string ErrorString { get; set; }

		/// <summary>
		/// Writes the record to a new file in historyFolder. With doDebug, the record is also
		/// written to the version folder as the last processing history, for support.
		/// </summary>
		public void SaveToXML(string historyFolder, string versionFolder, bool doDebug) {
			Directory.CreateDirectory(historyFolder);
			string fileName = Path.Combine(historyFolder, string.Format("ProcHist_{0:yyyyMMdd_HHmmss_fff}.xml", Started));
			XmlSerializer serializer = new XmlSerializer(typeof(ProcHistPrintOperation));
			using (StreamWriter writer = new StreamWriter(fileName))
				serializer.Serialize(writer, this);
			if (doDebug) {
				File.Copy(fileName, Path.Combine(versionFolder, "ProcHistLast.xml"), true);
				Trace.WriteLine(string.Format("* Processing history saved to {0}", fileName));
			}
		}
	}

	public class ProcHistPrinter {
		public string Name { get; set; }
		public string Location { get; set; }
		public string IPAddress { get; set; }
		public string UDN { get; set; }
		public string SerialNumber { get; set; }
		public string Gender { get; set; }
		public double BEnvWidth { get; set; }
		public double BEnvDepth { get; set; }
		public double BEnvHeight { get; set; }
	}

	public class ProcHistPart {
		public string Name { get; set; }
		public string FileType { get; set; }
		public string FullPath { get; set; }
		public double STLSizeX { get; set; }
		public double STLSizeY { get; set; }
		public double STLSizeZ { get; set; }
		public double STLScale { get; set; }
		public double STLUnitScale { get; set; }
		public int VertexCount { get; set; }
		public double OrientX { get; set; }
		public double OrientY { get; set; }
		public double OrientZ { get; set; }
		public int OrientationChoice { get; set; }
		public int NumCopies { get; set; }
	}

	public class ProcHistPack {
		public string STLFilename { get; set; }
		public string CMBFilename { get; set; }
		public int TotalPartCopies { get; set; }
		public List<PartInPackInfo> PartsInPack { get; set; }
		public bool Processed { get; set; }
		public bool Sent { get; set; }
		public string EstBuildTime { get; set; }
		public double EstModelMatlVolume { get; set; }
		public double EstSupportMatlVolume { get; set; }
		public double BoundsMinX { get; set; }
		public double BoundsMaxX { get; set; }
		public double BoundsMinY { get; set; }
		public double BoundsMaxY { get; set; }
		public double BoundsMinZ { get; set; }
		public double BoundsMaxZ { get; set; }
	}

	/// <summary>
	/// A part of a pack and how many copies of it the pack holds
	/// </summary>
	public class PartInPackInfo {
		public string Name { get; set; }
		public int Quantity { get; set; }

		public PartInPackInfo() { }

		public PartInPackInfo(string name, int quantity) {
			this.Name = name;
			this.Quantity = quantity;
		}
	}

	public static class ProcHistoryFactory {
		/// <summary>
		/// Starts the record of a print operation with the settings it runs with; the printer
		/// record is created empty for the caller to fill.
		/// </summary>
		public static ProcHistPrintOperation CreateOperation(string supportType, string partInterior, float sliceHeight, double gutterX, double gutterY) {
			return new ProcHistPrintOperation {
				Started = DateTime.Now,
				SupportType = supportType,
				PartInterior = partInterior,
				SliceHeight = sliceHeight,
				GutterX = gutterX,
				GutterY = gutterY,
				Printer = new ProcHistPrinter()
			};
		}
	}
}
