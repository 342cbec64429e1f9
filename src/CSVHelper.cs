/*
 * Turns comma-separated text into a list of rows, each a list of field strings, and writes such a
 * table back out. ReadCSVCache and ReadCSVFile differ only in where the bytes come from. Both
 * decode them as UTF-8 and parse with the same rule as ReadCSVString. Fields are split on every
 * comma with no quoting, and the header row stays in the result as row 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Base
{
    public class CSVHelper
	{
        /// <summary>
        /// Gets bytes from Core.ScriptImpl.ReadScriptFile and parses them without first checking
        /// for empty content.
        /// </summary>
        public static List<List<string>> ReadCSVCache(string fileName)
        {
            var dataBytes = Core.ScriptImpl.ReadScriptFile(fileName);
			string content = Encoding.UTF8.GetString(dataBytes);

			List<List<string>> mCSV = new List<List<string>>();
			string[] arrayLine = content.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			int columnCount = 0;
			for (int i = 0; i < arrayLine.Length; ++i)
			{
				List<string> list = new List<string>();
				string[] arraydata = arrayLine[i].Split(',');
				// The first line fixes the expected field count, and any later line with a
				// different count is dropped. For "a,b\n1,2\n" the trailing empty line splits into
				// one field and is skipped, leaving two rows.
				if (i == 0)
				{
					columnCount = arraydata.Length;
				}
				for (int j = 0; j < arraydata.Length; ++j)
				{
					list.Add(arraydata[j]);
				}
				if (list.Count == columnCount)
					mCSV.Add(list);
			}


			return mCSV;
        }

		public static List<List<string>> ReadCSVFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return null;

			byte[] dataBytes = null;
			// Polls isDone in an empty loop, so the calling thread is blocked until the load
			// finishes.
			WWW www = new WWW(fileName);
			do
			{

			} while (www.isDone == false);
			dataBytes = (byte[])www.bytes.Clone();
			www.Dispose();
			www = null;
			return ReadCSVString(Encoding.UTF8.GetString(dataBytes));
		}

        public static List<List<string>> ReadCSVString(string content)
        {
            if (string.IsNullOrEmpty(content)) return null;

            

			List<List<string>> mCSV = new List<List<string>>();
			string[] arrayLine = content.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			int columnCount = 0;
			for (int i = 0; i < arrayLine.Length; ++i)
			{
				List<string> list = new List<string>();
				string[] arraydata = arrayLine[i].Split(',');
				if (i == 0)
				{
					columnCount = arraydata.Length;
				}
				for (int j = 0; j < arraydata.Length; ++j)
				{
					list.Add(arraydata[j]);
				}
				if (list.Count == columnCount)
					mCSV.Add(list);
			}


			return mCSV;
		}

		public static void WriteCSV(List<List<string>> table, string filePath)
		{
			// Nothing is written for a null or empty table or an empty path.
			if (table == null || table.Count == 0 || string.IsNullOrEmpty(filePath))
				return;

			FileInfo fileInfo = new FileInfo(filePath);
			if (!fileInfo.Directory.Exists)
			{
				fileInfo.Directory.Create();
			}

			// FileMode.Create replaces any existing file. Fields are joined with commas as given,
			// so a comma or line break inside a field changes the row shape when the file is read
			// back.
			FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
			StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.UTF8);

			for (int i = 0; i < table.Count; ++i)
			{
				var row = table[i];
				string line = "";
				for (int j = 0; j < row.Count; ++j)
				{
					line += row[j];
					if (j < row.Count - 1)
						line += ",";
				}
				streamWriter.WriteLine(line);
			}

			streamWriter.Close();
			fileStream.Close();
		}
    }
}
