/*
 * Loads the filter configuration from a JSON file with params and outputs sections. It then
 * validates each output and derives missing global settings from the outputs' time ranges. A
 * failure to read or parse the file surfaces as a ConfigurationException.
 */
using GenericFilter.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GenericFilter
{
	public class ConfigurationException : System.Exception
	{
		public ConfigurationException(string message)
			: base(message)
		{ }
	}

	public class Configuration : IConfiguration
	{
		public const double DEFAULT_OUTPUT_INTERVAL_SECS = 5.0;

		[JsonProperty("params")]
		public GlobalParams Params { get; set; }

		[JsonProperty("outputs")]
		public List<Output> Outputs { get; set; }

		public Configuration() { }

		public Configuration(string configFile)
		{
			ParseConfigurationFile(configFile);
			ValidateAndSetDerivedDefaults();
		}

		private void ParseConfigurationFile(string configFile)
		{
			try
			{
				var sr = new System.IO.StreamReader(configFile);
				var all = sr.ReadToEnd();
				sr.Close();
				var tempDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(all);

				// The top level is read as a dictionary first. Each section, a JSON object, is
				// turned back into text and deserialized into its typed class. A missing key
				// throws, and the catch below rewraps it.
				Params = JsonConvert.DeserializeObject<GlobalParams>(tempDict["params"].ToString());
				Outputs = JsonConvert.DeserializeObject<List<Output>>(tempDict["outputs"].ToString());
			}
			catch (System.Exception ex)
			{
				throw new ConfigurationException("Error Deserializing Configuration File: " + ex.Message);
			}
		}

		private void ValidateAndSetDerivedDefaults()
		{
			double maxTimeRange;
			double minTimeRange;
			// Outputs must be handled first. Their defaulted time ranges give the min and max that
			// the global defaults depend on.
			HandleOutputParams(out minTimeRange, out maxTimeRange);
			HandleGlobalParams(maxTimeRange, minTimeRange);
		}

		private void HandleOutputParams(out double minTimeRange, out double maxTimeRange)
		{
			minTimeRange = System.Double.MaxValue;
			maxTimeRange = System.Double.MinValue;

			foreach (var o in Outputs)
			{
				if (string.IsNullOrEmpty(o.Out))
				{
					throw new ConfigurationException("Invalid output in configuration file: does not possess \"out\" field.");
				}
				if (string.IsNullOrEmpty(o.In))
				{
					o.In = o.Out;
				}
				if (string.IsNullOrEmpty(o.Filter))
				{
					throw new ConfigurationException("Invalid output in configuration file: does not possess \"filter\" field.");
				}
				//set timerange default here, if not set, to output interval.

				if (o.TimeRange == null)
				{
					// An output without a time_range takes the output interval, which is 5 seconds
					// when params leaves it unset.
					o.TimeRange = Params.OutputIntervalSeconds;
				}
				//set max and min times here for calculations

				if (o.TimeRange < minTimeRange && o.TimeRange != null)
					minTimeRange = System.Convert.ToDouble(o.TimeRange);
				if (o.TimeRange > maxTimeRange && o.TimeRange != null)
					maxTimeRange = System.Convert.ToDouble(o.TimeRange);
			}
		}
		private void HandleGlobalParams(double maxTimeRange, double minTimeRange)
		{
			// Example: outputs with time ranges 2 and 10 give TimePad 5, so the check passes,
			// RowBufferSize 30 and MaxInputGap 1.
			if (Params.TimePad == null)
			{
				Params.TimePad = maxTimeRange/2;
			}

			// Each output's half-window must fit inside the pad, meaning TimePad must be at least
			// half the largest time range.
			if (2*Params.TimePad < maxTimeRange)
				throw new ConfigurationException("Invalid parameter in configuration file: 2 * time_pad is less than the largest time_range in the outputs section");

			if (Params.RowBufferSize == null)
			{
				// Convert.ToInt32 rounds to the nearest integer with ties to even. For example, a
				// pad of 2.25 gives 13.5, which is stored as 14.
				Params.RowBufferSize = System.Convert.ToInt32(Params.TimePad*6);
			}

			if (Params.MaxInputGap == null)
			{
				Params.MaxInputGap = .5 * minTimeRange;
			}
		}
	}
}
