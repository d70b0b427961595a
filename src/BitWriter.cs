/*
 * Packs values into 32-bit words, least significant bit first, and sends them through a
 * SteamNetworkWriter. Every Write method ends in WriteBits, which fills a 64-bit scratch buffer
 * and moves it into words each time 32 bits are collected. The higher-level writers choose the bit
 * widths and the sign or length prefixes for positions, rotations, deltas, input and message
 * lists. A caller writes fields in order, then calls WriteToNetworkWriter or WriteToUInt32; both
 * flush the partial word and call Reset, so the instance and its word list can be reused. A reader
 * must consume the same widths in the same order.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BitWriter
{
    /// <summary>
    /// Backing store kept across Reset; slots from an earlier message that lie before the list's
    /// end are overwritten, not cleared.
    /// </summary>
    public List<uint> words;
    /// <summary>
    /// When set, WriteToNetworkWriter sends no word count, so the receiver must already know how
    /// many words to read.
    /// </summary>
    public bool fixedSize;
    private bool needRecount = true;
    /// <summary>
    /// Count of completed words, and the slot the next flush goes to.
    /// </summary>
    public int wordIndex;
    private ulong buffer;
    /// <summary>
    /// Bits already placed in buffer, from 0 to 32.
    /// </summary>
    private int scratch_bits;

    public BitWriter()
    {
        words = new List<uint>();
        wordIndex = 0;
        buffer = 0;
        scratch_bits = 0;
    }

    /// <summary>
    /// Stores the low 32 bits of buffer at wordIndex. It appends while the list has no slot there
    /// and overwrites an existing slot otherwise. It then starts an empty word.
    /// </summary>
    private void AddBuffer()
    {
        if (needRecount && words.Count <= wordIndex)
        {
            words.Add((uint)buffer);
        }
        else
        {
            words[wordIndex] = (uint)buffer;
        }

        wordIndex++;
        buffer = 0;
        scratch_bits = 0;
    }

    /// <summary>
    /// Flushes even when scratch_bits is 0, so a buffer that is empty or was just flushed still
    /// adds a word to the count.
    /// </summary>
    private void FinishBitWriter()
    {
        AddBuffer();
    }

    /// <summary>
    /// In the variable-size form, a packed word count comes first, then the words; in the fixed
    /// form, only the words are sent.
    /// </summary>
    public void WriteToNetworkWriter(SteamNetworkWriter nw)
    {
        FinishBitWriter();
        if (!fixedSize)
        {
            nw.WritePackedUInt32((uint)wordIndex);
            for (int i = 0; i < wordIndex; i++)
            {
                nw.Write(words[i]);
            }
        }
        else
        {
            for (int j = 0; j < wordIndex; j++)
            {
                nw.Write(words[j]);
            }
        }

        Reset();
    }

    /// <summary>
    /// Reset only rewinds the counters, so words[0] still holds the flushed value when it is read.
    /// Only the first word is returned, so bits written past 32 are lost here.
    /// </summary>
    public uint WriteToUInt32()
    {
        FinishBitWriter();
        Reset();
        return words[0];
    }

    public void Reset()
    {
        wordIndex = 0;
        buffer = 0;
        scratch_bits = 0;
        needRecount = true;
    }

    public void Write(bool value)
    {
        WriteBits(1, value ? 1u : 0u);
    }

    public void Write(SteamNetId netId)
    {
        // Only the low 4 bits of netId.Value are kept, so ids 0 to 15 round-trip.
        WriteBits(4, netId.Value);
    }

    /// <summary>
    /// Appends the low bitCount bits of value, splitting them across a word boundary when needed.
    /// Example: with scratch_bits 28 and bitCount 8, count is 4, so the low 4 bits fill bits 28 to
    /// 31. The value is then shifted right by 4, the word is flushed, and the remaining 4 bits
    /// start at bit 0.
    /// </summary>
    public void WriteBits(int bitCount, uint value)
    {
        int count = Math.Min(32 - scratch_bits, bitCount);
        buffer |= (value & ((1uL << count) - 1)) << scratch_bits;
        scratch_bits += count;
        if (count < bitCount)
        {
            value >>= count;
            AddBuffer();
            count = bitCount - count;
            buffer |= (value & ((1u << count) - 1)) << scratch_bits;
            scratch_bits += count;
        }

        // A full word is flushed at once, so the next call always starts with room in buffer.
        if (scratch_bits >= 32)
        {
            AddBuffer();
        }
    }

    /// <summary>
    /// Writes a sign bit, then the magnitude in bitCount bits, for bitCount + 1 bits in all.
    /// Example: -5 with bitCount 4 gives a 1, then 0101.
    /// </summary>
    public void WriteBits(int bitCount, int value)
    {
        if (value < 0)
        {
            Write(value: true);
            WriteBits(bitCount, (uint)(value * -1));
        }
        else
        {
            Write(value: false);
            WriteBits(bitCount, (uint)value);
        }
    }

    /// <summary>
    /// Each entry is written as a 1 flag and its distance below sourceValue in countBits; a 0 ends
    /// the list. Example: sourceValue 1000 and entry 995 write 1, then 5 in 8 bits.
    /// </summary>
    public void WriteList(int countBits, List<uint> list, uint sourceValue)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Write(value: true);
            WriteBits(countBits, sourceValue - list[i]);
        }

        Write(value: false);
    }

    public void WriteVelocity(float value)
    {
        // The value is sent in hundredths and clamped to ±1023, then written as a sign plus 10
        // bits. Example: 1.5 becomes 150.
        int num = (int)(Math.Round(value, 2) * 100.0);
        WriteBits(10, Mathf.Clamp(num, -1023, 1023));
    }

    /// <summary>
    /// Each axis is sent in hundredths as a signed value: x uses 17 magnitude bits, y uses 14 and z
    /// uses 16, each after a sign bit. Magnitudes past those widths keep only their low bits.
    /// </summary>
    public void WriteWorldBasedPosition(ref Vector3 value)
    {
        int value2 = (int)(Math.Round(value.x, 2) * 100.0);
        int value3 = (int)(Math.Round(value.y, 2) * 100.0);
        int value4 = (int)(Math.Round(value.z, 2) * 100.0);
        WriteBits(17, value2);
        WriteBits(14, value3);
        WriteBits(16, value4);
    }

    /// <summary>
    /// Same hundredths encoding with narrower fields: 11, 7 and 11 magnitude bits, each after a
    /// sign bit.
    /// </summary>
    public void WriteHideoutBasedPosition(ref Vector3 value)
    {
        int value2 = (int)(Math.Round(value.x, 2) * 100.0);
        int value3 = (int)(Math.Round(value.y, 2) * 100.0);
        int value4 = (int)(Math.Round(value.z, 2) * 100.0);
        WriteBits(11, value2);
        WriteBits(7, value3);
        WriteBits(11, value4);
    }

    /// <summary>
    /// Rounds to a whole number and keeps its low 9 bits, which holds 0 to 511; no sign bit is
    /// written.
    /// </summary>
    public void WriteHideoutRotationY(float value)
    {
        int value2 = (int)Math.Round(value, 0);
        WriteBits(9, (uint)value2);
    }

    /// <summary>
    /// Each angle is rounded to a whole number and stored unsigned in its low 9 bits, 27 bits in
    /// total.
    /// </summary>
    public void WriteWorldBasedRotation(ref Vector3 rotation)
    {
        int value = (int)Math.Round(rotation.x, 0);
        int value2 = (int)Math.Round(rotation.y, 0);
        int value3 = (int)Math.Round(rotation.z, 0);
        WriteBits(9, (uint)value);
        WriteBits(9, (uint)value2);
        WriteBits(9, (uint)value3);
    }

    /// <summary>
    /// Each axis takes two bits in write order: 0,0 for zero, 0,1 for positive and 1,1 for
    /// negative. Only the sign of the axis is kept.
    /// </summary>
    public void WriteInput(ref Vector2 input)
    {
        if (input.x == 0f)
        {
            Write(value: false);
            Write(value: false);
        }
        else if (input.x > 0f)
        {
            Write(value: false);
            Write(value: true);
        }
        else
        {
            Write(value: true);
            Write(value: true);
        }

        if (input.y == 0f)
        {
            Write(value: false);
            Write(value: false);
        }
        else if (input.y > 0f)
        {
            Write(value: false);
            Write(value: true);
        }
        else
        {
            Write(value: true);
            Write(value: true);
        }
    }

    /// <summary>
    /// Variable-length hundredths. Zero costs one 0 bit. Up to ±63 writes 1,0, a sign and 6 bits (9
    /// bits in all). Up to ±16383 writes 1,1, a sign and 14 bits (17 in all). Example: 0.25 becomes
    /// 25, written as 1,0,0 and then 25. Larger values write nothing and only log.
    /// </summary>
    public void WriteDelta(float value)
    {
        int num = (int)(Math.Round(value, 2) * 100.0);
        if (num == 0)
        {
            Write(value: false);
        }
        else if (num >= -63 && num <= 63)
        {
            Write(value: true);
            Write(value: false);
            // The sign bit is taken from value rather than num. Both agree here because num is not
            // zero.
            if (value < 0f)
            {
                Write(value: true);
                WriteBits(6, (uint)(num * -1));
            }
            else
            {
                Write(value: false);
                WriteBits(6, (uint)num);
            }
        }
        else if (num >= -16383 && num <= 16383)
        {
            Write(value: true);
            Write(value: true);
            if (value < 0f)
            {
                Write(value: true);
                WriteBits(14, (uint)(num * -1));
            }
            else
            {
                Write(value: false);
                WriteBits(14, (uint)num);
            }
        }
        else if (LogFilter.logError)
        {
            UnityEngine.Debug.LogError("Writter deltaPos outOufRange: " + value);
        }
    }

    /// <summary>
    /// The value is truncated toward zero, then placed in three tiers. Up to ±3 writes 0, a sign
    /// and 2 bits. Up to ±31 writes 1,0, a sign and 5 bits. Up to ±511 writes 1,1, a sign and 9
    /// bits. Example: -0.5 truncates to 0, so it writes 0, then a sign bit of 1, then 0 in 2 bits.
    /// </summary>
    public void WriteDeltaRotation(float value)
    {
        int num = (int)value;
        if (num >= -3 && num <= 3)
        {
            Write(value: false);
            if (value < 0f)
            {
                Write(value: true);
                WriteBits(2, (uint)(num * -1));
            }
            else
            {
                Write(value: false);
                WriteBits(2, (uint)num);
            }
        }
        else if (num >= -31 && num <= 31)
        {
            Write(value: true);
            Write(value: false);
            if (value < 0f)
            {
                Write(value: true);
                WriteBits(5, (uint)(num * -1));
            }
            else
            {
                Write(value: false);
                WriteBits(5, (uint)num);
            }
        }
        else if (num >= -511 && num <= 511)
        {
            Write(value: true);
            Write(value: true);
            if (value < 0f)
            {
                Write(value: true);
                WriteBits(9, (uint)(num * -1));
            }
            else
            {
                Write(value: false);
                WriteBits(9, (uint)num);
            }
        }
        else if (LogFilter.logError)
        {
            UnityEngine.Debug.LogError("Writter deltaRotation outOufRange: " + value);
        }
    }

    public void WriteMessage<T>(T msg) where T : Steamworks.IMsgData
    {
        msg.Serialize(this);
    }

    /// <summary>
    /// The count prefix uses arrayLengthBits, so length must fit that width. Only the first length
    /// elements are serialized.
    /// </summary>
    public void WriteMessages<T>(int arrayLengthBits, int length, T[] msgs) where T : Steamworks.IMsgData
    {
        WriteBits(arrayLengthBits, (uint)length);
        for (int i = 0; i < length; i++)
        {
            msgs[i].Serialize(this);
        }
    }

    public void WriteMessages<T>(int countBits, int count, List<T> msgs) where T : Steamworks.IMsgData, new()
    {
        WriteBits(countBits, (uint)count);
        for (int i = 0; i < count; i++)
        {
            msgs[i].Serialize(this);
        }
    }

    /// <summary>
    /// Writes no count. Each message is preceded by a 1 flag, and a final 0 marks the end.
    /// </summary>
    public void WriteMessages<T>(int count, List<T> msgs) where T : Steamworks.IMsgData, new()
    {
        for (int i = 0; i < count; i++)
        {
            Write(true);
            msgs[i].Serialize(this);
        }
        Write(false);
    }
}
