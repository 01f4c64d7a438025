/*
 * JSON holder for the column name and step used to interpolate a baseline.
 */
using Newtonsoft.Json;

namespace DilGui.Model.DataContainers
{
	/// <summary>
	/// Baseline interpolation parameters, exchanged as json.
	/// </summary>
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class BaselineInterpolationParamsContainer : BaseContainer
    {
		/// <summary>
		/// These are plain public fields, but the JsonProperty attribute still includes them under
		/// opt-in serialization.
		/// </summary>
		[JsonProperty("Interpolation Column Name")]
		public string InterpolationColumnName;

		[JsonProperty("Interpolation Increment")]
        public double InterpolationIncrement;
    }
}
