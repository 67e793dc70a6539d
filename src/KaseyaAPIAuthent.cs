/*
 * Authenticates against a remote HTTP API and keeps the returned bearer token in shared static
 * fields. RENVITECServerConnect loads user, password and base URL from ParamVars into static
 * fields, then calls RENVITECAuthent with server label "1". RENVITECAuthent builds a Hash from the
 * credentials and packs the user name, four digests and a random number into a comma-separated
 * string. It Base64-encodes that string as a Basic authorization header and sends a GET to
 * /api/v1.0/auth. On success the JSON body is read into AuthRootObject, and the token, prefixed
 * with "Bearer ", goes to the static fields for server 1 or 2; a failed status pauses and exits
 * the app.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using static IxtaLia.CoreLibrary;
using static IxtaLia.KaseyaAPIAuthentVars;

namespace IxtaLia
{
	public class KaseyaAPIAuthent
	{
		/// <summary>
		/// Reads LiveData by position: index 0 is the user, 1 the password, 2 the base URL, so the
		/// list needs at least three entries.
		/// </summary>
		public static void RENVITECSetVars()
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			LogCOM("", "INFO");
			// parameters from ParamVars.cs
			renvitecUser1 = ParamVars.paramBuilder.LiveData[0].returnedData;
			renvitecPassword1 = ParamVars.paramBuilder.LiveData[1].returnedData;
			renvitecUrl1 = ParamVars.paramBuilder.LiveData[2].returnedData;
		}
		public static void RENVITECServerConnect()
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			LogCOM("connecting to server to get token...", "RENVITEC-API");
			
			// PROCESS 1
			// starting RENVITEC API authentication
			RENVITECSetVars();
			
			// Label "1" sends the token into renvitecToken1 and renvitecTokenAuth1, which the
			// agent functions later use as their Authorization header.
			RENVITECAuthent(renvitecUrl1, renvitecUser1, renvitecPassword1, "1");
		}
		
		public static void RENVITECAuthent(string renvitecUrl, string renvitecUser, string renvitecPassword, string renvitecServer)
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			LogCOM("authenticating to RENVITEC server #" + renvitecServer + " " + renvitecUrl + " ...", "INFO");
			string getStatusCode;
			
			// PROCESS 1
			// gets the hashed values for the api string authent operation
			Hash myHashEngine = new Hash(renvitecUser, renvitecPassword);
			
			// PROCESS 2
			// Converts the authentication string to base64
			var apiStringAuthent = Convert.ToBase64String(Encoding.Default.GetBytes(
					string.Format("user={0},pass2={1},pass1={2},rpass2={3},rpass1={4},rand2={5}",
					              renvitecUser,
					              myHashEngine.CoveredSHA256Hash,
					              myHashEngine.CoveredSHA1Hash,
					              myHashEngine.RawSHA256Hash,
					              myHashEngine.RawSHA1Hash,
					              myHashEngine.RandomNumber)));
			
			// PROCESS 3
			using (var myClient = new HttpClient()) 
			{
				LogCOM("RENVITEC API Authentication ...", "RENVITEC-API");
			
				// sets the basic authorization header
				myClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", apiStringAuthent);
				
				// adds the URL resource or requested routine for the API
				// Sends a GET request to the specified Uniform Resource Identifier (URI) as an 
				// asynchronous operation. Returns Represents a task that represents the asynchronous operation. 
				var GetAuthentResponse = myClient.GetAsync(new Uri(
					string.Format(renvitecUrl + "/api/v1.0/auth")
				)).Result;
				getStatusCode = GetAuthentResponse.StatusCode.ToString();
				LogCOM("StatusCode : " + (int)GetAuthentResponse.StatusCode + " " + getStatusCode, "RESULT");
				// A non-success status calls CmdPAUSE and then ExitAPP, so no token field is
				// written on that path.
				if (!GetAuthentResponse.IsSuccessStatusCode)
				{
					LogCOM("bad authent request to " + renvitecUrl + " halting process", "ERROR");
					CmdPAUSE();
					ExitAPP();
				}
				else
				{
					// Serialize our API result json into a string to get returned values
					var APIResult_ToString = GetAuthentResponse.Content.ReadAsStringAsync().Result;
					// Deserialize our API result string into our class properties
					AuthRootObject APIResult = JsonConvert.DeserializeObject<AuthRootObject>(APIResult_ToString);

					// Uses Contains and checks "1" first, so a label containing both digits takes
					// the server-1 branch. A label with neither digit only logs, and the token
					// fields keep their earlier values.
					if (renvitecServer.Contains("1")) {  
						// Establish our server based authent properties
						renvitecToken1 = APIResult.Result.Token;
						renvitecTokenAuth1 = ("Bearer " + renvitecToken1);
					} else if (renvitecServer.Contains("2")) {
						// Establish our server based authent properties
						renvitecToken2 = APIResult.Result.Token;
						renvitecTokenAuth2 = ("Bearer " + renvitecToken2);
					} else {
						LogCOM("RENVITEC server number not specified. ending operation", "ERROR");
					}
				}
			}
		}
		/// <summary>
		/// Every value is computed once in the constructor and exposed read-only, so one instance
		/// serves one authentication string.
		/// </summary>
		public class Hash
		{
			public string RandomNumber { get; protected set; }
			public string RawSHA256Hash { get; protected set; }
			public string CoveredSHA256Hash { get; protected set; }

			public string RawSHA1Hash { get; protected set; }
			public string CoveredSHA1Hash { get; protected set; }

			public Hash(string UserName, string Password)
			{
				// The random number is generated first because both covered hashes append it in
				// their second pass.
				RandomNumber = GenerateRandomNumber(8);
				RawSHA256Hash = CalculateHash(Password, "SHA-256");
				CoveredSHA256Hash = CalculateHash(Password, UserName, "SHA-256"); // covered in %USERNAME%/%PASSWORD% encoding
				// The second pass hashes the hex text of the first digest followed by the random
				// digits, for example hex(SHA256(password+user)) + "12345678".
				CoveredSHA256Hash = CalculateHash(CoveredSHA256Hash, RandomNumber, "SHA-256"); // covered in %USERNAME%/%PASSWORD%/%RANDOMNUMBER% encoding

				RawSHA1Hash = CalculateHash(Password, "SHA-1");
				CoveredSHA1Hash = CalculateHash(Password, UserName, "SHA-1"); // covered in %USERNAME%/%PASSWORD% encoding
				CoveredSHA1Hash = CalculateHash(CoveredSHA1Hash, RandomNumber, "SHA-1"); // covered in %USERNAME%/%PASSWORD%/%RANDOMNUMBER% encoding
			}

			/// <summary>
			/// Value1 comes before Value2, so CalculateHash(Password, UserName) hashes the password
			/// followed by the user name.
			/// </summary>
			private string CalculateHash(string Value1, string Value2, string HashingAlgorithm)
			{
				return CalculateHash(Value1 + Value2, HashingAlgorithm);
			}

			/// <summary>
			/// Hashes the ASCII bytes and returns lowercase hex, two characters per byte: 40
			/// characters for SHA-1 and 64 for SHA-256. Any other algorithm name throws
			/// ApplicationException.
			/// </summary>
			private string CalculateHash(string Value, string HashingAlgorithm)
			{
				byte[] Hash;
				string HexaHash;

				if (HashingAlgorithm == "SHA-1")
				{
					SHA1Managed alg = new SHA1Managed();
					Hash = alg.ComputeHash(Encoding.ASCII.GetBytes(Value));
				}
				else if (HashingAlgorithm == "SHA-256")
				{
					SHA256Managed alg = new SHA256Managed();
					Hash = alg.ComputeHash(Encoding.ASCII.GetBytes(Value));
				}
				else
				{
					throw new ApplicationException(string.Format("Unknow hashing algorithm: {0}", HashingAlgorithm));
				}

				HexaHash = "";
				for (int i=0; i<Hash.Length; i++)
				{
					HexaHash += Hash[i].ToString("x2");
				}
				return HexaHash;
			}

			/// <summary>
			/// Draws twice as many non-zero bytes as digits requested and joins their decimal
			/// forms. It then removes every '0' and returns numberOfDigits characters starting at
			/// index 1. Each non-zero byte leaves at least one non-zero digit, so 16 bytes give at
			/// least 16 digits for the 8 taken. For example, bytes 7, 120, 45 join to "712045" and
			/// become "71245", so the result holds only the digits 1–9.
			/// </summary>
			private string GenerateRandomNumber(int numberOfDigits)
			{
				RNGCryptoServiceProvider RNG = new RNGCryptoServiceProvider();
				byte[] Digits = new Byte[numberOfDigits*2];
				RNG.GetNonZeroBytes(Digits);
				string result = "";
				for (int i=0; i<Digits.Length; i++)
				{
					result += Digits[i].ToString();
				}
				result = result.Replace("0","");
				return result.Substring(1, numberOfDigits);
			}
		}
	}
	/// <summary>
	/// Mirrors the Result object of the auth JSON; RENVITECAuthent reads only Token from it.
	/// </summary>
	public class AuthResult
	{
		public string TenantId { get; set; }
		public string Token { get; set; }
		public string UserName { get; set; }
		public string RoleId { get; set; }
		public string ScopeId { get; set; }
		public string AdminId { get; set; }
		public object MachineId { get; set; }
		public object MachineGroupName { get; set; }
		public string CultureInfo { get; set; }
		public string TimePref { get; set; }
		public string OffSetInMinutes { get; set; }
		public object Attributes { get; set; }
	}
	
	public class AuthRootObject
	{
		public AuthResult Result { get; set; }
		public string ResponseCode { get; set; }
		public string Status { get; set; }
		public string Error { get; set; }
	}
}
