// Stand-in for the Unity engine (UnityEngine): the object model.
namespace UnityEngine
{
	public partial class Object
	{
	}

	public partial class Component : Object
	{
	}

	public partial class Behaviour : Component
	{
	}

	public partial class MonoBehaviour : Behaviour
	{
	}

	public sealed partial class GameObject : Object
	{
	}

	public partial class Transform : Component
	{
	}
}
