using System;

namespace LORVINEX
{
	/// <summary>
	/// One condition of an achievement. A struct, so a fresh array's elements can be written at once.
	/// With param set, only notifies whose data value for param equals valString count.
	/// </summary>
	[Serializable]
	public struct AchievementCondition
	{
		public NotifyType notify;
		public AchievementCondType type;
		public int count;
		public string param;
		public string valString;
	}
}
