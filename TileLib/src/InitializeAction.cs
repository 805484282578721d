/*
 * Delegate taking a locatable object and its level instance, returning one.
 */
using PixelEngine;
using System.Xml.Serialization;

namespace TileLib
{
    public delegate Pix2DLocatableObject InitializeAction(Pix2DLocatableObject obj, LevelObjectInstance levelObject);
}
