using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilGui.Model.DataContainers
{
	/// <summary>
	/// A mirrorred class for the CalcCellConstData power file in Dilatometer Library.
	/// Mirrored for the ease of bridging with the web service.
	/// </summary>
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class CalcCellConstContainer : BaseContainer
	{
		/// <summary>
		/// Two measure regions, each with its own reference table and cell calibration version.
		/// Fields ending in 1 belong together, as do those ending in 2.
		/// </summary>
		[JsonProperty("Measure Region 1 ID")]
		public string MeasureRegion1Path { get; set; }

		[JsonProperty("Reference Table 1 ID")]
		public string ReferenceData1Path { get; set; }

		/// <summary>
		/// Keys are matched literally, so "Cell Calibration Verion 1" must stay exactly as written.
		/// </summary>
		[JsonProperty("Cell Calibration Verion 1")]
		public string CellCalVersion1Path { get; set; }

		[JsonProperty("Measure Region 2 ID")]
		public string MeasureRegion2Path { get; set; }

		[JsonProperty("Reference Table 2 ID")]
		public string ReferenceData2Path { get; set; }

		[JsonProperty("Cell Calibration Verion 2")]
		public string CellCalVersion2Path { get; set; }

		[JsonProperty("Low Temperature")]
		public double LowTemperature { get; set; }

		[JsonProperty("High Temperature")]
		public double HighTemperature { get; set; }
	}
}
