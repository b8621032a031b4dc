using System;

namespace LORVINEX
{
	[Serializable]
	public class PrizeData
	{
	}
}
