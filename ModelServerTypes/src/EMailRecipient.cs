using System;
using System.Collections;

namespace ModelServerTypes
{
	/// <summary>
	/// Serializable so recipient lists can be persisted with the rest of the settings.
	/// </summary>
	[Serializable]
	public class EMailRecipient
	{
		#region Private variables

		private bool _bEnabled;
		private string _sAddress = "";

		#endregion

		#region Constructors

		public EMailRecipient()
		{
		}

		public EMailRecipient(string sAddress, bool bEnabled)
		{
			_sAddress = sAddress;
			_bEnabled = bEnabled;
		}

		#endregion

		#region Properties

		public string Address
		{
			get 
			{ 
				return _sAddress; 
			}
			set
			{
				_sAddress = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return _bEnabled;
			}
			set
			{
				_bEnabled = value;
			}
		}

		#endregion

		#region Overridden operators

		public override string ToString()
		{
            return String.Format("{0}, {1}", _sAddress, _bEnabled.ToString());
		}

		#endregion
	}

	/// <summary>
	/// Keyed by address, so addresses must be unique with exact case; SortedList.Add throws on a
	/// duplicate key, and a null address throws too.
	/// </summary>
	[Serializable]
	public class EMailRecipients : SortedList
	{
		#region Constructors

		public EMailRecipients() : base()
		{
		}

		#endregion

		#region Methods to manipulate collection

		// Use the add with an EMailRecipient object - uses the address as the key
		public void Add(EMailRecipient objRecipient)
		{
			Add(objRecipient.Address, objRecipient);
		}

		#endregion

		#region Overridden this[] index methods

		// Returns EMailRecipient objects based on index into EMailRecipients collection
		new public EMailRecipient this[string sAddress]
		{
			get 
			{
				// An unknown address gives index -1, and GetByIndex then throws
				// ArgumentOutOfRangeException rather than returning null.
				return this.GetByIndex(this.IndexOfAddress(sAddress));
			}
			set
			{
				// Same as the getter: this only replaces an existing entry and throws for an
				// unknown address instead of adding.
				this.SetByIndex(this.IndexOfAddress(sAddress), value);
			}
		}

		#endregion

		#region Overridden base methods

		public bool ContainsAddress(string sAddress)
		{
			return Contains(sAddress);
		}

		// dose this list contain the specified variable ignoring case
		public bool ContainsIgnoreCase(string sAddress)
		{
			// Scans every key with no early exit, so the cost is linear in the list size even
			// after a match.
			bool contains = false;
			ICollection keys = this.Keys;
			foreach (string key in keys)
			{
				if (string.Compare(sAddress, key, true) == 0)
				{
					contains = true;
				}
			}
			return contains;
		}

		// returns a EMailRecipient object based on its index into EMailRecipients collection
		new public EMailRecipient GetByIndex(int index)
		{
			return (EMailRecipient)base.GetByIndex(index);
		}

		// returns an EMailRecipient address based on its index into EMailRecipients collection
		public string GetAddress(int index)
		{
			return (string)GetKey(index);
		}

		// returns the index into EmailRecipients collection, based on the address
		public int IndexOfAddress(string sAddress)
		{
			return IndexOfKey(sAddress);
		}

		public void Remove(string sAddress)
		{
			base.Remove(sAddress);
		}

		#endregion

		#region Overridden operators


		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < this.Count; i++)
			{
                // Order follows the sorted keys, so indices reflect address order, not insertion
                // order.
                sb.AppendFormat("{0} - {1}\n", i.ToString(), GetByIndex(i).ToString());
			}
			return sb.ToString();
		}

		#endregion
	}
}
