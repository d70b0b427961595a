/*
 * Returns the floatValue that UIntFloat yields once its intValue is set to the given uint.
 */
using Steamworks;

public class FloatConversion
{
	public static float ToSingle(uint value)
	{
		return new UIntFloat
		{
			intValue = value
		}.floatValue;
	}
}
