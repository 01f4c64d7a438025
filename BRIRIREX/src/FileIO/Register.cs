/*
 * Maps the columns of comma-separated rows onto named entries and back again. InitRegister must
 * run first. It takes the header line and a JSON array of entries, can first create one entry per
 * header column, and fills the shared entry list and name index. SetData then copies each incoming
 * row's fields into entries by input column. GetValue and SetValue read or change entries by
 * internal name. GetHeader and GetData emit, in list order, only the entries that have an output
 * name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace FileIO
{
	public interface IRowRegister : FileIO.Interfaces.IRegister
	{
		void InitRegister (string header, JArray jsonCfg, bool initForPassthrough);
		void SetData (string dataLine);
		string GetData ();
		string GetHeader ();
	}

	public class RegisterException : Exception
	{
		public RegisterException (string message) : base(message) {
		}
	}

	public class RegisterKeyNotFoundException : Exception
	{
		public RegisterKeyNotFoundException(string message) : base(message) {
		}
	}

	public class RowRegister : IRowRegister
	{
		/// <summary>
		/// Maps an internal name to its position in outputBuffer; a later entry with the same name
		/// replaces the earlier one.
		/// </summary>
		Dictionary<string, int> internalNameDict = new Dictionary<string, int> ();
		/// <summary>
		/// Holds every entry in order, and this order fixes the output column order.
		/// </summary>
		List<RowData> outputBuffer = new List<RowData> ();
		string[] headerItems;
		string[] inputData;

		public class RowData
		{
			public RowData()
			{
				// -1 means no input column, so SetData leaves this entry's value untouched.
				InIndex = -1;
			}

			[JsonProperty("name")]
			public string Name { get; set; }

			[JsonProperty("in")]
			public string InName { get; set; }
			public int   InIndex { get; set; }

			[JsonProperty("out")]
			public string OutName { get; set; }
				
			public string Value { get; set; }
		}

		public void InitRegister(string header, JArray jsonCfg, bool initForPassthrough)
		{
			//we will store index to out data for faster access later in GetData()
			headerItems = header.Split(',');
			Dictionary<string, int> headerItemDict = new Dictionary<string, int>();

			// use the whole header file by default
			if (initForPassthrough)
				for (int i = 0, count = headerItems.Length; i < count; i++) {
					string inName = headerItems [i];
					string internalName = GenerateName (inName);
					RowData rd = new RowData ();
					rd.InName = inName;
					rd.OutName = inName;
					rd.Name = internalName;
					outputBuffer.Add (rd);
					// Links a header name to its entry's slot so that a config entry with the same
					// in name can replace it; with duplicate header names the last one wins.
					headerItemDict [rd.InName] = outputBuffer.Count - 1;
				}

			// extend or make adjustments to whole header configuration
			for (int i = 0; i < jsonCfg.Count; i++) {
				try {
					// Each config entry either replaces the passthrough entry with the same in
					// name or is added at the end.
					RowData rd = JsonConvert.DeserializeObject<RowData> (jsonCfg [i].ToString ());
					// we are allowing the replacement of a header item's functionality.
					if (initForPassthrough && rd.InName != null && headerItemDict.ContainsKey (rd.InName))
						outputBuffer [headerItemDict [rd.InName]] = rd;
					else {
						outputBuffer.Add (rd);

						// Finds the header position of the in name, with the last match winning; a
						// non-empty in name that is missing from the header makes the later
						// InIndex lookup throw KeyNotFoundException.
						if (rd.InName != null)
							for (int j = headerItems.Length, k = 0; k < j; k++)
								if (headerItems [k] == rd.InName)
									headerItemDict [rd.InName] = k;
					}
				} catch (Exception ) {
					// Any failure while converting an entry is reported as RegisterException.
					throw new RegisterException("Error while attempting to register row data items.");
				}
			}

			// build name lookup dictionary 
			for (int i = 0; i < outputBuffer.Count; i++)
				internalNameDict[outputBuffer[i].Name] = i;

			// build input header to output lookup
			foreach (RowData item in outputBuffer)
				if (!String.IsNullOrEmpty(item.InName))
					item.InIndex = headerItemDict [item.InName];
		}

		public bool KeyExists(string key)
		{
			return internalNameDict.ContainsKey(key);
		}

		public void SetValue (string internalName, string value)
		{
			if (internalNameDict.ContainsKey(internalName))
				outputBuffer [internalNameDict [internalName]].Value = value;
			else
					throw new KeyNotFoundException();
		}

		/// <summary>
		/// Unknown names throw KeyNotFoundException; an entry that was never set returns null.
		/// </summary>
		public string GetValue (string internalName)
		{
			string rtn = "";
			if (internalNameDict.ContainsKey(internalName))
				rtn = outputBuffer [internalNameDict [internalName]].Value;
			else
				throw new KeyNotFoundException();
			return rtn;
		}

		public void SetData (string dataLine)
		{
			inputData = dataLine.Split (',');
			int inIndex;

			foreach (RowData item in outputBuffer)
			{
				inIndex = item.InIndex;
				// Entries whose column lies past the end of a short row keep their previous value.
				if (inIndex >= 0 && inIndex < inputData.Length)
					item.Value = inputData [inIndex];
			}
		}

		/// <summary>
		/// Example: entries with output names and values x=1, one entry without an output name, and
		/// y=2 give "1,2"; an unset value gives an empty field.
		/// </summary>
		public string GetData()
		{
			bool first = true;
			string line="";

			foreach (RowData item in outputBuffer)
			{
				// Only used data values are populated.
				if (!String.IsNullOrEmpty(item.OutName))
				{
					if (!first)
						line += ",";
					else
						first = false;
					line += item.Value;
				}
				// unused name has no output column
				else
				{
				}
			}
			return line;
		}
		
		public string GetHeader()
		{
			bool first = true;
			string line="";
			
			foreach (RowData item in outputBuffer)
			{
				// Only used data values are populated.
				if (!String.IsNullOrEmpty(item.OutName))
				{
					if (!first)
						line+=",";
					else
						first = false;
					line += item.OutName;
				}
			}
			return line;
		}
		/// <summary>
		/// Example: "Time Stamp (sec)" is lowercased, cut at '(' to "time stamp ", trimmed,
		/// prefixed and underscored to "_time_stamp", and then stripped of any remaining non-word
		/// characters.
		/// </summary>
		private string GenerateName(string seedName)
		{
			string rtn = seedName.ToLower ();
			int idx = rtn.IndexOf ('(');
			if (idx >= 0)
				rtn = rtn.Substring (0, idx);
			rtn = rtn.Trim ();
			rtn = "_" + rtn.Replace (" ", "_");
			System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9_]");
			rtn = rgx.Replace (rtn, "");
			return rtn;
		}
	}
}
