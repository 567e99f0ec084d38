// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass. There is no Java here: the calls do nothing.
namespace UnityEngine
{
	public partial class AndroidJavaClass
	{
		public AndroidJavaClass(string className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}
	}
}
