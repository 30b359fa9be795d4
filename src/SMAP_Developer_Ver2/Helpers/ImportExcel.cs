/*
 * Reads the CSV picked by the user, and lists the UserData keys of a workflow JSON file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace SMAP_Developer_Ver2.Helpers
{
	public class ImportExcel
	{
		public List<string>? SelectAndParseJsonFile(string filePath, out JArray? jsonData, out string? csvFilePath)
		{
			jsonData = null;
			csvFilePath = null;

			var dialog = new OpenFileDialog { Filter = "CSV Files (*.csv)|*.csv" };
			// If the dialog is cancelled, null is returned and both out values stay null.
			if (dialog.ShowDialog() != true) return null;

			csvFilePath = dialog.FileName;
			// A missing UserData, or one that is not an object, gives an empty column list.
			var userData = JObject.Parse(File.ReadAllText(filePath))["UserData"] as JObject ?? new JObject();
			var columns = userData.Properties().Select(p => p.Name).ToList();
			jsonData = new JArray(columns);
			return columns;
		}

		public List<Dictionary<string, string>> ImportExcelCredentials(string csvPath)
		{
			var lines = File.ReadAllLines(csvPath).Where(l => l.Trim().Length > 0).ToList();
			// The first non-blank line is the header. With no such line, lines[0] throws.
			var header = lines[0].Split(',').Select(h => h.Trim()).ToArray();

			return lines.Skip(1).Select(line =>
			{
				var cells = line.Split(',');
				// Short rows are padded with empty strings. For example, header "user,pass" with
				// row "a" gives {user: "a", pass: ""}. A repeated header name makes ToDictionary
				// throw.
				return header.Select((key, i) => (key, value: i < cells.Length ? cells[i].Trim() : ""))
					.ToDictionary(c => c.key, c => c.value);
			}).ToList();
		}
	}
}
