// Stand-in for the Unity engine (UnityEngine): Debug, written to standard output and kept in PlayerLoop.LogLines.
namespace UnityEngine
{
	public static partial class Debug
	{
		public static void Log(object message)
		{
			PlayerLoop.WriteLog(ToText(message), LogType.Log);
		}

		public static void LogWarning(object message)
		{
			PlayerLoop.WriteLog(ToText(message), LogType.Warning);
		}

		public static void LogError(object message)
		{
			PlayerLoop.WriteLog(ToText(message), LogType.Error);
		}

		// The context object (highlighted in the editor) is only named here.
		public static void Log(object message, Object context)
		{
			PlayerLoop.WriteLog(ToText(message) + WithContext(context), LogType.Log);
		}

		public static void LogWarning(object message, Object context)
		{
			PlayerLoop.WriteLog(ToText(message) + WithContext(context), LogType.Warning);
		}

		public static void LogError(object message, Object context)
		{
			PlayerLoop.WriteLog(ToText(message) + WithContext(context), LogType.Error);
		}

		static string WithContext(Object context)
		{
			return context == null ? string.Empty : " (" + context.name + ")";
		}

		static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
