// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass. There is no Java here: the calls are only kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AndroidJavaClass
	{
		public readonly string className;
		public readonly List<string> calledMethods = new List<string>();

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			calledMethods.Add(methodName);
		}
	}
}
