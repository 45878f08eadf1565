using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ModelServerTypes
{
	/// <summary>
	/// The printer list kept in a modeler.setup file. The file is plain text, one printer a line,
	/// the fields separated by tabs in this order: name, internal type, IP address, location, UDN.
	/// Blank lines and lines starting with '#' are skipped; missing trailing fields are empty.
	/// A file that does not exist reads as an empty list.
	/// </summary>
	[Serializable]
	public class ModelerSetupCollection : IDisposable
	{
		private const char FieldDelimiter = '\t';
		private ModelersByName _modelers = new ModelersByName();

		public ModelerSetupCollection(string sModelerSetupPath)
		{
			if (File.Exists(sModelerSetupPath))
			{
				foreach (string line in File.ReadAllLines(sModelerSetupPath))
				{
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
						continue;
					string[] fields = line.Split(FieldDelimiter);
					Modeler m = new Modeler();
					m.Name = fields[0].Trim();
					m.InternalModel = pvtField(fields, 1);
					m.IPAddress = pvtField(fields, 2);
					m.Location = pvtField(fields, 3);
					m.UDN = pvtField(fields, 4);
					// a name listed twice keeps its first line
					if (m.Name.Length > 0 && !_modelers.ContainsName(m.Name))
					{
						_modelers.Add(m);
					}
				}
			}
		}

		/// <summary>
		/// The printers, keyed by name; changes are written by SaveModelerList.
		/// </summary>
		public ModelersByName ModelerList
		{
			get { return _modelers; }
		}

		/// <summary>
		/// The printers in name order, as a list.
		/// </summary>
		public IList<Modeler> ModelersIList
		{
			get
			{
				List<Modeler> list = new List<Modeler>();
				for (int i = 0; i < _modelers.Count; i++)
				{
					list.Add(_modelers.GetByIndex(i));
				}
				return list;
			}
		}

		/// <summary>
		/// Writes the list to sModelerSetupPath, replacing the file; its folder is made if missing.
		/// </summary>
		public void SaveModelerList(string sModelerSetupPath)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# name\ttype\tIP address\tlocation\tUDN\r\n");
			for (int i = 0; i < _modelers.Count; i++)
			{
				Modeler m = _modelers.GetByIndex(i);
				sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\r\n",
					pvtClean(m.Name), pvtClean(m.InternalModel), pvtClean(m.IPAddress), pvtClean(m.Location), pvtClean(m.UDN));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(sModelerSetupPath));
			File.WriteAllText(sModelerSetupPath, sb.ToString());
		}

		/// <summary>
		/// Adds the printers of another list that this one lacks: a printer whose name or
		/// address is already here is left out.
		/// </summary>
		public void MergeFrom(ModelerSetupCollection other)
		{
			for (int i = 0; i < other.ModelerList.Count; i++)
			{
				Modeler m = other.ModelerList.GetByIndex(i);
				bool known = _modelers.ContainsName(m.Name);
				for (int j = 0; !known && j < _modelers.Count; j++)
				{
					known = string.Equals(_modelers.GetByIndex(j).IPAddress, m.IPAddress);
				}
				if (!known)
				{
					_modelers.Add((Modeler)m.Clone());
				}
			}
		}

		private static string pvtField(string[] fields, int index)
		{
			return (index < fields.Length) ? fields[index].Trim() : "";
		}

		private static string pvtClean(string s)
		{
			return (s == null) ? "" : s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}

		public void Dispose()
		{
			_modelers.Clear();
		}
	}
}
