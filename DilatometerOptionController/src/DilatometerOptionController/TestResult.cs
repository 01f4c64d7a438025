using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DilatometerOptionController
{
    /// <summary>
    /// Stand-in class for test results until a Dilatometer Error Evaluator is available.
    /// Every record for FileIO should hold one of these so it can record errors.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    internal class TestResult
    {
        /// <summary>
        /// Creates a new test result.
        /// </summary>
        /// <param name="disposition"> Pass or fail.</param>
        /// <param name="message">Human readable message to explain what test this result is for and why
        /// it was passed or failed (possibly with the expected and measured values.</param>
        public TestResult(Disposition disposition, string message)
        {
            // This form leaves measured and expected null, and Json.NET still writes them as null
            // entries.
            this.disposition = disposition;
            this.message = message;
        }

        /// <summary>
        /// Creates a new test result that also contains the expected and measured values for a
        /// determination of pass/fail.  The assumption is that measured should equal expected.
        /// </summary>
        /// <param name="disposition"> Pass or fail.</param>
        /// <param name="message">Human readable message to explain what test this result is for and why
        /// it was passed or failed (possibly with the expected and measured values.</param>
        /// <param name="measured">Value that was measured, expected to equal the ideal.</param>
        /// <param name="expected">Ideal value for a measurement.</param>
        public TestResult(Disposition disposition, string message, string measured, string expected)
        {
            // Both values are kept as strings, so any formatting of numbers is up to the caller.
            this.disposition = disposition;
            this.message = message;
            this.measured = measured;
            this.expected = expected;
        }

        /// <summary>
        /// Written as the enum member's name rather than its number.
        /// </summary>
        [JsonProperty("disposition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Disposition disposition { get; private set; }

        /// <summary>
        /// JsonProperty lets Json.NET assign these through their private setters when reading.
        /// </summary>
        [JsonProperty("message")]
        public string message { get; private set; }

        [JsonProperty("measured")]
        public string measured { get; private set; }

        [JsonProperty("expected")]
        public string expected { get; private set; }
    }
}
