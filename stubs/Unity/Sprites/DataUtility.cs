// Stand-in for the UnityEngine.Sprites namespace, which two files import without using anything from it.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
    }
}
