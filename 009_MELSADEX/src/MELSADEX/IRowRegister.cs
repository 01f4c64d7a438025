using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MELSADEX
{
    /// <summary>
    /// Interface implemented by the data row register, which initializes itself from a reference data line already
    /// read and hye numrically indexed my column index. Values can be Set/Get by index.
    /// </summary>
    public interface IRowRegister : Interfaces.IRegister
    {
		/// <summary>
		/// Initialize settings from configuration read from the config file, including building the value register
		/// from the column data.
		/// </summary>
		/// <param name="jsonCfg">Json register settings read from config file. Opaque string.</param>
		void InitRegister(string header, JArray jsonCfg, bool initForPassthrough);


        /// <summary>
        /// Sets the operating data line which keys values by column index. This implementation MUST match in other implementation.
        /// </summary>
        /// <param name="dataLine">Single tab-delimited data line.</param>
        void SetData(string dataLine);
		
		/// <summary>
		/// Gets the data line with current values from the register.
		/// </summary>
		string GetData();

        /// <summary>
        /// Gets the header with column numeric indices.
        /// </summary>
        string GetHeader();
	}
}
