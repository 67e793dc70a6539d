using System;
using System.Collections.Generic;
using System.Reflection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using static IxtaLia.CoreLibrary;
using static IxtaLia.KaseyaAPIAuthentVars;
using static IxtaLia.KaseyaAPIFunctions;
using static IxtaLia.KaseyaAPIVars;

namespace IxtaLia
{
	/// <summary>
	/// Shared static state. Each agent's values overwrite the previous agent's values.
	/// </summary>
	public class KaseyaAPIVars
	{
		public static int numFullPages;
		public static int numRemainderEntries;
		public static int numTotalPagesNeeded;
		public static int skipNum;
		public static int ResultNumber;
		public static string systemType;
		public static int agentCountInt;
		public static string MachineGroup;
		public static string MachineGroupId;
		public static string FirstCheckIn;
		public static string OSType;
		public static string OSInfo;
		public static string OrgName;
		public static string OrgId;
		public static string OrgRef;
		public static string MachineGroupName;
		public static string newOrgId;
		public static string newMachineGroupId;
		public static int orgCountInt;
		public static int orgPageInt;
		public static int auditCountInt;
		public static int auditPageInt;
		public static string AgentGuid;
		public static string DisplayName;
		public static string ComputerName;
		public static string GroupName;
		public static string FirstCheckinTime;
		public static DateTime dtFirstCheckinTime;
		public static string proceedCheck;
		/// <summary>
		/// Used as $top, as the skip step and as the page divisor, so all three stay consistent.
		/// </summary>
		public static int agentPageCapacity = 100;
		public static string DefaultDepartmentName = "root";
		public static string DefaultMachineGroupName = "root";
		public static string OrgType = "SaaS";
		public static string lastOrgRef = "atlantis";
		public static string lastNewOrgId = "atlantis";
		public static int orgPageCapacity = 100;
		public static int auditPageCapacity = 100;
		public static string cf_orgName = "xPVAL Org Name";
	}
	public class KaseyaAPIFunctions
	{
		/// <summary>
		/// RENVITECServerConnect calls RENVITECSetVars again, so the parameters are read twice. The
		/// token must exist before any agent request.
		/// </summary>
		public static void KaseyaAPIController()
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			
			// PHASE 1 CONFIGURE ALL API-based Variables
			KaseyaAPIAuthent.RENVITECSetVars();

			
			// PHASE 2 CONNECT TO RENVITEC API (get Token)
			KaseyaAPIAuthent.RENVITECServerConnect();
			
			// Uses renvitecTokenAuth1 and renvitecUrl1, which only server "1" fills.
			GetRENVITEC1AgentList();
		}
		
		public static void GetRENVITEC1AgentList()
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			LogCOM("getting agents from RENVITEC1...", "RENVITEC-API");
			using (var myClient = new HttpClient())
			{
				myClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", renvitecTokenAuth1);
				
				// get our pagination variables
				GetAgentCounts();
				
				// PROCESS - API loop
				// start looping via GET operations through our iterations
				skipNum = 0;
				// numTotalPagesNeeded comes from GetAgentCounts above. It is always at least 1.
				int pageNumLoop = 1;
				ResultNumber = 1;
				// Example: 250 agents give 3 pages, requested with skip 0, 100 and 200.
				while (pageNumLoop <= numTotalPagesNeeded)
				{
					LogCOM("inside API pagination loop. iteration: " + pageNumLoop, "INFO");
					LogCOM($"skipping results: {skipNum}", "INFO");
					LogCOM($"API request filters: skip={skipNum}&$top=100&$orderby=OrgRef", "INFO");
					// Sends a GET request to the specified Uniform Resource Identifier (URI) as an asynchronous operation.
					// HttpRequestMessage = Represents a task that represents the asynchronous operation. 
					var GetAgentsResponse = myClient.GetAsync(new Uri(
						string.Format(renvitecUrl1 + "/api/v1.0/assetmgmt/agents" + 
						              "?$skip=" + skipNum + 
						              "&$top=" + agentPageCapacity + 
						              "&$orderby=MachineGroup")
					)).Result;
					
					// Serialize our API result json into a string to get returned values
					var APIResult_ToString = GetAgentsResponse.Content.ReadAsStringAsync().Result;
					// Deserialize our API result string into our class properties
					KaseyaAPIMapping.GetAgentsRootObject APIResult = JsonConvert.DeserializeObject<KaseyaAPIMapping.GetAgentsRootObject>(APIResult_ToString);
					
					// TotalRecords is compared as a string. A failed or empty page is logged, and
					// the loop still moves on to the next page.
					if (GetAgentsResponse.IsSuccessStatusCode && APIResult.TotalRecords != "0")
					{
						// loop through each agent object and grab the values
						foreach (var myAgent in APIResult.Result)
						{
							// The try is per agent, so one failing agent does not stop the rest of
							// the page. A failed agent does not advance ResultNumber.
							try
							{
								DisplayName = myAgent.AgentName;
								AgentGuid = myAgent.AgentId;
								MachineGroup = myAgent.MachineGroup;
								MachineGroupId = myAgent.MachineGroupId;
								OrgId = myAgent.OrgId;
								FirstCheckIn = myAgent.FirstCheckIn;
								OSType = myAgent.OSType;
								OSInfo = myAgent.OSInfo;
								LogCOM($"Page Number: {pageNumLoop}", "INFO");
								LogCOM($"Result Number: {ResultNumber}", "NEW");
								LogCOM($"DisplayName: {DisplayName}", "INFO");
								// Agents with no first check-in get no org lookup and no custom
								// field update, but they are still counted.
								if (FirstCheckIn != null) 
								{
									// we can get orgName without having to capture orgRef
									GetOrgName(OrgId);
									// update the custom field, unless the lookup failed
									if (OrgName != null)
									{
										UpdateCustomFieldValue(AgentGuid, cf_orgName, OrgName);
									}
								}

								// Counts across all pages, starting at 1.
								ResultNumber = ResultNumber + 1;
							}
							catch (Exception ioEx)
							{
								LogCOM("agnent API result failure:" + ioEx, "ERROR");
							}
						}
					}
					else 
					{
						LogCOM("no results detected", "ERROR");
					}						
					// The page and skip advance even after a failed request, so that page is never
					// retried.
					pageNumLoop = pageNumLoop + 1;
					// bump our skip numbers at the end so no need for the RemainderEntries check
					skipNum = skipNum + agentPageCapacity;
				}
				LogCOM("end of API pagination loop", "INFO");
			}
		}
		
		/// <summary>
		/// Writes its result to the shared OrgName and leaves it null on any failure. The caller
		/// relies on this.
		/// </summary>
		public static void GetOrgName(string orgId)
		{
			// we query the orgId value to get the orgName rather than the orgRef
			// clear the last agent's name so a failed lookup leaves none
			OrgName = null;
			using (var myClient = new HttpClient())
			{
				myClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", renvitecTokenAuth1);
				// Sends a GET request to the specified Uniform Resource Identifier (URI) as an asynchronous operation.
				var GetOrgNameResponse = myClient.GetAsync(new Uri(
					string.Format(
						renvitecUrl1 + "/api/v1.0/system/orgs/" + orgId)
				)).Result;

				// Serialize our API result json into a string to get returned values
				var APIResult_ToString = GetOrgNameResponse.Content.ReadAsStringAsync().Result;
				// Deserialize our API result string into our class properties
				KaseyaAPIMapping.GetOrganizationRootObject APIResult = JsonConvert.DeserializeObject<KaseyaAPIMapping.GetOrganizationRootObject>(APIResult_ToString);
				// Status is matched as a substring.
				if (APIResult.Status.Contains("OK"))
				{
					if (APIResult.Result.OrgName != null)
					{
						OrgName = APIResult.Result.OrgName;
						LogCOM("OrgName: " + OrgName, "ORG");
					}
					else {
						LogCOM("OrgName is null", "ERROR");
					}
				}
				else {
					LogCOM("orgId API request status not OK", "ERROR");
				}
			}
		}

		/// <summary>
		/// PUTs a JSON array holding one {key: "FieldValue", value} entry to the asset's custom
		/// field. A failure is logged only.
		/// </summary>
		public static void UpdateCustomFieldValue(string agentGUID, string fieldName, string fieldValue)
		{
			LogCOM("agent: " + agentGUID + " custom field: '" + fieldName + "' value: '" + fieldValue + "'", "RENVITEC-API");
			using (var myClient = new HttpClient())
			{
				KaseyaAPIMapping.CustomFieldContent data = new KaseyaAPIMapping.CustomFieldContent()
				{
					key = "FieldValue",
					value = fieldValue
				};

				List<KaseyaAPIMapping.CustomFieldContent> fieldsList = new List<KaseyaAPIMapping.CustomFieldContent>();
				fieldsList.Add(data);
				// Serialize our data object
				string dataAPIResult = Newtonsoft.Json.JsonConvert.SerializeObject(fieldsList, Newtonsoft.Json.Formatting.Indented);
				// explicitly define a new data object
				var content = new StringContent(dataAPIResult, Encoding.UTF8, "application/json");
				// Explicitly pass this as json formatted
				content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
				
				// Adds the specified headers to the HttpHeaders collection.
				myClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", renvitecTokenAuth1);
				// Sends a PUT request to the specified Uniform Resource Identifier (URI) as an asynchronous operation.
				Uri uri = new Uri(
						string.Format(renvitecUrl1 + "/api/v1.0/assetmgmt/assets/" + agentGUID + "/customfields/" + fieldName)
				);
				
				var UpdateCustomFieldsResponse = myClient.PutAsync(uri, content).Result;

				// Serialize our API result json into a string to get returned values
				var UpdateCustomFields_APIResult_ToString = UpdateCustomFieldsResponse.Content.ReadAsStringAsync().Result;
				if (!UpdateCustomFieldsResponse.IsSuccessStatusCode)
				{
					LogCOM("custom field update failed: " + (int)UpdateCustomFieldsResponse.StatusCode + " " + UpdateCustomFields_APIResult_ToString, "ERROR");
				}
				
			}
		}
		
		/// <summary>
		/// Only TotalRecords from this unpaged request is used. It sets the page count for
		/// GetRENVITEC1AgentList.
		/// </summary>
		public static void GetAgentCounts()
		{
			LogCOM("method: " + MethodInfo.GetCurrentMethod().Name, "PROG");
			LogCOM("getting number of results and pages needed...", "RESULT");
			using (var myClient = new HttpClient())
			{
				myClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", renvitecTokenAuth1);
				// Sends a GET request to the specified Uniform Resource Identifier (URI) as an asynchronous operation.
				var GetAgentCountResponse = myClient.GetAsync(new Uri(
					string.Format(renvitecUrl1 + "/api/v1.0/assetmgmt/agents")
				)).Result;

				// PROCESS - pagination loop control
				// 2 routines: figure the number of pages we need and start in the loop condition
				// get current agent count
				// Serialize our API result json into a string to get returned values
				var APIResult_ToString = GetAgentCountResponse.Content.ReadAsStringAsync().Result;
				// Deserialize our API result string into our class properties
				KaseyaAPIMapping.GetAgentsRootObject APIResult = JsonConvert.DeserializeObject<KaseyaAPIMapping.GetAgentsRootObject>(APIResult_ToString);
				LogCOM("number of results detected in string: " + APIResult.TotalRecords, "RESULT");
				// parse our result count
				if(int.TryParse(APIResult.TotalRecords, out agentCountInt)) // We know it works
				{
					LogCOM("parsing of result count to integer successful", "INFO");
					LogCOM("number of results detected in integer: " + agentCountInt, "RESULT");
				}
				else // wasn't a valid integer string
				{
					LogCOM("parsing of result count to integer failed. aborting process", "INFO");
					ExitAPP();
				}
				// Example: 250 gives 2 full pages plus 50 remainder, so 3 pages. 200 gives exactly
				// 2.
				if (agentCountInt > agentPageCapacity)
				{
					LogCOM("more than 100 results. requires pagination factor", "INFO");
					//if we have a integer remainder then we need an extra page
					numFullPages = agentCountInt / agentPageCapacity; 
					numRemainderEntries = agentCountInt % agentPageCapacity;
					LogCOM("numFullPages: " + numFullPages, "RESULT");
					LogCOM("numRemainderEntries: " + numRemainderEntries, "RESULT");
					if (numRemainderEntries>=1)
						{
							numTotalPagesNeeded = numFullPages + 1;
							LogCOM("numTotalPagesNeeded: " + numTotalPagesNeeded, "RESULT");
						}
					else
						{
							numTotalPagesNeeded = numFullPages;
							LogCOM("numTotalPagesNeeded: " + numTotalPagesNeeded, "RESULT");						
						}
				}
				else // under 100
				{
					LogCOM("less than 100 results. does not requires pagination factor", "INFO");
					// Covers 0 to 100 agents. A count of 0 still makes one request, which then
					// logs "no results detected".
					numTotalPagesNeeded = 1;
				}
			}
		}
	}
}
