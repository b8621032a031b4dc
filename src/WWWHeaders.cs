using System.Collections;

namespace LORVINEX
{
	public static class WWWHeaders
	{
		/// <summary>
		/// Adds "Authorization: Bearer &lt;token&gt;"; nothing without a token.
		/// </summary>
		public static void AddAccessTokenHeader(Hashtable headers, string accessToken)
		{
			if (headers == null || string.IsNullOrEmpty(accessToken))
			{
				return;
			}
			headers["Authorization"] = "Bearer " + accessToken;
		}
	}
}
