// Stand-in for the HOTween tweening library (namespace Holoville.HOTween). The game names the namespace in
// a using line and calls nothing in it; a namespace exists only through a type, hence this one.
namespace Holoville.HOTween
{
    /// <summary>Holds the namespace open; nothing uses it.</summary>
    internal static class NamespaceHolder
    {
    }
}
