/*
 * Holds plain nested data classes, with no methods, that give typed shapes to JSON handled by
 * Newtonsoft.Json, which matches JSON member names to property names. Each class whose name ends
 * in RootObject is a response wrapper with Result, ResponseCode, Status and Error. The list
 * wrappers and GetMachineGroupRootObject also carry TotalRecords. Result is a single item object,
 * a list of items or a bare string. Item classes nest further classes for contact details, custom
 * fields, attributes and audit sections. Nearly every value is a string, but a few audit fields
 * are int or DateTime and need non-null, parseable JSON to bind.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;


namespace IxtaLia
{
    /// <summary>
    /// Acts only as a container: its nested classes are not tied to an instance, so outside code
    /// names them as KaseyaAPIMapping.GetAgentsRootObject and so on and creates or deserializes
    /// them directly.
    /// </summary>
    public class KaseyaAPIMapping
    {
        /// <summary>
        /// Empty constructor; the container holds no state, so constructing it has no effect on the
        /// nested types.
        /// </summary>
        public KaseyaAPIMapping() { }
        public partial class GetAgentsRootObject
        {
            /// <summary>
            /// TotalRecords, like most values here, is a string, so a JSON number such as 25 is
            /// stored as the text "25" and must be parsed before any arithmetic.
            /// </summary>
            public string TotalRecords { get; set; }
            /// <summary>
            /// Stays null when the JSON has no Result member, so callers that loop over it need a
            /// null check; an empty JSON array gives an empty list instead.
            /// </summary>
            public List<GetAgentsResult> Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

       
        /// <summary>
        /// One agent record; every field is a string, including counts and sizes such as RamMBytes
        /// and CpuCount, unlike the int fields in GetAuditSummaryCPURAM.
        /// </summary>
        public  class GetAgentsResult
        {
            public string AgentId { get; set; }
            public string AgentName { get; set; }
            public string Online { get; set; }
            public string OSType { get; set; }
            public string OSInfo { get; set; }
            public string OrgId { get; set; }
            public string MachineGroupId { get; set; }
            public string MachineGroup { get; set; }
            public string ComputerName { get; set; }
            public string IPv6Address { get; set; }
            public string IPAddress { get; set; }
            public string OperatingSystem { get; set; }
            public string OSVersion { get; set; }
            public string LastLoggedInUser { get; set; }
            public string LastRebootTime { get; set; }
            public string LastCheckInTime { get; set; }
            public string Country { get; set; }
            public string CurrentUser { get; set; }
            public string Contact { get; set; }
            public string TimeZone { get; set; }
            public string RamMBytes { get; set; }
            public string CpuCount { get; set; }
            public string CpuSpeed { get; set; }
            public string CpuType { get; set; }
            public string DomainWorkgroup { get; set; }
            public string AgentFlags { get; set; }
            public string AgentVersion { get; set; }
            public string ToolTipNotes { get; set; }
            public string ShowToolTip { get; set; }
            public string DefaultGateway { get; set; }
            public string DNSServer1 { get; set; }
            public string DNSServer2 { get; set; }
            public string DHCPServer { get; set; }
            public string PrimaryWINS { get; set; }
            public string SecondaryWINS { get; set; }
            public string ConnectionGatewayIP { get; set; }
            public string FirstCheckIn { get; set; }
            public string PrimaryKServer { get; set; }
            public string SecondaryKServer { get; set; }
            /// <summary>
            /// Points at an empty class, so only whether an Attributes object was present survives
            /// deserialization.
            /// </summary>
            public GetAgentsAttributes Attributes { get; set; }
        }

        /// <summary>
        /// Has no properties; under Newtonsoft.Json's default handling of unmatched members, every
        /// member inside the JSON object is skipped rather than causing an error.
        /// </summary>
        public class GetAgentsAttributes
        {
        }

        public partial class GetOrganizationsRootObject
        {
            public string TotalRecords { get; set; }
            /// <summary>
            /// Same null-when-absent rule as GetAgentsRootObject.Result.
            /// </summary>
            public List<GetOrganizationsResult> Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

        /// <summary>
        /// Same shape as GetOrganizationResult but a separate type, so values from the list wrapper
        /// and the single-item wrapper can't be assigned to each other without copying field by
        /// field. Their Attributes types also differ, and only the single-item one captures
        /// ConfiguredForBMS.
        /// </summary>
        public class GetOrganizationsResult
        {
            public string OrgId { get; set; }
            public string OrgName { get; set; }
            public string OrgRef { get; set; }
            public string OrgType { get; set; }
            public string DefaultDepartmentName { get; set; }
            public string DefaultMachineGroupName { get; set; }
            public string ParentOrgId { get; set; }
            public string Website { get; set; }
            public string NoOfEmployees { get; set; }
            public string AnnualRevenue { get; set; }
            public GetOrganizationsContactInfo ContactInfo { get; set; }
            /// <summary>
            /// Each entry is a FieldName and FieldValue pair; the list is null when the JSON omits
            /// CustomFields.
            /// </summary>
            public List<GetOrganizationsCustomField> CustomFields { get; set; }
            public GetOrganizationsAttributes Attributes { get; set; }


        }

        public class GetOrganizationsContactInfo
        {
            public string PreferredContactMethod { get; set; }
            public string PrimaryPhone { get; set; }
            public string PrimaryFax { get; set; }
            public string PrimaryEmail { get; set; }
            public string Country { get; set; }
            public string Street { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string ZipCode { get; set; }
            public string PrimaryTextMessagePhone { get; set; }
        }

        public partial class GetOrganizationsCustomField
        {
            public string FieldName { get; set; }
            public string FieldValue { get; set; }
        }

        public class GetOrganizationsAttributes
        {
        }

    
        public partial class AddOrganizationResultsRootObject
        {
            /// <summary>
            /// Result is a bare string rather than an object or list, so the response's result
            /// value lands as text in this one property.
            /// </summary>
            public string Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

        /// <summary>
        /// Single-item wrapper: Result is one object and there is no TotalRecords, unlike
        /// GetOrganizationsRootObject.
        /// </summary>
        public class GetOrganizationRootObject
        {
            public GetOrganizationResult Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

        public partial class GetOrganizationResult
        {
            public string OrgId { get; set; }
            public string OrgName { get; set; }
            public string OrgRef { get; set; }
            public string OrgType { get; set; }
            public string DefaultDepartmentName { get; set; }
            public string DefaultMachineGroupName { get; set; }
            public string ParentOrgId { get; set; }
            public string Website { get; set; }
            public string NoOfEmployees { get; set; }
            public string AnnualRevenue { get; set; }
            public GetOrganizationContactInfo ContactInfo { get; set; }
            public List<GetOrganizationCustomFields> CustomFields { get; set; }
            public GetOrganizationAttributes Attributes { get; set; }


        }

        public class GetOrganizationContactInfo
        {
            public string PreferredContactMethod { get; set; }
            public string PrimaryPhone { get; set; }
            public string PrimaryFax { get; set; }
            public string PrimaryEmail { get; set; }
            public string Country { get; set; }
            public string Street { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string ZipCode { get; set; }
            public string PrimaryTextMessagePhone { get; set; }
        }

        public partial class GetOrganizationCustomFields
        {
            public string FieldName { get; set; }
            public string FieldValue { get; set; }
        }

        public partial class GetOrganizationAttributes
        {
           /// <summary>
           /// The only attribute this code captures; other members of the JSON Attributes object
           /// are skipped, and the value is kept as a string.
           /// </summary>
           public string ConfiguredForBMS { get; set; }
           
        }
        public partial class GetMachineGroupRootObject
        {
            /// <summary>
            /// Result is a single GetMachineGroupResult, yet the wrapper still carries
            /// TotalRecords; it matches GetMachineGroupsRootObject field for field apart from
            /// Result being one object instead of a list.
            /// </summary>
            public GetMachineGroupResult Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
            public string TotalRecords { get; set; }
        }

        public partial class GetMachineGroupsRootObject
        {
            /// <summary>
            /// Same envelope as the single-group wrapper, with Result as a list that is null when
            /// absent.
            /// </summary>
            public List<GetMachineGroupResult> Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
            public string TotalRecords { get; set; }
        }
        /// <summary>
        /// Item type shared by both the single and the list machine-group wrappers, so any change
        /// to it affects both.
        /// </summary>
        public class GetMachineGroupResult
        {
            public string MachineGroupId { get; set; }          
            public string MachineGroupName { get; set; }
            public string ParentMachineGroupId { get; set; }
            public string OrgId { get; set; }
            /// <summary>
            /// Unlike the other Attributes properties, this one is a string, so only a scalar JSON
            /// value binds to it; a JSON object here would not deserialize into a string.
            /// </summary>
            public string Attributes { get; set; }
        }

        public class AddMachineGroupRootObject
        {
            /// <summary>
            /// Result is a plain string, as in AddOrganizationResultsRootObject.
            /// </summary>
            public string Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

        /// <summary>
        /// List wrapper whose items are flat audit summaries; compare GetAuditSummaryRootObject,
        /// which splits similarly named fields into nested groups with some int and DateTime types.
        /// </summary>
        public class GetAuditSummariesRootObject
        {
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
            public string TotalRecords { get; set; }
            public List<GetAuditSummariesResult> Result { get; set; }
        }

        public partial class GetAuditSummariesResult
        {
            /// <summary>
            /// Flat record: hardware, network and time details sit side by side as strings, so
            /// values such as DhcpEnabled or RamMBytes need parsing, whereas
            /// GetAuditSummaryNetworkInfo and GetAuditSummaryCPURAM hold them as ints.
            /// </summary>
            public string AgentGuid { get; set; }
            public string DisplayName { get; set; }
            public string TimezoneOffset { get; set; }
            public string CurrentLogin { get; set; }
            public string AgentType { get; set; }
            public string RebootTime { get; set; }
            public string LastCheckinTime { get; set; }
            public string GroupName { get; set; }
            public string FirstCheckinTime { get; set; }
            public string TimeZone { get; set; }
            public string WorkgroupDomainType { get; set; }
            public string WorkgroupDomainName { get; set; }
            public string ComputerName { get; set; }
            public string DnsComputerName { get; set; }
            public string OsType { get; set; }
            public string OsInfo { get; set; }
            public string IpAddress { get; set; }
            public string Ipv6Address { get; set; }
            public string SubnetMask { get; set; }
            public string DefaultGateway { get; set; }
            public string ConnectionGatewayIp { get; set; }
            public string GatewayCountry { get; set; }
            public string MacAddress { get; set; }
            /// <summary>
            /// Two separate DNS fields here, whereas GetAuditSummaryNetworkInfo has a single
            /// DnsServer string.
            /// </summary>
            public string DnsServer1 { get; set; }
            public string DnsServer2 { get; set; }
            public string DhcpEnabled { get; set; }
            public string DhcpServer { get; set; }
            public string WinsEnabled { get; set; }
            public string PrimaryWinsServer { get; set; }
            public string SecondaryWinsServer { get; set; }
            public string CpuType { get; set; }
            public string CpuSpeed { get; set; }
            public string CpuCount { get; set; }
            public string RamMBytes { get; set; }
            public string AgentVersion { get; set; }
            public string LastLoginName { get; set; }
            public string LoginName { get; set; }
            public string PrimaryKServer { get; set; }
            public string SecondaryKServer { get; set; }
            public string QuickCheckinPeriod { get; set; }
            public string ContactName { get; set; }
            public string ContactEmail { get; set; }
            public string ContactPhone { get; set; }
            public string ContactNotes { get; set; }
            public string Manufacturer { get; set; }
            public string ProductName { get; set; }
            public string SystemVersion { get; set; }
            public string SystemSerialNumber { get; set; }
            public string ChassisSerialNumber { get; set; }
            public string ChassisAssetTag { get; set; }
            public string ExternalBusSpeed { get; set; }
            public string MaxMemorySize { get; set; }
            public string MemorySlots { get; set; }
            public string ChassisManufacturer { get; set; }
            public string ChassisType { get; set; }
            public string ChassisVersion { get; set; }
            public string MotherboardManufacturer { get; set; }
            public string MotherboardProduct { get; set; }
            public string MotherboardVersion { get; set; }
            public string MotherboardSerialNumber { get; set; }
            public string ProcessorFamily { get; set; }
            public string ProcessorManufacturer { get; set; }
            public string ProcessorVersion { get; set; }
            public string ProcessorMaxSpeed { get; set; }
            public string ProcessorCurrentSpeed { get; set; }
            public string FreeSpace { get; set; }
            public string UsedSpace { get; set; }
            public string TotalSize { get; set; }
            public string NumberOfDrives { get; set; }
        }

        /// <summary>
        /// Single-summary wrapper: one nested Result and no TotalRecords.
        /// </summary>
        public class GetAuditSummaryRootObject
        {
            public GetAuditSummaryResult Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }

        public partial class GetAuditSummaryResult
        {
            /// <summary>
            /// These two audit times stay strings, while the moments in GetAuditSummaryTimeInfo are
            /// parsed into DateTime.
            /// </summary>
            public string LastAudit { get; set; }
            public string NextAudit { get; set; }
            public GetAuditSummarySystemInfo SystemInfo { get; set; }
            public GetAuditSummaryNetworkInfo NetworkInfo { get; set; }
            public GetAuditSummaryTimeInfo TimeInfo { get; set; }
            public GetAuditSummaryChassis Chassis { get; set; }
            public GetAuditSummaryMotherboard Motherboard { get; set; }
            public GetAuditSummaryBIOS BIOS { get; set; }
            public GetAuditSummaryCPURAM CPURAM { get; set; }
            /// <summary>
            /// Each of these lists is null when its JSON member is absent and empty when it is an
            /// empty array.
            /// </summary>
            public List<GetAuditSummaryOnBoardDevices> OnBoardDevices { get; set; }
            public List<GetAuditSummaryPortConnectors> PortConnectors { get; set; }
            public List<GetAuditSummaryMemoryDevices> MemoryDevices { get; set; }
            public List<GetAuditSummarySystemSlots> SystemSlots { get; set; }
            /// <summary>
            /// Both point at empty classes, so any members inside those JSON objects are skipped
            /// and only their presence is kept.
            /// </summary>
            public GetAuditSummaryCustomFields CustomFields { get; set; }
            public GetAuditSummaryAttributes Attributes { get; set; }
        }

       public partial class GetAuditSummarySystemInfo
        {
            public string Manufacturer { get; set; }
            public string ProductName { get; set; }
            public string Version { get; set; }
            public string SysSerialNumber { get; set; }
        }

        public partial class GetAuditSummaryNetworkInfo
        {
            public string IpAddress { get; set; }
            public string Ipv6Address { get; set; }
            public string SubnetMask { get; set; }
            public string DefaultGateway { get; set; }
            public string ConnectionGatewayIp { get; set; }
            public string Country { get; set; }
            public string MacAddr { get; set; }
            /// <summary>
            /// Non-nullable int, as is WINsEnabled below: a JSON 1 gives 1, an absent member leaves
            /// 0, and a JSON null makes Newtonsoft.Json throw during deserialization.
            /// </summary>
            public int DhcpEnabled { get; set; }
            public string DhcpServer { get; set; }
            public string DnsServer { get; set; }
            public int WINsEnabled { get; set; }
            public string PrimaryWINS { get; set; }
            public string SecondaryWINS { get; set; }
        }

        public partial class GetAuditSummaryTimeInfo
        {
            /// <summary>
            /// Non-nullable DateTime values: an absent member leaves DateTime.MinValue and a JSON
            /// null throws during deserialization. AgentTimeZone is kept apart as text, and nothing
            /// here applies it to these values.
            /// </summary>
            public DateTime KServerTime { get; set; }
            public DateTime AgentTime { get; set; }
            public DateTime LastCheckin { get; set; }
            public DateTime LastReboot { get; set; }
            public DateTime FirstCheckin { get; set; }
            public string AgentTimeZone { get; set; }
        }

        public partial class GetAuditSummaryChassis
        {
            public string ChassisManufacturer { get; set; }
            public string ChassisType { get; set; }
            public string ChassisVersion { get; set; }
            public string ChassisSerialNumber { get; set; }
            public string ChassisAssetTag { get; set; }
        }

        public partial class GetAuditSummaryMotherboard
        {
            public string MotherboardManufacturer { get; set; }
            public string MotherboardProduct { get; set; }
            public string MotherboardVersion { get; set; }
            public string MotherboardSerialNumber { get; set; }
            public string ExternalBusSpeed { get; set; }
        }

        public partial class GetAuditSummaryBIOS
        {
            public string BiosVendor { get; set; }
            public string BiosVersion { get; set; }
            /// <summary>
            /// Same DateTime rules as GetAuditSummaryTimeInfo: absent gives DateTime.MinValue, null
            /// throws.
            /// </summary>
            public DateTime BiosReleaseDate { get; set; }
        }

        public partial class GetAuditSummaryCPURAM
        {
            public string ProcessorManufacturer { get; set; }
            public string ProcessorFamily { get; set; }
            public string ProcessorVersion { get; set; }
            public string ProcessorMaxSpeed { get; set; }
            public string ProcessorCurrentSpeed { get; set; }
            public string CpuDescription { get; set; }
            /// <summary>
            /// These three counts are non-nullable ints, so they read as 0 when absent and fail on
            /// null, while the processor speed fields above stay strings.
            /// </summary>
            public int CpuCount { get; set; }
            public int CpuSpeedMHz { get; set; }
            public int RamMBytes { get; set; }
            public string MaxMemorySize { get; set; }
            public string MemorySlots { get; set; }
        }

        public partial class GetAuditSummaryOnBoardDevices
        {
            public string Type { get; set; }
            public string Description { get; set; }
        }

        public partial class GetAuditSummaryPortConnectors
        {
            public string InternalRef { get; set; }
            public string ExternalRef { get; set; }
            public string ConnectionType { get; set; }
            public string PortType { get; set; }
        }
        public partial class GetAuditSummaryMemoryDevices
        {
            public string Size { get; set; }
            public string Form { get; set; }
            public string DeviceLocation { get; set; }
            public string BankLocation { get; set; }
            public string Type { get; set; }
            public string Detail { get; set; }
            public string Speed { get; set; }
        }

        public partial class GetAuditSummarySystemSlots
        {
            public string Designator { get; set; }
            public string Type { get; set; }
            public string Usage { get; set; }
            /// <summary>
            /// ID is the only int in this class; a missing value reads as 0, so a real 0 can't be
            /// told apart from an absent ID.
            /// </summary>
            public int ID { get; set; }
        }

        public partial class GetAuditSummaryCustomFields
        {
        }

        public partial class GetAuditSummaryAttributes
        {
        }


        /// <summary>
        /// Carries no Result, ResponseCode, Status or Error envelope, unlike the response wrappers,
        /// and holds only PartitionId and MachineGroupName.
        /// </summary>
        public class AgentInstallPackageCreateObject
        {
            public string PartitionId { get; set; }
            public string MachineGroupName { get; set; }
        }

        public class APHRootObject
        {
            public string TotalRecords { get; set; }
            public List<AgentProcedureHistoryObject> Result { get; set; }
            public string ResponseCode { get; set; }
            public string Status { get; set; }
            public string Error { get; set; }
        }
        
        public partial class AgentProcedureHistoryObject
        {
            public string ScriptName { get; set; }
            public string LastExecutionTime { get; set; }
            /// <summary>
            /// This Status belongs to one history entry and is separate from the wrapper's own
            /// Status in APHRootObject.
            /// </summary>
            public string Status { get; set; }
            public string Admin { get; set; }

        }

        /// <summary>
        /// The only class here with explicit JSON names, and one with no response envelope.
        /// </summary>
        public class CustomFieldContent
        {
            /// <summary>
            /// JsonProperty pins the JSON member names to key and value, so renaming the C#
            /// properties does not change the JSON they read or write.
            /// </summary>
            [JsonProperty("key")]
            public string key { get; set; }
            [JsonProperty("value")]
            public string value { get; set; }
        }


    }
}
