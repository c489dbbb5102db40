// Stand-in for the editor helper that shows a label icon on an object in Unity's Scene view. There is no
// Scene view here, so nothing is drawn.
using UnityEngine;

public static class IconManager
{
    public static void AssignLabel(GameObject gameObject)
    {
    }
}
