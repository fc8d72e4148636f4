namespace NSHTMLToRTFConverter
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    using SautinSoft;

    /// <summary>
    /// Sample converter that uses HtmlToRtf .NET
    /// </summary>
    public class HTMLToRTFConverter
	{
		// Usually, "Predefined ANSI" encoding works good, but
		// it has issues at some properties like Unicode text support.
		// UseENCODED = true: is alternative method that can store
		// > Unicode characters like Russian, Chinese etc.
		public bool UseENCODED { get; set; }

        /// <summary>
        /// Initializes a new instance of the HTMLToRTFConverter class.
        /// </summary>
		public HTMLToRTFConverter()
		{
			this.UseENCODED = true;
		}

		public string ConvertHtmlToRtf(string inputString)
		{
			
			string rtfString;

			try
			{
				SautinSoft.HtmlToRtf h = new SautinSoft.HtmlToRtf();
				h.PreserveFontSize = true;

				h.SetSerial("YOUR-SERIAL-NUMBER");

				// Text before the first "<html" is dropped; a match at index 0 or no match leaves
				// the input as it is.
				int startHtml = inputString.IndexOf("<html");
				if (startHtml > 0)
				{
					inputString = inputString.Substring(startHtml);
				}

				// Supplementary characters are swapped for ASCII tokens before conversion and
				// restored in the RTF afterwards.
				if(UseENCODED)
					inputString = ConvertUtfToENCODED(inputString);
				
				if (h.OpenHtml(inputString))
				{					
					string rtfdd = h.ToRtf();

					if(UseENCODED)
						rtfdd = ConvertENCODEDToRtf(rtfdd);
					rtfString = rtfdd;
				}
				else
				{
					rtfString = string.Empty;
				}
			}
			catch (System.Exception)
			{
				rtfString = string.Empty;
			}

			return rtfString;
		}

		private string ConvertENCODEDToRtf(string input)
		{
			string pattern = @"&ENCODEDx[0-9a-fA-F]{1,6};";
			Regex r = new Regex(pattern);
			Match m = r.Match(input);
			// Create a UTF-32 encoding.
			UTF32Encoding utf32 = new UTF32Encoding();
			byte[] get4bytes = new byte[4];
			while (m.Success) {
				// Substring(9) skips the "&ENCODEDx" prefix, leaving the hex digits before the
				// semicolon.
				int unicode = int.Parse(m.Value.Substring(9).TrimEnd(';'), System.Globalization.NumberStyles.HexNumber);
				// Splits the code point into little-endian bytes, the layout UTF32Encoding
				// decodes; for example 0x1F600 gives 00 F6 01 00.
				get4bytes[0] = (byte)(unicode & 0xFF);
				get4bytes[1] = (byte)((unicode >> 8) & 0xFF);
				get4bytes[2] = (byte)((unicode >> 16) & 0xFF);
				get4bytes[3] = (byte)((unicode >> 24) & 0xFF);
				string uc_word = utf32.GetString(get4bytes);
				// RTF \u takes signed 16-bit UTF-16 units, each followed by one fallback '?'.
				string replace_word = string.Empty;
				foreach (char unit in uc_word)
					replace_word += string.Format("\\u{0}?", (short)unit);
				// Replace changes every occurrence of the same token at once, and the match is
				// rerun on the new string, so the loop ends once no token remains.
				input = input.Replace(m.Value, replace_word);
				m = r.Match(input);
			}
			return input;
		}

		private string ConvertUtfToENCODED(string input)
		{
			StringBuilder output = new StringBuilder();
			UTF32Encoding utf32 = new UTF32Encoding();
			byte[] get4bytes = new byte[4];
			
			for (int i = 0; i < input.Length; i++)
			{
				// The character 'c' may be an ordinary character U+0000 through
				// U+D7FF and U+E000 through U+FFFF, or a high-surrogate code unit
				// (in the range U+D800 through U+DBFF), or a low-surrogate code
				// unit (in the range U+DC00 through U+DFFF).
				char c = input[i];
				// Check for surrogate.
				if (c >= 0xD800 && c <= 0xDFFF) {
					// Are we at the end of the buffer?
					if (input.Length == i + 1)
					{
						// A surrogate in the last position has no partner to pair with, so it
						// becomes '?' and the scan stops.
						output.Append('?');
						break;
					}
					// Write the INT32 little-endian Unicode scalar value of the UTF-32 character value at position index
					// to sequence of four bytes in an array starting at position 0.
					utf32.GetBytes(input, i, 2, get4bytes, 0);
					int unicode;
					// Rebuilds the little-endian code point from the four bytes that GetBytes
					// wrote.
					unicode = get4bytes[0] + (get4bytes[1] << 8) + (get4bytes[2] << 16) + (get4bytes[3] << 24);

					// Transform unicode to ENCODED form.
					output.AppendFormat("&ENCODEDx{0:x};", unicode);

					// Skip the second code unit of the pair.
					i += 1;
				}
				else
				{
					output.Append(c);
				}
			}
			return output.ToString();
		}

	}
}
