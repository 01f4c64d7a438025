using Newtonsoft.Json.Linq;

namespace MELSADEX.Interfaces
{
	public interface IGlobalRegister : IRegister
	{
		/// <summary>
		/// Initialize the register.
		/// </summary>
		/// <param name="jsonCfg">Json config, a string that will parse to an array of registers to create.</param>
		void InitRegister (JArray jsonCfg);

        /// <summary>
        /// Transformer checks this first, so unknown param keys are never set.
        /// </summary>
        bool InKeyExists(string inKey);

        void SetInValue(string inKey, string value);
	}

}
