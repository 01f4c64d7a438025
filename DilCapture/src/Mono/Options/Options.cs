/*
 * Defines whether an option takes no value, an optional value or a required one, plus a
 * two-argument option callback type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace Mono.Options
{
    public enum OptionValueType
    {
        None = 0, 
        Optional = 1, 
        Required = 2
    }

    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);
}
