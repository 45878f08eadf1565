/*
 * Parses a license text into its fields and accepts it only if its code matches a checksum
 * recomputed from those fields. The constructor reads, in order, the site name, type, feature,
 * version, expiration and code, plus an optional key and argument. It then calls Crypt to rebuild
 * a 12-character code from those fields and throws FormatException on a mismatch or a type-rule
 * violation. After that, GetOptionString finds the ", options:" section and ParseOptionsString
 * turns it into a linked list that HasOption searches. The remaining properties only read fields
 * set by the constructor.
 */
using System;
using System.ComponentModel;
using System.Text;
using ILOG.Views.Internal;

namespace ILOG.Views.Internal {
	
	///
	/// Startup key manager.
	///
	/// The key has the following form
	/// LICENSE sitename\n type feature version exp.date code [optional_key] [optional_arg]\n
	/// type:            SITE || NODE || EVAL
	/// version:         decimal number
	/// exp.date:        NEVER || dd-Mmm-yyyy
	/// The options are read from the optional part:
	/// "," "options" ":" option [option]*
	/// option:          name[=(+/-){0..9}+]
	/// name:            {A..Z} || {a..z} || {0..9} | "_" | "." | "-" | "/"
	/// All options are optional. They are used for licensing specific products/features.
	/// An option given without value has the value 1.
	///
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class Key
	{
		private KeyType _keyType;
		private string _siteName = "";
		private DateTime _expirationDate;
		private bool _expires = true;
		private string _feature = "";
		private double _version;
		private string _optionalKey = "";
		private string _optionalArg = "";
		private string _code = "";
		/// <summary>
		/// Head of a singly linked list built in reverse order of appearance, or null when there
		/// are no options.
		/// </summary>
		private Option _options;
		private string _licenseText;
		private static string[] months = new string[] {"Jan","Feb","Mar","Apr","May","Jun",
														   "Jul","Aug","Sep","Oct","Nov","Dec"};			

		private class Option
		{
			public string name;

			public int value;

			public Option next;
		}
		private enum KeyType
		{
			ILM_SITEKEY,
			ILM_EVALKEY,
			ILM_NODEKEY
		}

		/// <summary>
		/// Each option is pushed onto the front of the list, so "a b=5" yields b(5) then a(1), and
		/// with a duplicate name HasOption finds the last occurrence. The value defaults to 1 and
		/// stays 1 when "=" is followed by no digits, since the failed Int32.Parse is swallowed.
		/// Parsing stops at the end or at a comma, and any other character outside names, '+',
		/// space and tab throws FormatException.
		/// </summary>
		private static Option ParseOptionsString(string optionString)
		{
			Option option = null;
			if (optionString == null || optionString.Length == 0)
				return null;
			
			int n = optionString.Length;
			int index = 0;
			while (true)
			{
				while (index < n && ( optionString[index] == ' ' || optionString[index] == '\t' ))
					index++;

				if (index >= n)
					break;
				StringBuilder result = new StringBuilder();
				Option tmpOption = option;
				option = new Option();
				option.next = tmpOption;
				option.value = 1;
				while (
					index < n
					&&
					( (optionString[index] >= 'A' && optionString[index] <= 'Z')
					  || (optionString[index] >= 'a' && optionString[index] <= 'z')
					  || (optionString[index] >= '0' && optionString[index] <= '9')
					  || optionString[index] == '_'
					  || optionString[index] == '.'
					  || optionString[index] == '-'
					  || optionString[index] == '/'
					  )
					)
				{
					result.Append(optionString[index]);
					index++;
				}
				option.name = result.ToString();
				while (index < n && ( optionString[index] == ' ' || optionString[index] == '\t' ))
					index++;
				if (index < n && (optionString[index] == '='))
				{
					result = new StringBuilder();
					index += 1;
					while (index < n && ( optionString[index] == ' ' || optionString[index] == '\t' ))
						index++;
					if (index < n && (optionString[index] == '+' || optionString[index] == '-'))
					{
						result.Append(optionString[index]);
						index++;
					}
					while (index < n && (optionString[index] >= '0' && optionString[index] <= '9'))
					{
						result.Append(optionString[index]);
						index++;
					}
					try
					{
						option.value = Int32.Parse(result.ToString(),System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
					}
				}
				if (index >= n || optionString[index] == ',')
					break;
				
				if (!((optionString[index] >= 'A' && optionString[index] <= 'Z')
					|| (optionString[index] >= 'a' && optionString[index] <= 'z')
					|| (optionString[index] >= '0' && optionString[index] <= '9')
					|| optionString[index] == '_'
					|| optionString[index] == '.'
					|| optionString[index] == '-'
					|| optionString[index] == '/'
					|| optionString[index] == '+'
					|| optionString[index] == ' '
					|| optionString[index] == '\t'))
				{
					throw new FormatException();
				}
			}
			return option;
		}
		
		private string GetOptionString()
		{
			string optionString;
			// For evaluation keys the options can begin in either the optional key or the
			// argument, so both are searched together.
			if (this._keyType == KeyType.ILM_EVALKEY)
				optionString = _optionalKey + " " + _optionalArg;
			else
				optionString = _optionalArg;
			int start = 0;
			int index;
			// An "options" match counts only if the nearest non-blank character before it is a
			// comma and a colon follows it; otherwise the search resumes one character later.
			while ((index = optionString.IndexOf("options", start)) != -1)
			{
				int k = index;
				--k;
				while (k >= 0 && ( optionString[k] == ' ' || optionString[k] == '\t'))
					--k;
				
				if (k >= 0 && optionString[k] == ',')
				{
					k = index + 7;
					while (optionString[k] == ' ' || optionString[k] == '\t')
						++k;
					if (optionString[k] == ':')
					{
						StringBuilder spec = new StringBuilder();
						++k;
						while (optionString[k] == ' ' || optionString[k] == '\t')
							++k;
						
						int n = 0;
						// Returns the text after the colon up to the next comma or the end, e.g.
						// ", options: x=2 y" gives "x=2 y".
						for (int l = k; l < optionString.Length && optionString[l] != ','; ++l)
						{
							spec.Append(optionString[l]);
							++k;
							++n;
						}
						return spec.ToString();
					}
				}
				
				start = index + 1;
			}
			return "";
		}
		public override string ToString()
		{
			return _licenseText;
		}
		public string[] ToStrings()
		{
			return _licenseText.Split(new char[]{'\n'});
		}
		
		
		public Key(string str)
		{
			_licenseText = str;
			if (str == null)
				throw new FormatException();
			
			// Tabs become spaces so that the single-space splits below also handle tab separators.
			str = str.Replace("\t", " ");
			if (!str.StartsWith("LICENSE"))
				throw new FormatException();
			
			int index = str.IndexOf("\n", 0);
			if (index == -1)
				throw new FormatException();
			
			// The site name is everything after "LICENSE" up to the first newline, trimmed.
			this._siteName = str.Substring(7, (index - 7)).Trim();
			// Each later field runs to the next space and the remainder is left-trimmed, so
			// several spaces between fields are accepted.
			str = str.Substring(index + 1).TrimStart();
			index = str.IndexOf(" ");
			if (index == -1)
				throw new FormatException();
			
			string optionString = str.Substring(0, index);
			this._keyType = KeyTypeFromString(optionString);
			str = str.Substring(index).TrimStart();
			index = str.IndexOf(" ");
			if (index == -1)
				throw new FormatException();
			optionString = str.Substring(0, index);
			_feature = optionString;
			str = str.Substring(index).TrimStart();
			index = str.IndexOf(" ");
			if (index == -1)
				throw new FormatException();
			optionString = str.Substring(0, index);
			// The invariant culture makes "3.0" parse the same way under any locale.
			_version = Double.Parse(optionString,System.Globalization.CultureInfo.InvariantCulture);
			str = str.Substring(index).TrimStart();
			index = str.IndexOf(" ");
			if (index == -1)
				throw new FormatException();
			optionString = str.Substring(0, index);
			if (optionString.Equals("NEVER"))
			{
				this._expires = false;
				_expirationDate = System.DateTime.MinValue;
			}
			else
			{
				this._expires = true;
				_expirationDate = StringToDate(optionString);
			}
			str = str.Substring(index).TrimStart();
			index = str.IndexOf(" ");
			// With nothing after the code, the optional key and argument stay empty.
			if (index == -1)
			{
				_code = str;
				_code = _code.Trim();
			}
			else
			{
				_code = str.Substring(0, index).Trim();
				str = str.Substring(index).Trim();
				StringBuilder opt = new StringBuilder();
				// The optional key is the leading run of ASCII letters and digits, and the trimmed
				// rest becomes the argument, e.g. "AB12 , options: x" gives key "AB12" and
				// argument ", options: x".
				for (index = 0; index < str.Length; index++)
				{
					char current = str[index];
					if (! ((current >= 'a' && current <= 'z') ||
						(current >= 'A' && current <= 'Z') ||
						(current >= '0' && current <= '9') ))
						break;
					opt.Append(current);
				}
				_optionalKey = opt.ToString();
				if (index < str.Length)
				{
					str = str.Substring(index);
					_optionalArg = str.Trim();
				}
			}
			// Crypt reads every field parsed above, so this check has to come after all of them
			// are set.
			if (!_code.Equals(this.Crypt()))
				throw new FormatException();
			
			if (_keyType == KeyType.ILM_EVALKEY && !_expires)
				throw new FormatException();
			
			// A node key needs an optional key because ValidHostID compares it with the machine's
			// host ID.
			if (_keyType == KeyType.ILM_NODEKEY && _optionalKey.Length == 0)
				throw new FormatException();
			
			_options = ParseOptionsString(GetOptionString());
		}
		
		
		public string Type
		{
			get
			{
				switch (_keyType)
				{
					
					case KeyType.ILM_EVALKEY: 
						return "EVAL";
					
					case KeyType.ILM_NODEKEY: 
						return "NODE";
					
					case KeyType.ILM_SITEKEY: 
						return "SITE";
					
					default: 
						return "XXX";
					
				}
			}
		}
		
		public bool HasOption(string name, out int value)
		{
			Option option = _options;
			while (option != null)
			{
				if (option.name.Equals(name))
				{
					value = option.value;
					return true;
				}
				option = option.next;
			}
			// When the option is absent, value is still set to the default of 1.
			value = 1;
			return false;
		}
		
		public bool Expires
		{
			get
			{
				return _expires;
			}
		}
		
		public DateTime ExpirationDate
		{
			get
			{
				return _expirationDate;
			}
		}
		
		public string KeyCode
		{
			get
			{
				return _code;
			}
		}
		
		public string SiteName
		{
			get
			{
				return _siteName;
			}
		}
		
		public string Product
		{
			get
			{
				return _feature;
			}
		}
		
		public double ProductVersion
		{
			get
			{
				return _version;
			}
		}
		
		public string OptionalArg
		{
			get
			{
				return _optionalArg;
			}
		}
		
		public string OptionalKey
		{
			get
			{
				return _optionalKey;
			}
		}
		
		public bool IsEvaluation
		{
			get
			{
				return _keyType == KeyType.ILM_EVALKEY;
			}
		}
		public bool IsEnterprise
		{
			get
			{
				int value;
				return HasOption("projectManagementEnabled", out value);
			}
		}
		public bool Expired
		{
			get
			{
				
				// The comparison is >=, so a key already counts as expired on its expiration date.
				return _expires && System.DateTime.Today >= _expirationDate;
			}
		}
		public bool ValidHostID
		{
			get
			{
				// && binds tighter than ||: site keys always pass, node keys pass when the
				// optional key matches the host ID ignoring case, and evaluation keys never pass.
				return _keyType == KeyType.ILM_SITEKEY || _keyType == KeyType.ILM_NODEKEY && _optionalKey.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals(UnsafeNativeMethods.GetHostID().ToUpper(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		
		/// <summary>
		/// Expects digits, "-", a case-sensitive three-letter month from months, "-", digits; the
		/// year stops at the first non-digit, and MonthToInt is zero-based, hence mon + 1 (e.g.
		/// "Jun" gives 5, so month 6).
		/// </summary>
		private static DateTime StringToDate(string str)
		{
			int compt = 0;
			int n;
			int day = 0;
			string month = "";
			int length = str.Length;
			
			for (compt = 0; compt < length; compt++)
				if (str[compt] == '-')
					break;
				else if (!Char.IsDigit(str[compt]))
					throw new FormatException();
				else day = 10 * day + (str[compt] - '0');
			
			int dayf = day;
			if (str[compt] != '-')
				throw new FormatException();
			compt++;
			for (n = 0; compt < length; compt++)
				if (str[compt] == '-')
					break;
				else
				{
					month = month + str[compt];
					++n;
				}
			
			int mon = MonthToInt(month);
			if (str[compt] != '-')
				throw new FormatException();
			day = 0;
			compt++;
			for (; compt < length; compt++)
				if (!Char.IsDigit(str[compt]))
					break;
				else day = (10 * day + (str[compt] - '0'));
			
			int year = day;
			return new System.DateTime(year, mon + 1, dayf);
		}
		
		private static int MonthToInt(string str)
		{
			for (int i = 0; i < months.Length; i++)
				if (months[i].Equals(str))
					return i;
			throw new FormatException();
		}
		
		private int DateQuantieme
		{
			get
			{
				// Encodes the date as year*372 + (month-1)*31 + day, where 372 = 12*31, so later
				// dates always give larger numbers; non-expiring keys give 0.
				if (!_expires)
					return 0;
				else
					return _expirationDate.Year * 372 + (_expirationDate.Month - 1) * 31 + _expirationDate.Day;
			}
			
		}
		private static KeyType KeyTypeFromString(string type)
		{
			if (type.Equals("EVAL"))
				return KeyType.ILM_EVALKEY;
			if (type.Equals("NODE"))
				return KeyType.ILM_NODEKEY;
			if (type.Equals("SITE"))
				return KeyType.ILM_SITEKEY;
			throw new FormatException();
		}
		/// <summary>
		/// Fills a zeroed 512-byte buffer with the type letter, the site name without blanks (or
		/// "Evaluation" for evaluation keys on feature "*"), the feature, and the date number's
		/// bytes from lowest upward (or '0'). It then adds the version as three decimals (3.0 gives
		/// "3.000"), the optional key, the argument without blanks, and the 32-character alphabet.
		/// The (byte) casts keep only the low 8 bits of each character.
		/// </summary>
		private string Crypt()
		{
			char[] gene = new char[12];
			byte[] data = new byte[512];
			byte[] hash = new byte[8];
			int i, n, k, sum, b1, b2, b3;
			int inp = 0;
			string version = _version.ToString("0.000",System.Globalization.CultureInfo.InvariantCulture);
			switch (_keyType)
			{
				
				case KeyType.ILM_SITEKEY: 
					data[inp++] = (byte) 's';
					break;
				
				case KeyType.ILM_EVALKEY: 
					data[inp++] = (byte) 'e';
					break;
				
				case KeyType.ILM_NODEKEY: 
					data[inp++] = (byte) 'n';
					break;
				
				default: 
					data[inp++] = (byte) 'u';
					break;
				
			}
			string sn = _siteName;
			if (_feature.Equals("*") && _keyType == KeyType.ILM_EVALKEY)
				sn = "Evaluation";
			
			byte c;
			string str = sn;
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				if (c != ' ' && c != '\t')
					data[inp++] = c;
			}
			
			str = _feature;
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				data[inp++] = c;
			}
			
			int q = DateQuantieme;
			if (q != 0)
			{
				for (i = q; i > 0; )
				{
					data[inp++] = (byte) i;
					i >>= 8;
				}
			}
			else
				data[inp++] = (byte) '0';
			
			str = version;
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				data[inp++] = c;
			}
			
			str = _optionalKey;
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				data[inp++] = c;
			}
			
			str = _optionalArg;
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				if (c != ' ' && c != '\t')
					data[inp++] = c;
			}
			str = "0123456789ABCDEFGHJKMNPRSTUVWXYZ";
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				data[inp++] = c;
			}
			
			// The 8-byte hash is seeded with the date number in hex, left-padded with spaces to
			// eight characters.
			str = DateQuantieme.ToString("X",System.Globalization.CultureInfo.InvariantCulture);
			while (str.Length != 8)
				str = (" " + str);
			for (int j = 0; j < str.Length; j++)
			{
				c = (byte) str[j];
				hash[j] = c;
			}
			
			n = inp;
			// The block count rounds up, and the last block reads zero bytes past the data because
			// the array was zero-initialized.
			k = (n / 8);
			if ((n % 8) != 0)
				++k;
			inp = 0;
			while (k-- != 0)
			{
				sum = 0;
				for (i = 0; i < 8; i++)
				{
					hash[i] = (byte) (hash[i] ^ data[inp++]);
					sum += hash[i];
				}
				
				// Each assignment uses bytes already updated in this same block, e.g. hash[4] uses
				// the new hash[2] and hash[3], so reordering these lines changes the code.
				hash[0] = (byte)(sum & 0xff);
				hash[1] = (byte)((sum - hash[1]) & 0xff);
				hash[2] = (byte)((sum << 4) & 0xff);
				hash[3] = (byte)((hash[6] - sum) & 0xff);
				hash[4] = (byte)((hash[2] + hash[3]) & 0xff);
				hash[5] = (byte)((hash[7] & 0xf0) & 0xff);
				hash[6] = (byte)((hash[3] + hash[6]) & 0xff);
				hash[7] = (byte)(((hash[5] ^ sum) & 0xff));
			}
			// Each byte pair yields three indexes from 0 to 31: b1>>3, b2>>3, and
			// (b1&7)<<2|(b2&3). Four pairs therefore give 12 characters from the alphabet.
			for (i = 0; i < 4; ++i)
			{
				b1 = (hash[2 * i] & 0xff);
				b2 = (hash[2 * i + 1] & 0xff);
				b3 = ((b1 & 0x7) << 2 | (b2 & 0x3));
				gene[3 * i + 0] = "0123456789ABCDEFGHJKMNPRSTUVWXYZ"[(byte) ((b1 >> 3))];
				gene[3 * i + 1] = "0123456789ABCDEFGHJKMNPRSTUVWXYZ"[(byte) ((b2 >> 3))];
				gene[3 * i + 2] = "0123456789ABCDEFGHJKMNPRSTUVWXYZ"[(byte) b3];
			}
			return new string(gene);
		}
	}
}
