// Stand-in for the Unity engine (UnityEngine): the engine's enums and attributes that the project uses.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum RuntimePlatform
	{
		Android = 11
	}

	public enum SystemLanguage
	{
		English = 10
	}

	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum FontStyle
	{
	}

	// Fields the editor would save with the scene; the player wires them like public fields.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
