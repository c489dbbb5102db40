/// <summary>
/// A Singleton that belongs to one scene and is not kept across scene loads.
/// </summary>
public class SingletonTemporary<T> : Singleton<T> where T : UnityEngine.MonoBehaviour
{
	protected override bool Persistent { get { return false; } }
}
