/*
 * Two enums listing integer widths UInt64 to Int8, then floats.
 */
namespace YMMJSONUtils {
	public enum IntegerSize {
		UInt64,
		Int64,
		UInt32, 
		Int32,
		UInt16,
		Int16,
		UInt8, 
		Int8,
	}
	public enum FloatSize {
		Double,
		Single,
	}
}
