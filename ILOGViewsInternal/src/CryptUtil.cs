using System;

namespace ILOG.Views.Internal {
	internal sealed class CryptUtil
	{
		/// <summary>
		/// Encrypts message s.t. it can be stored in the registry
		/// </summary>
		/// <param name="message"> to be encrypted</param>
		/// <returns> encrypted string</returns>
		internal static string EncryptKey(string message)
		{
			// Each byte of the UTF-16 text becomes 255 minus its value, written as unpadded
			// lowercase hex and separated by single spaces. For example, 0x41 becomes "be" and
			// 0xFF becomes "0".
			byte[] msg = System.Text.Encoding.Unicode.GetBytes(message);
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = 0; i < msg.Length; i++)
			{
				byte c = msg[i];
				byte encrypted = (byte)(255 - c);
				result.Append(encrypted.ToString("x"));
				result.Append(" ");
			}
			return result.ToString().Trim();
		}
		
		/// <summary>
		/// Decrypts key
		/// </summary>
		/// <param name="key"> the key to be decrypted</param>
		/// <returns> the decrypted key</returns>
		internal static string DecryptKey(string key)
		{
			// Tokens must be exactly one space apart. An empty key gives one empty token, which
			// byte.Parse rejects.
			string[] splittedKey = key.Split(new char[]{' '});
			int cpt = 0;
			byte[] trueKey = new byte[splittedKey.Length];
			foreach (string token in splittedKey)
			{
				trueKey[cpt++] = (byte)(255 - byte.Parse(token, System.Globalization.NumberStyles.HexNumber));
			}
			return System.Text.Encoding.Unicode.GetString(trueKey);
		}
	}
}
