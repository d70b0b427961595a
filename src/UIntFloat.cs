/*
 * Overlays float, uint, double and ulong at one offset, so reading another field reinterprets the
 * raw bits.
 */
using System.Runtime.InteropServices;
[StructLayout(LayoutKind.Explicit)]
public struct UIntFloat
{
    [FieldOffset(0)]
    public float floatValue;
    /// <summary>
    /// uint shares the float's four bytes, giving its exact bit pattern.
    /// </summary>
    [FieldOffset(0)]
    public uint intValue;
    [FieldOffset(0)]
    public double doubleValue;
    [FieldOffset(0)]
    public ulong longValue;
}
