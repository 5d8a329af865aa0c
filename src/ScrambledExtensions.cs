/*
 * Helpers for byte lists and arrays: filling a byte list with a counting sequence, shuffling a
 * list in place, copying an array into a list, writing an int into a four-byte buffer low byte
 * first, and packing or unpacking 4-bit values two per byte. Unpack reverses Pack for even-length
 * input whose values all fit in 4 bits.
 */
using System;
using System.Collections.Generic;

public static class ScrambledExtensions
{
    public static void LinearFill (this List<byte> list, int count)
    {
        // Capacity is set first, so the list must hold no more than count items.
        list.Capacity = count;
        for (int i = 0; i < count; i++)
        {
            // The cast wraps values past 255, so index 256 is stored as 0.
            list.Add((byte)i);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle: a list with zero or one element is left unchanged, and a fresh Random
    /// is created when none is passed.
    /// </summary>
    public static void Shuffle<T>(this List<T> list, Random random = null)
    {
        if (random == null)
        {
            random = new Random();
        }
        
        int i = list.Count;
        while (i > 1)
        {
            i--;
            // Swaps slot i with a random slot in 0..i, so each element can end anywhere.
            int swapIdx = random.Next(i + 1);
            T tmp = list[swapIdx];
            list[swapIdx] = list[i];
            list[i] = tmp;
        }
    }

    public static List<byte> ToList (this byte[] arr)
    {
        int count = arr.Length;
        List<byte> list = new List<byte>();
        list.Capacity = count;
        for (int i = 0; i < count; i++)
        {
            list.Add(arr[i]);
        }
        return list;
    }

    public static void GetBytes(this int value, ref byte[] bytes)
    {
        // Least significant byte goes first, so 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}; bytes
        // must have at least four slots.
        bytes[0] = (byte)(value & 0xFF);
        bytes[1] = (byte)((value >> 8) & 0xFF);
        bytes[2] = (byte)((value >> 16) & 0xFF);
        bytes[3] = (byte)((value >> 24) & 0xFF);
    }

    /// <summary>
    /// Returns null for null input.
    /// </summary>
    public static byte[] Pack(this byte[] bytes)
    {
        if (bytes == null)
        {
            return null;
        }

        int count = bytes.Length;
        int packedCount = (int)Math.Round(count / 2.0f);
        byte[] packed = new byte[packedCount];

        for (int i = 0; i < packedCount; i++)
        {
            int firstIndex = 2 * i;
            int secondIndex = 2 * i + 1;

            byte firstValue = 0;
            byte secondValue = 0;
            
            if (firstIndex < count)
            {
                // The even-index value fills the high nibble and the odd-index value the low
                // nibble, dropping upper bits: {0x1A, 0x2B} packs to 0xAB.
                firstValue = (byte)((bytes[firstIndex] & 0xF) << 4);
            }

            if (secondIndex < count)
            {
                secondValue = (byte)(bytes[secondIndex] & 0xF);
            }

            packed[i] = (byte)(firstValue + secondValue);
        }
       
        return packed;
    }

    public static byte[] Unpack(this byte[] packed)
    {
        int packedCount = packed.Length;
        int unpackedCount = packedCount * 2;
        byte[] bytes = new byte[unpackedCount];
        for (int i = 0; i < packedCount; i++)
        {
            int firstIndex = 2 * i;
            int secondIndex = 2 * i + 1;

            // Each packed byte splits back into two: 0xAB gives {0x0A, 0x0B}, so the output is
            // always twice the input length.
            byte firstValue = (byte)((packed[i] & 0xF0) >> 4);
            byte secondValue = (byte)(packed[i] & 0x0F);
            bytes[firstIndex] = firstValue;
            bytes[secondIndex] = secondValue;
        }
        return bytes;
    }
}
