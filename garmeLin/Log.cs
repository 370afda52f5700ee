using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace garmeLin
{
	/// <summary>
	/// Static helpers wrap messages in Unity rich-text tags and send them to the console. Each
	/// public method carries Conditional("APP_DEBUG"), so calls to it are dropped at compile time
	/// unless the calling code defines that symbol.
	/// </summary>
	public sealed class Log
	{
		/// <summary>
		/// Used by the overloads that take no color argument; ToHtmlStringRGB turns cyan into
		/// "00FFFF".
		/// </summary>
		private static Color defColor = Color.cyan;
		private const string LogColorFormat = "<color=#{0}>{1}</color>";
		private const string LogColorBFormat = "<color=#{0}><b>{1}</b></color>";
		private const string LogColorCFormat = "<color=#{0}><size={1}>{2}</size></color>";
		/// <summary>
		/// IC compares against this threshold and prints a message only when its level is at least
		/// this value, so the default of 0 lets every non-negative level through.
		/// </summary>
		static int LogLevel = 0;
		[Conditional("APP_DEBUG")]
		public static void I(object message, int loglevel = 0)
		{
			IC(message, loglevel);
		}

		[Conditional("APP_DEBUG")]
		public static void IColor(object message, Color color, int loglevel = 0)
		{
			IC(string.Format(LogColorFormat, LogMessageColor(color), message), loglevel);
		}

		[Conditional("APP_DEBUG")]
		public static void IColor(object message, int loglevel = 0)
		{
			IC(string.Format(LogColorFormat, LogMessageColor(defColor), message), loglevel);
		}
		[Conditional("APP_DEBUG")]
		public static void IColor(object message, string strcolor, int loglevel = 0)
		{
			// strcolor goes into the tag unchanged after the '#', so it must be hex digits with no
			// leading '#', such as "FF0000".
			IC(string.Format(LogColorFormat, strcolor, message), loglevel);
		}

		[Conditional("APP_DEBUG")]
		public static void W(object message)
		{
			// Warnings go straight to Debug.LogWarning and skip IC, so LogLevel does not filter
			// them.
			Debug.LogWarning(message);
		}

		[Conditional("APP_DEBUG")]
		public static void IColorB(object message, Color color, int loglevel = 0)
		{
			IC(string.Format(LogColorBFormat, LogMessageColor(color), message), loglevel);
		}
		[Conditional("APP_DEBUG")]
		public static void IColorB(object message, int loglevel = 0)
		{
			IC(string.Format(LogColorBFormat, LogMessageColor(defColor), message), loglevel);
		}

		/// <summary>
		/// Setting the level to 2 hides messages sent with levels 0 and 1 until it is lowered
		/// again.
		/// </summary>
		[Conditional("APP_DEBUG")]
		public static void SetLogLevel(int logLevel)
		{
			LogLevel = logLevel;
		}

		[Conditional("APP_DEBUG")]
		public static void ICatching(object message, int loglevel = 0)
		{
			// Prints in fixed green text at size 13.
			IC(string.Format(LogColorCFormat, "00FF00", 13, message), loglevel);
		}

		static void IC(object message, int loglevel = 0)
		{
			if (loglevel >= LogLevel)
				Debug.Log(message);
		}


		[Conditional("APP_DEBUG")]
		public static void IClass<T>(T content)
		{
			IC(ClassMessage<T>(content));
		}

		static string ClassMessage<T>(T content)
		{
			string result = string.Empty;
			// The header uses typeof(T), so it shows the static type inferred at the call site,
			// not the runtime type of content.
			result += string.Format("<color=#4EC9B0><size=12>Class: {0}</size></color>", typeof(T).Name) + "\n";
			result += "{\n";
			// GetFields and GetProperties with no flags return public instance and static members
			// only.
			var fields = typeof(T).GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				// Each field becomes a line like "int count = 5;", with the type and the name each
				// colored.
				result += "      " + TypeEx.GetTypeColorStr(fields[i].FieldType) + " " + fields[i].Name.FormatColorHtml("FFFFFF") + " = " + fields[i].GetValue(content) + ";\n";
			}
			var propertys = typeof(T).GetProperties();
			for (int i = 0; i < propertys.Length; i++)
			{
				// Each property is shown as a block whose body holds the getter's current result.
				result += "      " + TypeEx.GetTypeColorStr(propertys[i].PropertyType) + " " + propertys[i].Name.FormatColorHtml("FFFFFF") + "\n      { \n         <color=#569CD6>return</color> = " + propertys[i].GetValue(content, null) + ";\n      }\n";
			}
			result += "}\n";
			return result;
		}

		private static string LogMessageColor(Color color)
		{
			// Gives six hex digits with no '#' and no alpha, matching the '#'-prefixed formats
			// above.
			return ColorUtility.ToHtmlStringRGB(color);
		}
	}

	public static class TypeEx
	{
		public static string GetTypeColorStr(Type type)
		{
			#region base type in = blue 
			// Enums are checked first, so they get their own color before the switch on Name.
			if (type.BaseType == typeof(System.Enum))
			{
				return string.Format("<color=#B8D7A3>{0}</color>", type.Name);
			}

			string value = "";

			switch (type.Name)
			{
				case "Single":
					value = string.Format("<color=#569CD6>float</color>");
					break;

				case "Boolean":
					value = string.Format("<color=#569CD6>bool</color>");
					break;
				case "Int32":
					value = string.Format("<color=#569CD6>int</color>");
					break;
				case "UInt32":
					value = string.Format("<color=#569CD6>uint</color>");
					break;

				case "Int64":
					value = string.Format("<color=#569CD6>long</color>");
					break;
				case "UInt64":
					value = string.Format("<color=#569CD6>ulong</color>");
					break;

				case "Byte":
				case "SByte":
				case "Int16":
				case "UInt16":
				case "Double":
				case "String":
					// Lowercases the CLR name, so "Double" shows as "double" and "String" as
					// "string".
					value = string.Format("<color=#569CD6>{0}</color>", type.Name.ToLower());
					break;
			#endregion
				default:
					// Any other type, including arrays and generics, shows its Name in the class
					// color.
					value = string.Format("<color=#4EC9B0>{0}</color>", type.Name);
					break;
			}
			return value;
		}

		public static string FormatColorHtml(this string str, string HtmlColor)
		{
			// Returns, for example, "<color=#FFFFFF>name</color>"; HtmlColor is given without '#'.
			return string.Format("<color=#{0}>{1}</color>", HtmlColor, str);
		}
	}
}
