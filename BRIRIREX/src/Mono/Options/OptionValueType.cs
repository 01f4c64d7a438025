/*
 * Three-member enum with explicit values 0 to 2, so None is the default.
 */
namespace Mono.Options
{
  public enum OptionValueType
  {
    None      = 0 ,
    Optional  = 1 ,
    Required  = 2 ,
  }
}
