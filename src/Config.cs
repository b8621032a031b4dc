namespace LORVINEX
{
	/// <summary>
	/// Build configuration: one of the fixed values Dev and Lantevia, compared by reference.
	/// instance is the configuration this build runs with.
	/// </summary>
	public class Config
	{
		public static readonly Config Dev = new Config();
		public static readonly Config Lantevia = new Config();
		public static Config instance = Dev;

		private Config(){}
	}
}
