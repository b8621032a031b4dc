using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ALTMiniJSON;

namespace LORVINEX
{
	//Singleton
	public class AltitudePlatformMgr : MonoBehaviour
	{
		private static AltitudePlatformMgr instance = null;

		public bool showFBConsole =			false;
		public bool connectFbAtStart =		true;
		public bool checkInternetStatus =	true;

		public int heartbeatTimeout =		60;
		public int heartbeatFrequencyInSeconds =10;

		//reference to console to log events and status;
		public UIConsoleWindow altitudeConsole = null;
		public GameObject platformTesterWindow = null;
		public UIGemReward gemRewardWindow = null;
		public UIWorldMap worldMapWindow = null;

		//UI ELEMENTS REFS
		public UILabel userPhoneNumberPrefix =null;
		public UILabel userPhoneNumber = null;
		public UILabel connectErrorMessage = null;

		//Authentication variables
		private string altitudeURL;
		private string username;
		private string password;
		private string client_id;
		private string client_secret;

		public HTTP.Request lastRequest;

		public bool isRealPrize = false;
		public string prizeCode = "-1111";

		//Game Variables
		FBStatus fbStatus = FBStatus.Ready;

		InternetConnectionState icState = InternetConnectionState.FirstRun;
		DateTime timeSinceLastHeartbeat;
		bool hasPendingHeartbeat = false;

		bool platformLoggedIn = false;

		private bool hasPendingRequest = false;

		private bool accessTokenRetrieved = false;
		private bool accessTokenValid =		false;
		private bool hasPendingAccessTokenRequest = false;

		private bool sessionIdRetrieved = false;
		private bool sessionIdBeingRetrieved = false;
		private bool hasPendingSessionIdRequest = false;
		private static string sessionId;
		private HTTP.Request apiRequest = null;

		public bool userPreviouslyRegistered = false;
		public bool userPreviouslyVerified = false;
		public bool userPreviouslySubscribed = false;

		public int bufferedGemsToReward = 0;

		public bool hasMysteryBox = false;

		public static AltitudePlatformMgr Instance{
			get{
				return instance;
			}
		}

		bool validTransaction = false;

		Config c = Config.instance;

		public enum FacebookLoginState{
			Never =			0,
			LoggedOut =		1,
			LoggedIn =		2
		};

		public enum InternetConnectionState{
			FirstRun =		0,
			NotConnected =	1,
			Connected =		2
		};

		public enum AccessTokenState{
			FirstRun =					0,
			AccessTokenValid =			1,
			AccessTokenInvalid =		2,
			AcessTokenBeingRetrieved =	3
		}

		/// <summary>
		/// The last instance to wake becomes Instance. If no AltitudePlatformConfig exists, the URL
		/// and the credentials stay null.
		/// </summary>
		void Awake(){
			instance = this;

			AltitudePlatformConfig apc = AltitudePlatformConfig.Instance;
			if(apc!=null){
				altitudeURL = apc.AltitudeURL;
				username = apc.Username;
				password = apc.Password;
				client_id = apc.ClientID;
				client_secret = apc.ClientSecret;
			}
		}
		
		public void SyncPlayerData()
		{
			apiUpdateUser( GameMgr.GetUDM().GetString("UserMIN", String.Empty) );
		}

		public void CallHeartbeat()
		{
			apiCallHeartbeat( GameMgr.GetUDM().GetString("UserMIN", String.Empty) );
		}
		
		public void showConsole(){
			altitudeConsole.Show();
		}

		public bool hasPendingRequests(){
			return hasPendingRequest;
		}

		public void apiGetAccessToken(){
			hasPendingAccessTokenRequest = true;
			StartCoroutine("getAccessTokenCoroutine");
		}

		IEnumerator getAccessTokenCoroutine(){
			string url = this.altitudeURL+"/oauth2/access_token/";
			
			WWWForm form = new WWWForm ();
			form.AddField("username",username);
			form.AddField("password",password);
			form.AddField("client_id",client_id);
			form.AddField("client_secret",client_secret);
			form.AddField("grant_type","password");

			altitudeConsole.Log( "connecting to: " + url );

			HTTP.Request request = new HTTP.Request ("post", url, form);
			request.Send ();
			
			while (!request.isDone) {
				yield return null;
			}
			
			if (request.response != null) {
				parseAccessToken( request.response.Text );
			}
			// A null response, or one without access_token, leaves the state at
			// AcessTokenBeingRetrieved. Moving it to AccessTokenInvalid here is what ends the
			// polling loop in retrieveAndCheckAccessTokenCoroutine. The state is written before
			// hasPendingAccessTokenRequest is cleared, so a waiter that sees the flag drop reads
			// the final state.
			if( GameMgr.GetUDM().GetInt("AccessTokenState", 0) == (int)AccessTokenState.AcessTokenBeingRetrieved ){
				GameMgr.GetUDM().SetInt("AccessTokenState", (int)AccessTokenState.AccessTokenInvalid);
			}

			hasPendingAccessTokenRequest = false;
		}

		IEnumerator retrieveAndCheckAccessTokenCoroutine(){
			UserDataMgr udm = GameMgr.GetUDM();
			//we need to wait for this call to finish first, then continue once things
			if( udm.GetInt("AccessTokenState", 0) != (int)AccessTokenState.AccessTokenValid){
				//assume that the access token is invalid
				udm.SetInt("AccessTokenState", (int)AccessTokenState.AcessTokenBeingRetrieved);
				//wait it out
				apiGetAccessToken();
				// The loop ends only when parseAccessToken or getAccessTokenCoroutine moves the
				// state off AcessTokenBeingRetrieved. A token already marked valid skips the
				// request entirely.
				while( udm.GetInt("AccessTokenState",0) == (int)AccessTokenState.AcessTokenBeingRetrieved ){
					yield return new WaitForSeconds(3f);
				}
			}
			hasPendingAccessTokenRequest = false;
		}

		IEnumerator retrieveAndCheckSessionIdCoroutine(){
			UserDataMgr udm = GameMgr.GetUDM();
			// This class only ever sets sessionIdRetrieved to true, so once a session id is
			// parsed, every later request reuses it without asking again. retrieveSessionCoroutine
			// clears sessionIdBeingRetrieved whether or not an id came back, and that ends the
			// wait below.
			if( !sessionIdRetrieved ){
				sessionIdBeingRetrieved = true;
				//wait it out
				apiRetrieveSession(  udm.GetString("UserMIN", string.Empty) );
				while( sessionIdBeingRetrieved ){
					yield return new WaitForSeconds(3f);
				}
			}
			hasPendingSessionIdRequest = false;
		}

		#region CallBacks
		void SyncRequestCallback(HTTP.Request request)
		{
			if(request.response == null)
				return;
			// update the gems to reward
			this.bufferedGemsToReward += this.parseGemsToReward(request.response.Text);
			if (bufferedGemsToReward > 0)
			{
				// invoke the UIGemReward.awardGems method
				this.gemRewardWindow.awardGems(bufferedGemsToReward);
			}
		}

		/// <summary>
		/// This callback only revokes: a subscribed reply changes nothing here, while
		/// SubscriptionCheckCallback applies both outcomes.
		/// </summary>
		void HeartbeatCallback(HTTP.Request request)
		{
			if(request.response == null)
				return;
			// check the subscription state
			bool isSubscribed = this.parseUserSubscribed(request.response.Text);
			if(!isSubscribed)
			{
				// revoke subscribed and registered state
				this.setAsSubscribed(false);
				GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 1);
				this.worldMapWindow.CheckShowRegistration();
			}
		}

		void SubscriptionCheckCallback(HTTP.Request request)
		{
			if(request.response == null)
				return;
			// check the subscription state
			bool isSubscribed = this.parseUserSubscribed(request.response.Text);

			this.setAsSubscribed(isSubscribed);

			UIMgr uiMgr = GameMgr.Instance.GetUIMgr ();

			if (!isSubscribed)
			{
				// show subscription failed screen
				uiMgr.ShowUI("UISubscriptionFailed");
			}
			else
			{
				// hide gates
				uiMgr.HideUI("UIGateSubscription_Lantevia");
				// sync player data from server to local
				this.SyncPlayerData();
			}
		}

		void CreateUserCallback(HTTP.Request request)
		{
			parseServerGameData(request.response.Text);
		}

		void RewardCallBack(HTTP.Request request)
		{
			parsePrizeData(request.response.Text);
		}
		#endregion

		#region JSON Parsers
		private void parseServerGameData(string jsonString)
		{
			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("no server game data response found"); return; }
			
			if (dict.ContainsKey( "game_data" ))
			{
				var gameData = (Dictionary<string,object>)dict[ "game_data" ];
				if (gameData.Count > 0)
				{
					Debug.LogError("old data found, syncing from server");
				}
			}
		}

		private int parseGemsToReward(string jsonString)
		{
			int gemsToReward = 0;

			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("no sync response found"); return 0; }

			if (dict.ContainsKey("flags")){
				var flags = (Dictionary<string,object>) dict["flags"];
				if(flags.ContainsKey("hard_currency_awarded")){
					// get gems to reward
					altitudeConsole.Log("gems to reward: " + flags["hard_currency_awarded"]);
					gemsToReward = (int)flags["hard_currency_awarded"];
				}
			}

			return gemsToReward;
		}

		private bool parseUserSubscribed(string jsonString)
		{
			// Defaults to true, so an unparseable response, or one without is_subscribed, counts
			// as subscribed, and the heartbeat never revokes access on a malformed reply.
			bool isSubscribed = true;

			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("no heartbeat response found"); return true; }

			if (dict.ContainsKey("flags")){
				var flags = (Dictionary<string,object>) dict["flags"];
				if(flags.ContainsKey("is_subscribed")){
					// get subscription state
					altitudeConsole.Log("is_subscribed: " + flags["is_subscribed"]);
					isSubscribed = (bool)flags["is_subscribed"];
				}
			}

			return isSubscribed;
		}
		#endregion

		#region CallAPIRequest
		private delegate void RequestCallback(HTTP.Request request);

		/// <summary>
		/// Runs the two prerequisite steps in a fixed order, access token first and session id
		/// second, because the session request sends the stored access token as its bearer header.
		/// Each wait loop yields at least once for 3 seconds, so a request that needs both is
		/// delayed by at least 6 seconds before it is sent. Every exit path, including both early
		/// breaks, clears hasPendingRequest when waitForEnd is true, so a caller that set the flag
		/// is never left pending.
		/// </summary>
		IEnumerator callApiRequest(string url, WWWForm form, string method, RequestCallback callback = null, bool requiresSessionId = true, bool requiresAccessToken = true, bool waitForEnd=true, bool printToConsole = true){
			if(requiresAccessToken){
				hasPendingAccessTokenRequest = true;
				StartCoroutine( retrieveAndCheckAccessTokenCoroutine() );
				while( hasPendingAccessTokenRequest ){
					yield return new WaitForSeconds(3f);
				}
				bool accessTokenValid = GameMgr.GetUDM().GetInt( "AccessTokenState", 0) == (int)AccessTokenState.AccessTokenValid;
				// Without a valid token nothing is sent and the callback never runs, so state that
				// the callback would update stays as it was.
				if( !accessTokenValid ){
					altitudeConsole.LogWarning( "unable to get valid access token" );
					if(waitForEnd){
						hasPendingRequest = false;
					}
					yield break;
				}
			}

			if(requiresSessionId){
				hasPendingSessionIdRequest = true;
				StartCoroutine( retrieveAndCheckSessionIdCoroutine() );
				while( hasPendingSessionIdRequest ){
					yield return new WaitForSeconds(3f);
				}
				// A failed session lookup drops the request in the same way, without calling the
				// callback.
				if( sessionIdRetrieved ){
					form.AddField("session",sessionId);
				}else{
					altitudeConsole.LogWarning( "unable to get valid session id" );
					if(waitForEnd){
						hasPendingRequest = false;
					}
					yield break;
				}
			}

			HTTP.Request apiRequest = new HTTP.Request (method, altitudeURL+url, form);

			if(requiresAccessToken){
				apiRequest.AddHeader( "Authorization", "Bearer " + GameMgr.GetUDM().GetString("AccessToken", string.Empty) );
			}

			// Only the receipt verification route gets an explicit form-urlencoded content type;
			// other routes keep what HTTP.Request sets.
			if(string.Equals(url,"/iap/purchase/verify/"))
			{
				Debug.Log("[IAP Call Found!]");
				apiRequest.SetHeader("Content-Type", "application/x-www-form-urlencoded");
			}

			apiRequest.Send ();

			if(printToConsole){
				altitudeConsole.Log( "connecting to: " + url );
				altitudeConsole.Log( "form data: " + System.Text.Encoding.UTF8.GetString( form.data ) );
			}
			
			while (!apiRequest.isDone) {
				yield return null;
			}

			// All requests share lastRequest, so it holds whichever one finished most recently,
			// and checkRegistrationStatus reads it.
			this.lastRequest = apiRequest;
			if(waitForEnd){
				hasPendingRequest = false;
			}
			
			if (callback != null) {
				callback( this.lastRequest );
			}
		}



		#endregion

		/// <summary>
		/// Splits long text into 4000-character chunks. For a length of 9000, numChunks is 2:
		/// chunks 0 and 1 log characters 0–3999 and 4000–7999, and chunk 2 logs the remaining 1000
		/// characters from index 8000. Chunk labels count from 0, so the last one reads "2 of 2".
		/// </summary>
		public void ExpandedLog(string sb)
		{
			int maxLogSize = 4000; // various log sinks crop messages bigger than 4k.
			int length = sb.Length;
			
			if (length > maxLogSize) {
				Debug.Log("sb.length = " + length);
				int numChunks = length / maxLogSize;
				for (int i = 0; i <= numChunks; i++) {
					int start = maxLogSize * (i + 1);
					// When the next chunk would start past the end, the one-argument Substring
					// takes the tail so the read never overruns the string.
					if (start >= length) {
						Debug.Log("chunk " + i + " of " + numChunks + ":" + sb.Substring(maxLogSize*i));
					} else {
						Debug.Log("chunk " + i + " of " + numChunks + ":" + sb.Substring(maxLogSize*i,maxLogSize));
					}
				}
			} else {
				Debug.Log(sb);
			}
		}

		/// <summary>
		/// The return value says whether the request was started, not whether the purchase is
		/// valid; the verdict arrives later through IAPTransactionWasValid. validTransaction is
		/// reset first so a result from an earlier purchase is not read while this one is in
		/// flight. A payload missing signature or json returns false and sends nothing.
		/// </summary>
		public bool apiVerifyReceipt(string fullPayload){
			this.validTransaction = false;

			string sig = parseStringFromJson(fullPayload, "signature");
			string json = parseStringFromJson(fullPayload, "json");

			if(sig==null) { return false; }
			if(json==null) { return false; }

			WWWForm form = new WWWForm ();
			form.AddField("receipt",json);
			form.AddField("signature",sig);

			hasPendingRequest = true;
			// Sent without a session id but with the access token.
			StartCoroutine( callApiRequest("/iap/purchase/verify/", form, "POST", this.IAPVerifyCallback, false) );

			return true;
		}
		
		private void IAPVerifyCallback(HTTP.Request request){
			string response = request.response.Text;
			ExpandedLog("[IAP] response: " + response);
			Debug.Log("[IAP] request infostring: " + request.InfoString(true));
			Debug.Log("[IAP] request: " + request);

			bool isValidTransaction = parseBoolFromJson(response, "is_valid");
			Debug.Log("IAP Transaction: " + isValidTransaction);

			this.validTransaction = isValidTransaction;
		}

		public bool IAPTransactionWasValid(){
			return this.validTransaction;
		}

		public void ApiCheckVersion()
		{
			string last_version = "1.17.1";

			DataPlayerSettings asset = Resources.Load<DataPlayerSettings>("PlayerSettings");
			
			if (asset != null )
			{
				last_version = asset.GetVersion(c);
			}
			
			WWWForm form = new WWWForm ();
			form.AddField("client_version",last_version);
			
			hasPendingRequest = true;
			
			// The client version goes into both the query string and the form. The default version
			// is used when the PlayerSettings asset is missing.
			string route = string.Format("/check_version/?client_version={0}", last_version);
			StartCoroutine( callApiRequest(route, form, "GET", this.CheckVersionCallback, false) );
		}

		private void CheckVersionCallback(HTTP.Request request){
			string bundle = "com.example.lorvinex";

			DataPlayerSettings asset = Resources.Load<DataPlayerSettings>("PlayerSettings");
			
			if (asset != null )
			{
				bundle = asset.GetBundleIdentifier(c);
			}
			
			// A null response or a value of the wrong type throws inside this block and is only
			// logged, so the game keeps running and the transaction log is not sent.
			try
			{
				string response = request.response.Text;
				
				bool isValidVersion = true;
				
				string storeURL = "market://details?id="+bundle;
				
				var dict = Json.Deserialize(response) as Dictionary<string,object>;
				// A body that is not a JSON object, or one without is_compatible, counts as
				// compatible, so only an explicit false sends the player to the store and quits.
				isValidVersion = dict == null || this.GetDictVal<bool>(dict, "is_compatible", true);
				
				Debug.LogError(isValidVersion);
				
				if (!isValidVersion) 
				{
					Application.OpenURL (storeURL);
					Application.Quit();
				} 
				else 
				{
					// upload the contents of transaction log if valid version
					Transactions.SendToServer();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("unable to complete version check, " + e.ToString());
			}
		}

		private T GetDictVal<T>(Dictionary<string,object> source, string key){
			return GetDictVal<T>( source, key, default(T));
		}
		/// <summary>
		/// A missing key returns defaultValue. A key that is present but holds another type makes
		/// the cast throw InvalidCastException.
		/// </summary>
		private T GetDictVal<T>(Dictionary<string,object> source, string key, T defaultValue){
			if(!source.ContainsKey( key )){
				return defaultValue;
			}
			return (T)source[key];
		}

		public void ApiGetNotifications(string id){
			hasPendingRequest = true;
			WWWForm form = new WWWForm ();
			string route = string.Format("/player/{0}/notifs/", id);
			StartCoroutine( callApiRequest(route, form, "GET", this.GetNotificationsCallback, false) );
		}
		
		private void GetNotificationsCallback(HTTP.Request request){
			if( request == null || request.response == null || request.response.status != 200 ) {
				//something went wrong
				Debug.LogError("get notification callback failed");
				return;
			}

			HTTP.Response response = request.response;

			var result = (Dictionary<string,object>)ALTMiniJSON.Json.Deserialize(response.Text);

			// GetDictVal returns null for a missing key, and Convert.ToDateTime(null) yields
			// DateTime.MinValue rather than throwing; the same holds for expires_on below.
			var serverTime = Convert.ToDateTime( this.GetDictVal<string>(result,"server_time") );
			var retrievalTime = DateTime.Now;

			var notifications = (List<object>)result["notifications"];
			var notificationList = new List<PlatformNotification>();

			foreach(var item in notifications){
				var notifDict = (Dictionary<string,object>)item;

				var id =				(int)notifDict["id"];
				var type =				PlatformNotification.GetNotificationType( (string)notifDict["type"] );
				var message =			(string)notifDict["message"];
				var timestamp =			(string)notifDict["timestamp"];
				var attachmentCode =	this.GetDictVal<string>(notifDict,"attachment_code");
				var expires =			this.GetDictVal<string>(notifDict,"expires_on");
				// Convert.ToInt32 accepts whichever numeric type the JSON parser produces. An
				// absent quantity means 0.
				var attachmentAmount =	notifDict.ContainsKey("attachment_quantity") ? Convert.ToInt32( notifDict["attachment_quantity"] ) : 0;

				Debug.LogError( type + ", " + message + ", " + timestamp + ", " + attachmentCode + ", " + expires + ", " + attachmentAmount );

				notificationList.Add(new PlatformNotification{
					id = id,
					type=type,
					message = message,
					timestamp = timestamp,
					expiry = Convert.ToDateTime( expires ),
					serverTime = serverTime,
					attachmentCode = attachmentCode,
					attachmentAmount = attachmentAmount,
					retrievalTime = retrievalTime
				});
			}
		}

		public void ApiReadNotifications(string id, int notification){
			hasPendingRequest = true;

			WWWForm form = new WWWForm();
			form.AddField( "read_notifs", notification.ToString() );

			string route = string.Format("/player/{0}/sync/", id);

			StartCoroutine( callApiRequest(route,form, "POST", this.ReadNotificationCallback) );
		}

		private void ReadNotificationCallback(HTTP.Request request){
			if( request == null || request.response == null || request.response.status != 200 ) {
				//something went wrong
				Debug.LogError("read notification callback failed");
				return;
			}

			HTTP.Response response = request.response;

			var result = (Dictionary<string,object>)ALTMiniJSON.Json.Deserialize(response.Text);

			var read_notifs = (Dictionary<string,object>)result[ "read_notifs" ];
			var success = (bool)read_notifs[ "success" ];
		}

		public bool apiSendLog(string csvContents){
			WWWForm form = new WWWForm ();
			form.AddField("csv",csvContents);
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/log/audit", form, "POST", this.SendLogCallback, false) );
			
			return true;
		}

		private void SendLogCallback(HTTP.Request request){
			if(request == null)
				return;
			if(request.response == null)
				return;
			string response = request.response.Text;

			bool didLogSend = false;
			// Only 201 counts as sent; any other status leaves transactions.log on disk.
			if(request.response.status == 201){
				didLogSend = true;
				Debug.Log("Log successfully sent to server.");
			}

			if(didLogSend){
				string transactionLogPath = Path.Combine(Application.persistentDataPath, "transactions.log");
				File.Delete(transactionLogPath);
				Debug.Log("Deleting log file at " + transactionLogPath);
			}
		}

		private bool parseBoolFromJson(string jsonString, string variable){
			var valueToReturn = false;

			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("no json string found"); return false; }
			
			if (dict.ContainsKey(variable)){
				valueToReturn = (bool)dict[variable];
				Debug.Log(variable + ": " + valueToReturn);
			}
			
			return valueToReturn;
		}
		

		private string parseStringFromJson(string jsonString, string variable){
			string valueToReturn = null;
			
			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("no json string found"); return null; }
			
			if (dict.ContainsKey(variable)){
				valueToReturn = (string)dict[variable];
				Debug.Log(variable + ": " + valueToReturn);
			}
			
			return valueToReturn;
		}

		public void ApiCreateWWUser(string id){
			PlayerPrefs.SetString("UserMIN", id);
			WWWForm form = new WWWForm ();
			form.AddField("username",id);
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/player/", form, "POST", this.CreateWWUserCallback, false ) );
		}

		private void CreateWWUserCallback(HTTP.Request request){
			if( request == null || request.response == null ) {
				//something went wrong
				return;
			}

			HTTP.Response response = request.response;

			bool routeFollowed = response.status == 200 || response.status == 201;
		}

		public void apiCreateUser(string id){
			WWWForm form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("mobile_id",id);
			form.AddField("game_data",GameMgr.GetUDM().ToJSONNormalized());

			GameMgr.GetUDM().SetString("UserMIN", id);

			// Cleared before registering so checkRegistrationStatus starts from false for this
			// user.
			userPreviouslyRegistered = false;
			userPreviouslySubscribed = false;
			userPreviouslyVerified = false;

			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/lantevia/register", form, "POST", this.CreateUserCallback, false ) );
		}

		public void apiVerifyUser(string id, string verifycode){
			WWWForm form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("mobile_id",id);
			form.AddField("identifier_type","mn");
			form.AddField("identifier",id);
			form.AddField("verify_code",verifycode);
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/lantevia/verify", form, "PUT" ) );
		}

		public void apiSubscribeUser(string id){
			WWWForm form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("identifier_type","mn");
			form.AddField("identifier",id);
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/lantevia/client_subscribe", form, "PUT" ) );
		}

		public void apiUpdateUser(string id){
			WWWForm form = new WWWForm ();
			form.AddField ("game","lorvinex");
			form.AddField("identifier_type","mn");
			form.AddField("identifier",id);
			// game_data is serialized into the form before the reload below.
			form.AddField("game_data",GameMgr.GetUDM().ToJSONNormalized());

			// load the outgoing data as a template for loadFromJSON
			GameMgr.GetUDM().LoadFromJSON(GameMgr.GetUDM().ToJSONNormalized(), true);

			// Cleared before the request so the reward shown by SyncRequestCallback covers only
			// the gems reported by this sync.
			bufferedGemsToReward = 0;

			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/game_user", form, "PUT", this.SyncRequestCallback));
		}

		/// <summary>
		/// Apis the retrieve lantevia reward.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void apiRetrieveLanteviaReward(string id){
			WWWForm form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("identifier_type","mn");
			form.AddField("identifier",id);
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest("/lantevia/reward", form, "POST" , this.RewardCallBack  ) );
		}

		public void apiSendTermsAndConditions(string id){
			string tcRequestUrl = "/lantevia/terms?game=lorvinex&identifier_type=mn&identifier="+id;
			
			hasPendingRequest = true;
			StartCoroutine( callApiRequest(tcRequestUrl, new WWWForm(), "GET" ) );
		}

		public void apiCallHeartbeat( string id = null ){
			// With no id, the heartbeat carries no identifier and has no callback, so its reply
			// never touches the subscription state. CheckInternetStatus uses this form.
			if(id == null){
				hasPendingRequest = true;
				StartCoroutine( callApiRequest("/game/heartbeat", new WWWForm(), "GET" ) );
			}else{
				string heartbeatRequestUrl = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier="+id;
				
				altitudeConsole.Log( "call heartbeat coroutine at: " + DateTime.Now.ToLongTimeString() );
				
				hasPendingRequest = true;
				StartCoroutine( callApiRequest(heartbeatRequestUrl, new WWWForm(), "GET" , this.HeartbeatCallback ) );
			}
		}

		public void apiCheckSubscription(string id){
			string heartbeatRequestUrl = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier="+id;

			hasPendingRequest = true;
			StartCoroutine( callApiRequest(heartbeatRequestUrl, new WWWForm(), "GET" , this.SubscriptionCheckCallback ) );
		}

		IEnumerator callHearbeatCoroutine(){
			string url = this.altitudeURL+"/game/heartbeat/";
			
			WWWForm form = new WWWForm ();
			form.AddField("username",username);
			form.AddField("password",password);
			form.AddField("client_id",client_id);
			form.AddField("client_secret",client_secret);
			form.AddField("grant_type","password");
			
			altitudeConsole.Log( "connecting to: " + url );
			
			WWW request = new WWW (url, form);
			yield return request;
			
			// A missing STATUS header is treated as no connection, while any non-200 status still
			// counts as connected. The heartbeat time is updated in both cases.
			if(request.responseHeaders.ContainsKey("STATUS")){
				if(request.responseHeaders["STATUS"] == "HTTP/1.1 200 OK"){
					altitudeConsole.Log("Heartbeat Success." );
					
					altitudeConsole.Log( "returned: " + request.text );
				}else{
					altitudeConsole.LogWarning( "Altitude Platform hit request rejected with status code " + request.responseHeaders["STATUS"] );
					this.icState = InternetConnectionState.Connected;//assume connection is okay for other services
				}
			}else{
				altitudeConsole.LogWarning( "Altitude Platform hit request failed with error " + request.error );
				this.icState = InternetConnectionState.NotConnected;
			}
			
			hasPendingHeartbeat = false;
			
			timeSinceLastHeartbeat = DateTime.Now;
			
			altitudeConsole.Log("last heartbeat: " + timeSinceLastHeartbeat.ToLongTimeString() );
			
		}

		private void parseSessionToken( string jsonString ){

			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;

			if(dict==null) { altitudeConsole.LogWarning("Session ID response is null"); return; }

			if (dict.ContainsKey("session_id")){
				sessionId = (string)dict["session_id"];
				altitudeConsole.Log("Session_id: " + sessionId );
				sessionIdRetrieved = true;
			}

		}

		private void parseAccessToken( string jsonString ){
			string accessToken;
			
			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("Access Token response is null"); return; }
			
			if (dict.ContainsKey("access_token")){
				accessToken = (string) dict["access_token"];
				altitudeConsole.Log("Access Token retrieved" );
				GameMgr.GetUDM().SetString("AccessToken", accessToken);
				GameMgr.GetUDM().SetInt("AccessTokenState", (int)AccessTokenState.AccessTokenValid);
				accessTokenRetrieved = true;
			}
		}

		private void parsePrizeData( string jsonString ){
			var dict = Json.Deserialize(jsonString) as Dictionary<string,object>;
			
			if(dict==null) { altitudeConsole.LogWarning("Reward response is null"); return; }
			
			if (dict.ContainsKey("is_real")){
				isRealPrize = (bool)dict["is_real"];
				altitudeConsole.Log("Is Real Prize: " + isRealPrize );
			}

			if (dict.ContainsKey("code")){
				prizeCode = (string)dict["code"];
				altitudeConsole.Log("code:" + prizeCode);
			}

		}

		public void RetrieveAssets(){
			StartCoroutine( "RetrieveAssetsCoroutine" );
		}

		IEnumerator RetrieveAssetsCoroutine(){
			// the icons of the prizes the prize list shows, by file name; DownloadIcon skips the ones already downloaded
			UIPrizeList prizeList = (UIPrizeList)GameMgr.Instance.GetUIMgr().GetUI("UIPrizeList");
			DataPrize.Load();
			foreach(string code in prizeList.codes){
				InfoPrize prize = DataPrize.GetByCode(code);
				if(prize != null){
					// Each download is awaited before the next code is looked up, so downloads run
					// one at a time.
					yield return StartCoroutine( DownloadIcon( Path.GetFileName(prize.icon) ) );
				}
			}
		}

		IEnumerator DownloadIcon(string path){

			string destFile = Path.Combine(Application.persistentDataPath, path);
			string destDir = Path.GetDirectoryName(destFile);

			// Existing files are never downloaded again, so a changed icon on the server is not
			// picked up while the old file exists.
			if(File.Exists(destFile)){
				yield break;
			}

			if(!Directory.Exists(destDir)){
				Directory.CreateDirectory(destDir);
			}

			WWW www = new WWW(altitudeURL+"/media/"+path);
			
			yield return www;

			// The texture is re-encoded as PNG before writing, whatever format the server sent. A
			// failed download writes nothing.
			if(www.texture != null){
				byte[] bytes = www.texture.EncodeToPNG();
				File.WriteAllBytes(destFile, bytes);

				Util.Log("Downloaded "+destFile);
			}
		}

		public void apiRetrieveSession( string id){
			StartCoroutine( retrieveSessionCoroutine(id) );
		}
		
		IEnumerator retrieveSessionCoroutine(string identifier){

			string accessToken = GameMgr.GetUDM().GetString("AccessToken", string.Empty);
			string url = this.altitudeURL+"/game/session";
			
			WWWForm form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("identifier_type","mn");
			form.AddField("identifier",identifier);

			Hashtable headers = new Hashtable();
			WWWHeaders.AddAccessTokenHeader(headers, accessToken);

			altitudeConsole.Log( "connecting to: " + url );
			altitudeConsole.Log( "post data: " + System.Text.Encoding.UTF8.GetString( form.data ) );
			
			HTTP.Request request = new HTTP.Request ("POST", url, form);
			request.AddHeader( "Authorization", "Bearer " + GameMgr.GetUDM().GetString("AccessToken", string.Empty) );
			request.Send();
			
			while (!request.isDone) {
				yield return null;
			}

			if (request.response != null) {
				parseSessionToken( request.response.Text);
			}

			sessionIdBeingRetrieved = false;
			
		}

		public void apiSendVerificationSMS(string id){
			hasPendingRequest = true;
			StartCoroutine ("SendVerificationSMSCoroutine", id);
		}

		IEnumerator SendVerificationSMSCoroutine(string id)
		{
			var accessToken = GameMgr.GetUDM().GetString("AccessToken", string.Empty);
			
			var url = this.altitudeURL + "/lantevia/register";
			
			var form = new WWWForm ();
			form.AddField("game","lorvinex");
			form.AddField("mobile_id",id);
			form.AddField("game_data",GameMgr.GetUDM().ToJSONNormalized());
			
			var headers = new Hashtable();
			WWWHeaders.AddAccessTokenHeader(headers, accessToken);
			
			altitudeConsole.Log( "connecting to: " + url );
			altitudeConsole.Log( "post data: " + System.Text.Encoding.UTF8.GetString( form.data ) );
			
			var request = new HTTP.Request ("POST", url, form);
			request.AddHeader( "Authorization", "Bearer " + accessToken );
			request.Send();
			
			while (!request.isDone) 
			{
				yield return null;
			}
			hasPendingRequest = false;
		}

		/// <summary>
		/// Reads lastRequest, so it must run after the request of interest finishes and before
		/// another one completes; a null lastRequest or response throws. userPreviouslyRegistered
		/// becomes true only when the detail text matches exactly.
		/// </summary>
		public void checkRegistrationStatus(){
			var dict = Json.Deserialize(lastRequest.response.Text) as Dictionary<string,object>;

			if(dict==null) { altitudeConsole.LogWarning("last response is null"); return; }

			if (dict.ContainsKey("detail")){
				userPreviouslyRegistered = ((string)dict["detail"]).Equals("GameUser already exists.");
				altitudeConsole.Log("User Exists: " + userPreviouslyRegistered );
			}


			if (dict.ContainsKey("verified")){
				userPreviouslyVerified = (bool)dict["verified"];
				altitudeConsole.Log("Verified: " + userPreviouslyVerified );
			}else{
				altitudeConsole.LogWarning("response missing 'verified'");
			}

			if (dict.ContainsKey("subscribed")){
				userPreviouslySubscribed = (bool)dict["subscribed"];
				altitudeConsole.Log("Subscribed: " + userPreviouslySubscribed );
			}else{
				altitudeConsole.LogWarning("response missing 'subscribed'");
			}
		}

		/// <summary>
		/// The gate flag is 0 when subscribed and 1 otherwise.
		/// </summary>
		public void setAsSubscribed(bool subscribed){
			if(subscribed){
				GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 0);
			}else{
				GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 1);
			}
		}

		#region Update

		void Update () {
			// update the static flags
			HTTP.Request.VerboseLogging = true;
			HTTP.Request.LogAllRequests = true;

			if(platformLoggedIn
			   && checkInternetStatus)
				CheckInternetStatus();
		}

		void checkHeartbeatTimeout(){
		}

		void CheckInternetStatus(){
			DateTime now = DateTime.Now;
			
			bool callHeartbeat = false;
			
			//check if hasPending is old
			if(hasPendingHeartbeat){
				checkHeartbeatTimeout();
			}
			
			if(!hasPendingHeartbeat){
				// On the first run the baseline time is set to now and a heartbeat is requested at
				// once, instead of waiting a full interval.
				if(icState == InternetConnectionState.FirstRun){
					callHeartbeat = true;
					timeSinceLastHeartbeat = now;
				}
				
				TimeSpan timePassed = now - timeSinceLastHeartbeat;
				
				Debug.Log(timePassed.Seconds);
				
				
				// TotalSeconds is the full elapsed time. The Seconds value logged above is only
				// the 0–59 seconds component, so with 75 seconds passed it prints 15.
				if(timePassed.TotalSeconds > heartbeatFrequencyInSeconds){
					callHeartbeat = true;
				}
				
				if(callHeartbeat){
					apiCallHeartbeat();
				}
			}
		}

		#endregion
	}
}
