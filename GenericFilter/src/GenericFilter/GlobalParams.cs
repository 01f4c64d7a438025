/*
 * Holds the global settings read from the params section of the configuration, each mapped from a
 * snake_case JSON key.
 */
using GenericFilter.Interfaces;
using Newtonsoft.Json;

namespace GenericFilter
{
	public class GlobalParams : IGlobalParams
	{
		[JsonProperty("row_buffer_size")]
		public int? RowBufferSize { get; set; }

		[JsonProperty("output_interval_sec")]
		public double OutputIntervalSeconds { get; set; }

		[JsonProperty("time_pad")]
		public double? TimePad { get; set; }

		[JsonProperty("param_section_passthrough")]
		public bool ParamSectionPassthrough { get; set; }

		[JsonProperty("init_for_passthrough")]
		public bool InitForPassthrough { get; set; }

		[JsonProperty("max_input_gap")]
		public double? MaxInputGap { get; set; }
		
		[JsonProperty("timestamp_name")]
		public string TimeStampColName { get; set; }

		[JsonProperty("comment_name")]

		public string CommentColName { get; set; }

		/// <summary>
		/// Newtonsoft runs this constructor before setting the keys present, so these values are
		/// the defaults. Configuration fills in the null ones later from the output time ranges.
		/// </summary>
		public GlobalParams()
		{
			RowBufferSize = null;
			OutputIntervalSeconds = 5.0;
			TimePad = null;
			ParamSectionPassthrough = true;
			InitForPassthrough = false;
			MaxInputGap = null;
			TimeStampColName = null;
			CommentColName = null;
		}
	}
}
