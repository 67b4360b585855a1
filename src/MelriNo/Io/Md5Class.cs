using System;
using System.IO;
using System.Security.Cryptography;

namespace MelriNo.Io
{
	/// <summary>
	/// MD5 digest over strings whose characters are taken as 8 bit values.
	/// </summary>
	public class Md5Class
	{
		/// <summary>
		/// Collects the bytes passed to UpdateString8 until Reset. Final hashes them but leaves
		/// them in place, so a later Final also covers the earlier bytes.
		/// </summary>
		private MemoryStream data = new MemoryStream();
		private string codedValue = string.Empty;

		/// <summary>
		/// the digest as lower case hexadecimal text, available after Final()
		/// </summary>
		public string CodedValue
		{
			get { return codedValue; }
		}

		public void Reset()
		{
			data.SetLength(0);
			codedValue = string.Empty;
		}

		public void UpdateString8(string value)
		{
			// Only the low 8 bits of each char are kept, so characters above 255 lose their high
			// byte before hashing.
			foreach (char c in value)
				data.WriteByte((byte)c);
		}

		public void Final()
		{
			using (MD5 md5 = MD5.Create())
			{
				// BitConverter gives text like "9E-10-..."; with the dashes removed and
				// lower-cased, the 16 digest bytes become 32 hex characters.
				codedValue = BitConverter.ToString(md5.ComputeHash(data.ToArray())).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
