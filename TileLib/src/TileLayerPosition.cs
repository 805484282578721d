/*
 * Value type with four public integer fields: X, Y, TX, TY.
 */
using PixelEngine;
using System.Xml.Serialization;

namespace TileLib
{
    public struct TileLayerPosition
    {
        public int X;
        public int Y;
        public int TX;
        public int TY;
    }
}
