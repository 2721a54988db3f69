/*
 * Shrinks angles, floats and 2D vectors into smaller integers for sending over the network, and
 * restores them, using XNA's packed vector types. Each Pack method has a Read method that reverses
 * it, with some precision lost. The bitfield pair works like a stack on one int: values come out
 * in the reverse order they went in.
 */
using System;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace RalvaVel.Core.Network
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Maps an angle in radians to one of 256 steps of 2π/256; a negative angle is first raised
        /// by a full turn, so -π/2 becomes 3π/2 and packs to 192.
        /// </summary>
        public static byte PackRotation(float f)
        {
            if (f < 0)
                f += (float)Math.PI * 2;

            return (byte)(f * 256 / ((float)Math.PI * 2));
        }

        public static float ReadPackedRotation(byte b)
        {
            // Reverses PackRotation to the lower edge of the step, so 128 gives π.
            return b * ((float)Math.PI * 2) / 256;
        }

        public static ushort PackFloatToHalfSingle(float f)
        {
            HalfSingle hs = new HalfSingle(f);
            return hs.PackedValue;
        }

        public static float ReadHalfSingle(ushort value)
        {
            HalfSingle hs = new HalfSingle();
            hs.PackedValue = value;
            return hs.ToSingle();
        }

        public static byte PackFloatToAlpha8(float f)
        {
            Alpha8 a = new Alpha8(f);
            return a.PackedValue;
        }

        public static float ReadAlpha8(byte b)
        {
            Alpha8 a = new Alpha8();
            a.PackedValue = b;
            return a.ToAlpha();
        }

        public static uint PackVector2(Microsoft.Xna.Framework.Vector2 v)
        {
            HalfVector2 hs = new HalfVector2(v);
            return hs.PackedValue;
        }

        public static Microsoft.Xna.Framework.Vector2 ReadPackedVector2(uint value)
        {
            HalfVector2 hs = new HalfVector2();
            hs.PackedValue = value;
            return hs.ToVector2();
        }

        /// <summary>
        /// Shifts existing bits left to make room, then ORs the value into the low bits; the value
        /// must fit in bitCount bits or it overlaps the bits already stored.
        /// </summary>
        public static void AddToBitfield(ref int bitfield, int bitCount, int value)
        {
            //Add space for this value
            bitfield = bitfield << bitCount;

            //Input bits
            bitfield = bitfield | value;
        }

        /// <summary>
        /// Masks off the low bitCount bits and shifts them out. Adding 3 in 2 bits and then 5 in 3
        /// bits gives 29; reading 3 bits returns 5 and leaves 3, and reading 2 bits then returns 3.
        /// </summary>
        public static int ReadFromBitfield(ref int bitfield, int bitCount)
        {
            //Read the bits
            int value = bitfield & ((1 << bitCount) - 1);

            //Remove the bits
            bitfield = bitfield >> bitCount;

            return value;
        }
    }
}
