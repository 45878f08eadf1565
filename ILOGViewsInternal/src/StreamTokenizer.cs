using System;
using System.IO;
using System.Text;

namespace ILOG.Views.Internal
{
	/// <summary>
	/// Splits a character stream into tokens, the way java.io.StreamTokenizer does: each character
	/// class (white space, word, number, quote, comment, ordinary) is set per character, and
	/// NextToken returns TT_WORD, TT_NUMBER, TT_EOF, a quote character or an ordinary character,
	/// with the text in sval and the number in nval.
	/// </summary>
	internal class StreamTokenizer
	{
		public const int TT_EOF = -1;
		public const int TT_NUMBER = -2;
		public const int TT_WORD = -3;
		private const int TT_NOTHING = -4;

		private const byte CT_WHITESPACE = 1;
		private const byte CT_DIGIT = 2;
		private const byte CT_ALPHA = 4;
		private const byte CT_QUOTE = 8;
		private const byte CT_COMMENT = 16;

		private const int NEED_CHAR = Int32.MaxValue;

		private TextReader _reader;
		private byte[] _ctype = new byte[256];
		private int _peekc = NEED_CHAR;
		private bool _pushedBack;

		/// <summary>The type of the last token read.</summary>
		public int ttype = TT_NOTHING;

		/// <summary>The text of the last word or quoted token.</summary>
		public string sval;

		/// <summary>The value of the last number token.</summary>
		public double nval;

		/// <summary>
		/// Letters are word characters, control characters and space are white space, '/' starts a
		/// comment, '"' and '\'' quote, and numbers are parsed.
		/// </summary>
		public StreamTokenizer(TextReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			_reader = reader;
			WordChars('a', 'z');
			WordChars('A', 'Z');
			WordChars(128 + 32, 255);
			WhitespaceChars(0, ' ');
			_ctype['/'] = CT_COMMENT;
			QuoteChar('"');
			QuoteChar('\'');
			ParseNumbers();
		}

		public void WordChars(int low, int hi)
		{
			for (int i = Math.Max(low, 0); i <= hi && i < _ctype.Length; i++)
				_ctype[i] |= CT_ALPHA;
		}

		private void WhitespaceChars(int low, int hi)
		{
			for (int i = Math.Max(low, 0); i <= hi && i < _ctype.Length; i++)
				_ctype[i] = CT_WHITESPACE;
		}

		public void OrdinaryChar(int ch)
		{
			if (ch >= 0 && ch < _ctype.Length)
				_ctype[ch] = 0;
		}

		public void QuoteChar(int ch)
		{
			if (ch >= 0 && ch < _ctype.Length)
				_ctype[ch] = CT_QUOTE;
		}

		/// <summary>
		/// Digits, '.' and '-' start numbers.
		/// </summary>
		public void ParseNumbers()
		{
			for (int i = '0'; i <= '9'; i++)
				_ctype[i] |= CT_DIGIT;
			_ctype['.'] |= CT_DIGIT;
			_ctype['-'] |= CT_DIGIT;
		}

		/// <summary>
		/// The next NextToken returns the current token again.
		/// </summary>
		public void PushBack()
		{
			if (ttype != TT_NOTHING)
				_pushedBack = true;
		}

		/// <summary>
		/// Reads the raw text up to the given character, which is consumed and not kept; the text
		/// goes to sval and ttype becomes that character (TT_EOF when the input ends first).
		/// </summary>
		public int ReadUntil(int ch)
		{
			_pushedBack = false;
			StringBuilder sb = new StringBuilder();
			int c = _peekc == NEED_CHAR ? Read() : _peekc;
			_peekc = NEED_CHAR;
			while (c >= 0 && c != ch)
			{
				sb.Append((char)c);
				c = Read();
			}
			sval = sb.ToString();
			return ttype = c < 0 ? TT_EOF : ch;
		}

		private int Read()
		{
			return _reader.Read();
		}

		private byte CharType(int c)
		{
			return c < 256 ? _ctype[c] : CT_ALPHA;
		}

		public int NextToken()
		{
			if (_pushedBack)
			{
				_pushedBack = false;
				return ttype;
			}
			sval = null;

			int c = _peekc;
			if (c < 0)
				c = NEED_CHAR;
			if (c == NEED_CHAR)
			{
				c = Read();
				if (c < 0)
					return ttype = TT_EOF;
			}
			ttype = c;
			_peekc = NEED_CHAR;

			byte ct = CharType(c);
			while ((ct & CT_WHITESPACE) != 0)
			{
				c = Read();
				if (c < 0)
					return ttype = TT_EOF;
				ct = CharType(c);
			}

			if ((ct & CT_DIGIT) != 0)
			{
				bool neg = false;
				if (c == '-')
				{
					c = Read();
					if (c != '.' && (c < '0' || c > '9'))
					{
						_peekc = c;
						return ttype = '-';
					}
					neg = true;
				}
				double v = 0;
				int decexp = 0;
				int seendot = 0;
				while (true)
				{
					if (c == '.' && seendot == 0)
						seendot = 1;
					else if ('0' <= c && c <= '9')
					{
						v = v * 10 + (c - '0');
						decexp += seendot;
					}
					else
						break;
					c = Read();
				}
				_peekc = c;
				if (decexp != 0)
					v = v / Math.Pow(10, decexp);
				nval = neg ? -v : v;
				return ttype = TT_NUMBER;
			}

			if ((ct & CT_ALPHA) != 0)
			{
				StringBuilder sb = new StringBuilder();
				do
				{
					sb.Append((char)c);
					c = Read();
					ct = c < 0 ? CT_WHITESPACE : CharType(c);
				} while ((ct & (CT_ALPHA | CT_DIGIT)) != 0);
				_peekc = c;
				sval = sb.ToString();
				return ttype = TT_WORD;
			}

			if ((ct & CT_QUOTE) != 0)
			{
				ttype = c;
				StringBuilder sb = new StringBuilder();
				int d = Read();
				while (d >= 0 && d != ttype && d != '\n' && d != '\r')
				{
					if (d == '\\')
					{
						c = Read();
						int first = c;
						if (c >= '0' && c <= '7')
						{
							c = c - '0';
							int c2 = Read();
							if ('0' <= c2 && c2 <= '7')
							{
								c = (c << 3) + (c2 - '0');
								c2 = Read();
								if ('0' <= c2 && c2 <= '7' && first <= '3')
								{
									c = (c << 3) + (c2 - '0');
									d = Read();
								}
								else
									d = c2;
							}
							else
								d = c2;
						}
						else
						{
							switch (c)
							{
								case 'a': c = 0x7; break;
								case 'b': c = '\b'; break;
								case 'f': c = 0xC; break;
								case 'n': c = '\n'; break;
								case 'r': c = '\r'; break;
								case 't': c = '\t'; break;
								case 'v': c = 0xB; break;
							}
							d = Read();
						}
					}
					else
					{
						c = d;
						d = Read();
					}
					if (c >= 0)
						sb.Append((char)c);
				}
				// The closing quote is consumed; an end of line or of input ends the text as well.
				_peekc = (d == ttype) ? NEED_CHAR : d;
				sval = sb.ToString();
				return ttype;
			}

			if ((ct & CT_COMMENT) != 0)
			{
				while ((c = Read()) != '\n' && c != '\r' && c >= 0)
					;
				_peekc = c;
				return NextToken();
			}

			return ttype = c;
		}
	}
}
