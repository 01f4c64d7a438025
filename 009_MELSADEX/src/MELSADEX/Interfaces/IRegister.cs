namespace MELSADEX.Interfaces
{
	/// <summary>
	/// Interface for data registers accessed by the transform command tree.
	/// </summary>
	public interface IRegister
	{
		/// <summary>
		/// Returns whether the specific key exists in the register.
		/// </summary>
		/// <returns><c>true</c>, if key exists was existed, <c>false</c> otherwise.</returns>
		/// <param name="key">key being querired</param>
		bool KeyExists(string key);
		
		/// <summary>
		/// Get the value of the register under the specified key.
		/// </summary>
		/// <param name="key">Key to the register item.</param>
		string GetValue(string key);
		
		/// <summary>
		/// Sets the value of the register item's value.
		/// </summary>
		/// <param name="key">Key to the register item.</param>
		/// <param name="value">The new string value.</param>
		void SetValue(string key, string value);
	}


    /// <summary>
    /// Interface to be used by commands reading/writing values directly to a data register.
    /// </summary>
    interface IRowRegisterReceiver
    {
        /// <summary>
        /// Register accessed by the implementing command.
        /// </summary>
        /// <value>The register.</value>
        IRegister RRegister { set;}
    }
}
