/*
 * Checks that a three-slot buffer's cursor wraps to slot 0 after three adds and still points at
 * the first item.
 */
using Xunit;

public class CircularBufferTests
{
    class Sample { public int value; }

    [Fact]
    public void AddWrapsTheCursorAndPrevIndexStepsBackAcrossTheStart()
    {
        var buffer = new CircularBuffer<Sample>(3);
        var first = new Sample { value = 1 };
        buffer.Add(first);
        buffer.Add(new Sample { value = 2 });
        buffer.Add(new Sample { value = 3 });

        Assert.Equal(0, buffer.actualIndex);
        Assert.Same(first, buffer.GetActualItem());
        int index = 0;
        // Stepping back from slot 0 wraps to slot 2, which holds the third item.
        buffer.GetPrevIndex(ref index);
        Assert.Equal(2, index);
        Assert.Equal(3, buffer.buffer[index].value);
    }
}
