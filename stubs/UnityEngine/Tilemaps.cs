// Stand-in for UnityEngine.Tilemaps: the game only imports the namespace, so it holds no public type.
namespace UnityEngine.Tilemaps
{
    class Tilemap { }
}
