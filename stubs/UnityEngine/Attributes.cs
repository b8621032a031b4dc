// Stand-in for the Unity engine: inspector attributes and UnityException.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// These constructors drop their argument. Unity's attributes keep it in public fields,
		/// such as min and max here.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : Attribute
	{
		public MultilineAttribute(int lines) { }
	}

	public class UnityException : Exception { }
}
