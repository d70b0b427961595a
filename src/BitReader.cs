/*
 * Unpacks values from a list of 32-bit words, least significant bit first, keeping up to 64 bits
 * in a scratch buffer and pulling in the next word only when a read needs more bits than remain.
 * Words are loaded from a network reader, after which Reset rewinds to the first word. Every typed
 * reader then consumes bits through ReadBits, so fields must be read in exactly the order and
 * widths they were written. Signed values use a leading sign bit (set means negative) followed by
 * a magnitude, and many floats are whole hundredths.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using log4net.Util;
using UnityEngine;

public class BitReader
{
    public int wordCount;
    public List<uint> words = new List<uint>();

    public BitReader()
    {
        this.wordCount = 0;
        this.scratch_bits = BitReader.wordLength;
        this.word_index = 0;
    }

    public BitReader(uint word)
    {
        this.wordCount = 0;
        this.scratch_bits = BitReader.wordLength;
        this.word_index = 0;
        this.words.Add(word);
        this.Reset();
    }

    private void ChooseNextWord()
    {
        this.word_index++;
        // The new word is shifted above the bits still unread, so a read can span two words: with
        // 5 bits left and a 9-bit read, the low 5 come from the old word and the next 4 from the
        // new one, leaving 28.
        this.scratch |= (ulong)this.words[this.word_index] << this.scratch_bits;
        this.scratch_bits += BitReader.wordLength;
    }

    public void Reset()
    {
        this.wordCount = 0;
        this.word_index = 0;
        this.scratch_bits = BitReader.wordLength;
        // The list must hold at least one word, since words[0] is read directly.
        this.scratch = this.words[this.word_index];
    }

    public uint ReadBits(int count)
    {
        uint result = 0U;
        // Only one word is fetched per call, so count must be at most 32.
        if (this.scratch_bits < count)
        {
            this.ChooseNextWord();
        }
        // The mask is built as a long, so count = 32 still works because 1L << 32 does not
        // overflow.
        result = (uint)((long)this.scratch & (1L << count) - 1L);
        this.scratch >>= count;
        this.scratch_bits -= count;
        return result;
    }

    public bool ReadBool()
    {
        return 1U == this.ReadBits(1);
    }

    public SteamNetId ReadNetId()
    {
        return new SteamNetId(this.ReadBits(4));
    }

    public int ReadInt(int count)
    {
        int sign = (!this.ReadBool()) ? 1 : -1;
        return (int)this.ReadBits(count) * sign;
    }

    public float ReadVelocity()
    {
        int sign = (!this.ReadBool()) ? 1 : -1;  
        // A sign bit and 10 bits of hundredths give a range of -10.23 to 10.23.
        return (this.ReadBits(10) / 100f) * sign;
    }

    public void ReadList(int count, List<uint> list, uint sourceValue)
    {
        if(list.Count != 0)
        {
            list.Clear();
        }
        // A set flag bit comes before each element and a clear bit ends the list; each stored
        // value is sourceValue minus the offset that was read.
        while (this.ReadBool())
        {
            list.Add(sourceValue - this.ReadBits(count));
        }
    }

    public void ReadInput(ref Vector2 input)
    {
        int sign = (!this.ReadBool()) ? 1 : -1;
        input.x = this.ReadBits(1) * sign;
        sign = (!this.ReadBool()) ? 1 : -1;
        // Each axis comes out as -1, 0 or 1.
        input.y = this.ReadBits(1) * sign;
    }

    public void ReadWorldBasedPosition(ref Vector3 pos)
    {

        int sign = (!this.ReadBool()) ? 1 : -1;
        // In hundredths, x reaches 1310.71, y 163.83 and z 655.35, each with its own sign bit.
        pos.x = (this.ReadBits(17) / 100f) * sign;

        sign = (!this.ReadBool()) ? 1 : -1;
        pos.y = (this.ReadBits(14) / 100f) * sign;

        sign = (!this.ReadBool()) ? 1 : -1;
        pos.z = (this.ReadBits(16) / 100f) * sign;
    }

    public void ReadWorldBasedRotation(ref Vector3 rot)
    {
        // Unsigned whole numbers from 0 to 511, with no sign bit.
        rot.x = (this.ReadBits(9));
        rot.y = (this.ReadBits(9));
        rot.z = (this.ReadBits(9));
    }

    public float ReadHideoutRotationY()
    {
        return this.ReadBits(9);
    }

    public void ReadHideoutBasedPosition(ref Vector3 pos)
    {
        int sign = (!this.ReadBool()) ? 1 : -1;
        // x and z reach 20.47 and y reaches 1.27.
        pos.x = (this.ReadBits(11) / 100f) * sign;

        sign = (!this.ReadBool()) ? 1 : -1;
        pos.y = (this.ReadBits(7) / 100f) * sign;

        sign = (!this.ReadBool()) ? 1 : -1;
        pos.z = (this.ReadBits(11) / 100f) * sign;
    }

    public float ReadDelta()
    {
        // A clear first bit means no change. Otherwise a second bit picks a 6-bit magnitude (up to
        // 0.63) or a 14-bit one (up to 163.83).
        if(!this.ReadBool())
        {
            return 0;
        }
        if(!this.ReadBool())
        {
            int sign = (!this.ReadBool()) ? 1 : -1;
            return (this.ReadBits(6) / 100f) * sign;
        }

        {
            int sign = (!this.ReadBool()) ? 1 : -1;
            return (this.ReadBits(14) / 100f) * sign;
        }
    }

    public float ReadDeltaRotation()
    {
        // Unlike ReadDelta, a clear first bit still carries a value: a sign and 2 bits (up to 3).
        // The other branches read 5 bits (up to 31) or 9 bits (up to 511).
        if (!this.ReadBool())
        {
            int sign = (!this.ReadBool()) ? 1 : -1;
            return this.ReadBits(2) * sign;
        }
        if (!this.ReadBool())
        {
            int sign = (!this.ReadBool()) ? 1 : -1;
            return this.ReadBits(5) * sign;
        }

        {
            int sign = (!this.ReadBool()) ? 1 : -1;
            return this.ReadBits(9) * sign;
        }
    }

    public void ReadNetworkWriter(SteamNetworkReader nr)
    {
        // Existing entries are overwritten and missing ones appended; entries past the count that
        // was read are kept.
        this.wordCount = (int)nr.ReadPackedUInt32();
        for (int i = 0; i < this.wordCount; i++)
        {
            if (i >= this.words.Count)
            {
                this.words.Add(nr.ReadUInt32());
                continue;
            }
            this.words[i] = nr.ReadUInt32();
        }
        this.Reset();
    }

    /// <summary>
    /// Works like ReadNetworkWriter, but the caller supplies the word count instead of it being
    /// read from the stream.
    /// </summary>
    public void ReadFixedNetworkWriter(SteamNetworkReader nr, int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (i >= this.words.Count)
            {
                this.words.Add(nr.ReadUInt32());
                continue;
            }
            this.words[i] = nr.ReadUInt32();
        }
        this.Reset();
    }

    public void ReadMessage<T>(ref T msg) where T : IMsgData
    {
        msg.Deserialize(this);
    }

    public T[] ReadMessages<T>(int arrayLengthBits, T[] array) where T : IMsgData
    {
        uint lenght = this.ReadBits(arrayLengthBits);
        // The array is replaced whenever its length differs from the length read; its elements are
        // then deserialized in place, in order.
        if (array == null || array.Length != (int)lenght)
        {
            array = new T[(int)lenght];
        }
        for (int i = 0; i < (int)lenght; i++)
        {
            array[i].Deserialize(this);
        }
        return array;
    }

    public T[] ReadMessages<T>(int arrayLengthBits, T[] array, out int length) where T : IMsgData
    {
        length = (int)this.ReadBits(arrayLengthBits);
        // The array is reused if it is long enough. Elements past length keep their old contents,
        // so callers must rely on the out length.
        if (array == null || array.Length < length)
        {
            array = new T[length];
        }
        for (int i = 0; i < length; i++)
        {
            array[i].Deserialize(this);
        }
        return array;
    }
    public List<T> ReadMessages<T>(int countBits, List<T> list, out int count) where T : IMsgData, new()
    {
        // The list grows with new T as needed but never shrinks; count tells how many leading
        // entries are current.
        count = (int)this.ReadBits(countBits);
        if (list == null)
        {
            list = new List<T>();
        }
        for (int i = 0; i < count; i++)
        {
            if(i >= list.Count)
            {
                list.Add(new T());
            }
            list[i].Deserialize(this);
        }
        return list;
    }
    public List<T> ReadMessages<T>(List<T> list, out int count) where T : IMsgData, new()
    {
        // The list is cleared first; each set bit then announces one more message, and count ends
        // as the number read.
        if (list == null)
        {
            list = new List<T>();
        }else
        if (list.Count != 0)
        {
            list.Clear();
        }
        count = 0;

        while (this.ReadBool())
        {
            list.Add(new T());
            list[count++].Deserialize(this);
        }

        return list;
    }

    /// <summary>
    /// Unread bits, with the next bit to read in the lowest position.
    /// </summary>
    private ulong scratch;
    /// <summary>
    /// Index of the word most recently loaded into scratch.
    /// </summary>
    private int word_index;
    /// <summary>
    /// Number of valid bits left in scratch.
    /// </summary>
    private int scratch_bits;
    private const int wordLength = 32;
}
