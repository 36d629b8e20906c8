using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// Checks an Infra transfer file before it is read: sets the Infra version from the FO line,
	/// fills missing sounding ids, dates and (if asked) secondary ids, and drops lines whose code
	/// the version does not know.
	/// </summary>
	public class TransferFileChecker
	{
		/// <summary>
		/// Number of the line being checked (1-based), null outside CheckEverything.
		/// </summary>
		public static int? lineN;
		public static bool EnableDebug = false;

		private SoundingTypeSelector sts;
		private string content;
		private string idPrefix;
		private int idCounter;
		private DateTime date;
		private bool autogenSecondaryId;

		public TransferFileDroppedLineHandler DroppedLines = new TransferFileDroppedLineHandler();

		public TransferFileChecker(SoundingTypeSelector sts, string content, string idPrefix, int idCounterStart, DateTime date, bool autogenSecondaryId)
		{
			this.sts = sts;
			this.content = content;
			this.idPrefix = idPrefix;
			this.idCounter = idCounterStart;
			this.date = date;
			this.autogenSecondaryId = autogenSecondaryId;
		}

		/// <summary>
		/// Returns the checked content, one kept line per line.
		/// </summary>
		public string CheckEverything()
		{
			List<string> lines = new List<string>();
			using (StringReader r = new StringReader(content))
			{
				string line;
				while ((line = r.ReadLine()) != null)
					lines.Add(line);
			}

			sts.InfraTransferMap.CurrentInfraVersion = GetFileVersion(lines);
			List<string> headers = TransferFileDataLink.GetHeaderList(sts.InfraTransferMap.CurrentInfraVersion);

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < lines.Count; i++)
			{
				lineN = i + 1;
				string line = RemoveMultipleWhitespaces(lines[i]);
				string[] arr = line.Split(' ');
				string first = arr[0];

				// Blank lines and "!" comments are left to the reader.
				if (line != "" && !line.StartsWith("!"))
				{
					if (!IsNumeric(first) && !headers.Contains(first))
					{
						DroppedLines.AddLine(line, "Tuntematon rivin tunnus " + first, "Virhe");
						continue;
					}
					if (first == "TT" && FillMissing(ref arr, 3, idPrefix + idCounter))
					{
						idCounter++;
						lines[i] = string.Join(" ", arr);
					}
					if (first == "XY" || first == "YX")
					{
						bool changed = FillMissing(ref arr, 4, date.ToString("ddMMyyyy", CultureInfo.InvariantCulture));
						if (autogenSecondaryId && FillMissing(ref arr, 5, idPrefix + idCounter))
						{
							idCounter++;
							changed = true;
						}
						if (changed)
							lines[i] = string.Join(" ", arr);
					}
				}
				TraceDebugLine("checked: '" + lines[i] + "'");
				sb.AppendLine(lines[i]);
			}
			lineN = null;
			return sb.ToString();
		}

		/// <summary>
		/// The version is the first field of the FO line that names one ("FO 2.3 ..." or
		/// "FO INFRA 2.1"); without one the default version is used.
		/// </summary>
		private static TransferFileDataLink.InfraVersion GetFileVersion(List<string> lines)
		{
			foreach (string line in lines)
			{
				string[] arr = RemoveMultipleWhitespaces(line).Split(' ');
				if (arr[0] != "FO")
					continue;
				for (int i = 1; i < arr.Length; i++)
				{
					try
					{
						return TransferFileDataLink.StringToVersion(arr[i]);
					}
					catch (ArgumentException)
					{
					}
				}
			}
			return TransferFileDataLink.InfraVersion.IMDefault;
		}

		/// <summary>
		/// Puts value in field i when the field is missing or "-".
		/// </summary>
		private static bool FillMissing(ref string[] arr, int i, string value)
		{
			if (i < arr.Length && arr[i] != "-" && arr[i] != "")
				return false;
			if (i >= arr.Length)
			{
				int n = arr.Length;
				Array.Resize(ref arr, i + 1);
				for (int k = n; k < i; k++)
					arr[k] = "-";
			}
			arr[i] = value;
			return true;
		}

		public static void TraceDebugLine(string s)
		{
			if (EnableDebug)
				System.Diagnostics.Trace.WriteLine(s);
		}

		public static string RemoveMultipleWhitespaces(string s)
		{
			return Regex.Replace(s, @"\s+", " ").Trim();
		}

		public static string[] ConvertNumbersToRegionalDecimalSeparator(string[] arr)
		{
			string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			for (int i = 0; i < arr.Length; i++)
			{
				if (IsNumeric(arr[i]))
					arr[i] = arr[i].Replace(".", separator);
			}
			return arr;
		}

		/// <summary>
		/// A number with a point or a comma as decimal separator.
		/// </summary>
		public static bool IsNumeric(string s)
		{
			double d;
			return double.TryParse(s.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}
	}
}
