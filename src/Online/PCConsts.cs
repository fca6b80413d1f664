using System;

namespace Zenvodor.XQuest1.Online
{
	/// <summary>
	/// These values must match the server scripts; changing a page name, parameter key or result
	/// code breaks the protocol.
	/// </summary>
	public class PCConsts
	{
		//************* PAGE URLS 

		public const string SERVER_ADDRESS = "https://levels-ws.example/";
		/// <summary>
		/// SERVER_ADDRESS ends with "/" because page names are appended directly.
		/// </summary>
		public const string TEST_ADDRESS = "https://levels-ws.example/checkinternet.php";

		//pages
		public const string PAGE_LOGIN = "gamelogin.php";
		public const string PAGE_UPDATE_PLAYER = "updateplayer.php";
		public const string PAGE_LIST_LEVELS = "listlevels.php";
		public const string PAGE_GET_LEVEL = "getlevel.php";
		public const string PAGE_RATE_LEVEL = "ratelevel.php";
		public const string PAGE_IAP_SUBMIT = "iap_submit_receipt.php";

		//date(time) format returned from the server queries. Need to be careful because the php scripts may echo something else in case of
		//special characters liek single-quote
		public const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";


		// ************ 
		// maximum size of responses. ADJUST TO THE MAXIMUM IN CASE NEW PHP RESPONSES ARE CREATED
		//authentication can receive 500 bytes because of the info message
		public const Int32 MAX_RESPONSE_SIZE_STD = 500;

		// maximum size of a single quest line in the listlevels, total 50 quests = 2000
		public const Int32 MAX_RESPONSE_SIZE_LEV1 = 4000;

		// maximum size of quest levels text (js file format - for example: larga.js) 
		// When this value was being considered, each tile was using 48 character(s) in diagonal (col=26 so 26*48=1248)
		// So assuming the default level size of 28, and allowing a character for each row for the whole js file to include tiles,
		// monsters and entrance plus some space for future use, then we'll end up with:
		// 28*45 = 1260 + 400 = 1660
		// Going to make it bigger just in case:
		public const Int32 MAX_RESPONSE_SIZE_LEV2 = 1000*1000;	


		//**************** URL PARAMETERS

		//standard params
		public const string STD_PARAM_DEVICEID = "z";
		/// <summary>
		/// Parameter keys are single letters and must not collide within one request. For example,
		/// login adds "c" to the standard keys z, x, w, t, y and u.
		/// </summary>
		public const string STD_PARAM_DEVICE_TYPE = "x";
		public const string STD_PARAM_PAIDAPP = "y";
		public const string STD_PARAM_APPVERSION = "w";
		public const string STD_PARAM_PLAYERID = "u";
		public const string STD_PARAM_LANGUAGE = "t";

		/// <summary>
		/// PCClient.GetLoginUrl writes this key as a literal "c".
		/// </summary>
		public const string GAME_LOGIN_PARAM_LAST_MESSAGE_NUM = "c";



		//specific
		public const string GAME_LOGIN_RESULT_APP_VERSION_OLD = "8";
		/// <summary>
		/// Result codes are strings compared against response text. The same digit means different
		/// things on different pages, so "5" and "8" must always be read per page.
		/// </summary>
		public const string GAME_LOGIN_RESULT_MAINTENANCE = "7";
		public const string GAME_LOGIN_RESULT_GENERIC_ERROR = "6";
		public const string GAME_LOGIN_RESULT_INFO_MESSAGE = "IMSG";

			
		public const string UPDATE_PLAYER_PARAM_PLAYER_NAME = "n";
		public const string UPDATE_PLAYER_RESULT_NOT_FOUND = "9";
		public const string UPDATE_PLAYER_RESULT_DUPLICATE = "8";

			
		/// <summary>
		/// On the list page, "5" means no data; on the get-level and rate pages it means other
		/// failures.
		/// </summary>
		public const string LIST_LEVELS_RESULT_NO_DATA = "5";
			
		
		public const string GET_LEVEL_PARAM_QUEST_ID = "j";
		public const string GET_LEVEL_RESULT_NOT_FOUND = "4";
		public const string GET_LEVEL_RESULT_NOT_INSERTED = "5";	

		
		public const string RATE_LEVEL_PARAM_QUEST_ID = "g";
		public const string RATE_LEVEL_PARAM_RATE_VALUE = "v";
		public const string RATE_LEVEL_PARAM_LEVEL_VERSION = "h";
		public const string RATE_LEVEL_RESULT_NOT_FOUND = "5";


		//IN-APP PURCHASE
		public const string IAP_SUBMIT_PARAM_PRODUCT_ID = "a";
		/// <summary>
		/// These keys are repeated as literals in IAPSubmitParams.GetEncodedParams.
		/// </summary>
		public const string IAP_SUBMIT_PARAM_PRODUCT_NAME = "b";
		public const string IAP_SUBMIT_PARAM_PRICE = "c";
		public const string IAP_SUBMIT_PARAM_RECEIPT = "d";

		

		//************ OTHER SPECIAL CHARS

		// a "safe" character, which will be sent for empty strings
		public const string SAFE_CHARACTER = "*";

		//a standard response is made of | separator for a few lines. Also used to separated values in each line
		public const string STD_SEPARATOR = "#";

		//each line is separated by a |
		public const string LINE_SEPARATOR = "|";


		// STANDARD RESPONSES


		// standard responses to ALL PAGE REQUESTS ------------------------

		public const string STD_RESULT_OK = "1";
		/// <summary>
		/// For example, a response of lines "1#a#b|1#c#d" splits on "|" into lines and on "#" into
		/// values. A value that contains either character splits incorrectly.
		/// </summary>
		public const string STD_RESULT_KO = "0";
		//note that it's up to each page to return a custom message when STD_RESULT_KO is returned
		public const string STD_RESULT_CUSTOM_MESSAGE = "XXX";

		// standard responses to ALL PAGE REQUESTS ERRORS             ------------------------

		// PARAMETERS INCORRECTS
		public const string ERROR_PARAMS_INCORRECT = "999";

		// DATABASE CONNECTION ERROR
		public const string ERROR_DB_CONNECTION = "998";

		// MYSQL QUERY ERROR
		public const string ERROR_DB_QUERY = "997";

		//GENERIC ERROR - in general should be avoided, and replaced by a code
		public const string ERROR_GENERIC = "996";



		// MYSQL ERROR CODES

		// duplicate error code that forces quit of whole app until this becomes a regular use exception.
		public const string MYSQL_ERR_DUPLICATE = "1062";



		// device type prefixed
		public const string WP7_DEVICE_PREFIX = "WP7.";
		/// <summary>
		/// Prefixes are four characters including the dot.
		/// </summary>
		public const string WP8_DEVICE_PREFIX = "WP8.";
		public const string ANDROID_DEVICE_PREFIX = "AND.";
		public const string IOS_DEVICE_PREFIX = "IOS.";

	}
}
