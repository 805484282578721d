/*
 * Declares shared enums for facing direction and level layer kinds, plus interfaces for objects
 * that can take a name and objects that can be triggered.
 */
using PixelEngine;

namespace Ascent
{
    enum EFacingDirection
    {
        Right,
        Left,
        Forward
    }
    public enum ELayerType
    {
        Decoration,
        Platform,
        Climbable,
        Water,
        Deadly,
        Trigger
    }

    public interface INamedObject
    {
        void SetName(string name);
    }

    public interface ITriggerableObject
    {
        void Trigger();
    }
}
