/*
 * Lists whether an option takes no value, an optional value, or a required value.
 */
namespace Mono.Options {
    public enum OptionValueType {
		None,
		Optional,
		Required,
	}
}
