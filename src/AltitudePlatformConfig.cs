/*
 * A Unity asset holding connection settings for a staging server and a production server. Instance
 * loads the asset lazily from Resources and caches it. Every string property reads through
 * ActiveDetails, so changing the server field switches all of them together.
 */
using UnityEngine;

public class AltitudePlatformConfig : ScriptableObject
{
	[System.Serializable]
	public class Details
	{
		public string altitudeURL;
		public string username;
		public string password;
		public string clientID;
		public string clientSecret;
	}

	[System.Serializable]
	public class FBClientConfig
	{
		public string redirectURL;
		public string shareText;
	}

	public Server server;
	public float timeoutInSeconds;

	public Details stagingDetails;
	public Details productionDetails;

	public FBClientConfig fbClientDetails;

	public enum Server
	{
		Staging,
		Production
	}

	private static AltitudePlatformConfig instance = null;
	public static AltitudePlatformConfig Instance
	{
		get
		{
			if( null == instance )
			{
				// Resources.Load returns null when no asset of this name and type exists, so the
				// cache stays empty and the load is retried on the next access.
				instance = Resources.Load<AltitudePlatformConfig>( "AltitudePlatformConfig" );
			}
			return instance;
		}
	}

	public Details ActiveDetails
	{
		get
		{
			// Any value other than Staging, which here can only be Production, selects the
			// production set.
			return (Server.Staging == server) ? stagingDetails : productionDetails;
		}
	}

	public string AltitudeURL
	{
		get
		{
			return this.ActiveDetails.altitudeURL;
		}
	}

	public string Username
	{
		get
		{
			return this.ActiveDetails.username;
		}
	}

	public string Password
	{
		get
		{
			return this.ActiveDetails.password;
		}
	}

	public string ClientID
	{
		get
		{
			return this.ActiveDetails.clientID;
		}
	}

	public string ClientSecret
	{
		get
		{
			return this.ActiveDetails.clientSecret;
		}
	}
}
