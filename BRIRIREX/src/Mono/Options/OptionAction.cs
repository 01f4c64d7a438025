/*
 * Declares a generic two-argument callback that receives a key and a value.
 */
namespace Mono.Options
{
  public delegate void OptionAction<TKey, TValue> (TKey key, TValue value) ;
}
