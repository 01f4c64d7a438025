using System.Security.Permissions;

namespace Mono.Options
{
    /// <summary>
    /// Called with an option's key and its value.
    /// </summary>
    public delegate void OptionAction<TKey, TValue> (TKey key, TValue value);

    /// <summary>
    /// Whether the option takes no value, an optional value or a required one.
    /// </summary>
    public enum OptionValueType {
        None, 
        Optional,
        Required,
    }
}
