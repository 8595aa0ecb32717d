/*
 * Writes numeric rows to a comma-separated file, with an optional header row, or raw bytes to a
 * file; both table writers build rows through AddFeatures and overwrite the target file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorvomex.Utils
{
	public static class CsvWriter
	{
		public static void Write(List<List<double>> features, List<string> columnNames, string fileName)
		{
			List<string> lines = new List<string>();

			//Add column names. These should not have commas in them.				
			string columns = String.Join(",", columnNames);
			lines.Add(columns);

			//Add features
			lines = AddFeatures(lines, features);

			File.WriteAllLines(fileName, lines);
		}

		public static void Write(List<List<double>> features, string fileName)
		{
			List<string> lines = new List<string>();

			//Add features
			lines = AddFeatures(lines, features);
			File.WriteAllLines(fileName, lines);
		}

		public static List<string> AddFeatures(List<string> lines, List<List<double>> features)
		{
			foreach (var data in features)
			{
				// Each value is rounded to 15 decimals, then cast to decimal so it prints without
				// exponent using a dot separator; NaN, infinity or values beyond decimal range
				// make that cast throw.
				var value = data.Select(x => Math.Round(x, 15)).Select(x => ((decimal)x).ToString(CultureInfo.InvariantCulture)).ToList();
				string row = String.Join(",", value);
				lines.Add(row);
			}

			return lines;
		}

		public static void Write(byte[] image, string fileName)
		{
			File.WriteAllBytes(fileName, image);
		}
	}
}
