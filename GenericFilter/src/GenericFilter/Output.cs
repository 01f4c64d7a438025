/*
 * Describes one configured output: its out column, its in column, its filter name, its time range
 * and its separator.
 */
using Newtonsoft.Json;

namespace GenericFilter
{
	public class Output
	{
		[JsonProperty("out")]
		public string Out { get; set; }
		[JsonProperty("in")]
		public string In { get; set; }
		[JsonProperty("filter")]
		public string Filter { get; set; }
		[JsonProperty("time_range")]
		public double? TimeRange { get; set; }
		[JsonProperty("separator")]
		public string Separator { get; set; }

		/// <summary>
		/// Configuration defaults In to Out and TimeRange to the output interval when they are left
		/// null.
		/// </summary>
		public Output()
		{
			Out = null;
			In = null;
			Filter = null;
			TimeRange = null;
			Separator = ",";
		}
	}
}
