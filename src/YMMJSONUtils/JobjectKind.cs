/*
 * Six-member enum of JSON value kinds, Object (0) through Null (5).
 */
namespace YMMJSONUtils {
	public enum JObjectKind {
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null
	}
}
