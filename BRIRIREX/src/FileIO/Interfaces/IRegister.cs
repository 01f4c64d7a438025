/*
 * Declares string key-value access: check a key, read it, write it.
 */
namespace FileIO.Interfaces
{
	public interface IRegister
	{
		bool KeyExists (string key);
		string GetValue (string key);
		void SetValue (string key, string value);
	}
}
