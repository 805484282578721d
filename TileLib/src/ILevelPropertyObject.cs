/*
 * Contract for objects that take a LevelObjectProperties set.
 */
namespace TileLib
{
    public interface ILevelPropertyObject
    {
        void SetProperties(LevelObjectProperties properties);
    }
}
