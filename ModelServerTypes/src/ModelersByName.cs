using System;
using System.Collections;

namespace ModelServerTypes
{
	/// <summary>
	/// The printer list keyed by printer name (the Modelers pattern, keyed by name instead of
	/// UDN). Names must be unique; adding a second printer with the same name throws.
	/// </summary>
	[Serializable]
	public class ModelersByName : SortedList
	{
		public ModelersByName() : base()
		{
		}

		// Use the add with a modeler object - uses the name as the key
		public void Add(Modeler objModeler)
		{
			Add(objModeler.Name, objModeler);
		}

		/// <summary>
		/// The printer of that name, or null when the list has none.
		/// </summary>
		new public Modeler this[string sName]
		{
			get
			{
				int index = this.IndexOfName(sName);
				return (index < 0) ? null : this.GetByIndex(index);
			}
			set
			{
				this.SetByIndex(this.IndexOfName(sName), value);
			}
		}

		public bool ContainsName(string sName)
		{
			return Contains(sName);
		}

		new public Modeler GetByIndex(int index)
		{
			return (Modeler)base.GetByIndex(index);
		}

		public string GetName(int index)
		{
			return (string)GetKey(index);
		}

		public int IndexOfName(string sName)
		{
			return IndexOfKey(sName);
		}

		public void Remove(string sName)
		{
			base.Remove(sName);
		}

		/// <summary>
		/// A copy holding copies of the printers, so the copy's state is its own.
		/// </summary>
		new public ModelersByName Clone()
		{
			ModelersByName copy = new ModelersByName();
			for (int i = 0; i < this.Count; i++)
			{
				copy.Add((Modeler)this.GetByIndex(i).Clone());
			}
			return copy;
		}

		/// <summary>
		/// The printer in this list that is the same machine as objModeler, whatever its name:
		/// the same address and the same serial number. Null when there is none.
		/// </summary>
		public Modeler SmartMatch(Modeler objModeler)
		{
			for (int i = 0; i < this.Count; i++)
			{
				Modeler m = this.GetByIndex(i);
				if (string.Equals(m.IPAddress, objModeler.IPAddress) && string.Equals(m.SerialNumber, objModeler.SerialNumber))
				{
					return m;
				}
			}
			return null;
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < this.Count; i++)
			{
				sb.AppendFormat("{0} - {1}\n", i.ToString(), this.GetByIndex(i).ToString());
			}
			return sb.ToString();
		}
	}
}
