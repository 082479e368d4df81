/*
 * Defines the records that carry driver data: API version ranges, topology nodes for host routers,
 * end points and inter-domain links, firmware update progress and driver events, plus the public
 * DROM section and error code enums. Fields built from TbtApiField, RouteString or UniqueId start
 * unset and print "Invalid" until their Value is assigned, so a caller can tell a reported value
 * from one never sent. ApiVersion, SupportedApiVersions and DriverMultiApplicationEventData hold
 * plain fields instead, which start at zero or null.
 */
using System;
using System.Collections.Generic;
using ThunderboltUwdAdminProxy;
using FwUpdateDriverApi;
 
namespace ThunderboltUwdProxy
{
    // Kinds and states that the data structures below carry; nothing here reads their members.
    enum TopologyNodeType { }
    enum SecurityLevel { }
    enum EndPointState { }
    enum InterDomainConnectionState { }
    enum FirmwareUpdateState { }
    enum FirmwareUpdateCompleteStatus { }
    enum DriverEventType { }
    enum DriverMultiApplicationEventId { }

    /// <summary>
    /// A major and minor pair; both are zero until assigned.
    /// </summary>
    class ApiVersion
    {
        public UInt32 major;
        public UInt32 minor;
    }

    /// <summary>
    /// Lowest and highest supported API versions; both are null until assigned.
    /// </summary>
    class SupportedApiVersions
    {
        public ApiVersion low;
        public ApiVersion high;
    }

    /// <summary>
    /// Base of the three node kinds kept in Topology.
    /// </summary>
    class TopologyNode
    {
        public TbtApiField<TopologyNodeType> nodeType = new TbtApiField<TopologyNodeType>();
        /// <summary>
        /// Compared with RouteString.Equals, two unset routes count as different.
        /// </summary>
        public RouteString routeString = new RouteString();
    }

    // General
    class HostRouterNode : TopologyNode
    {
        public TbtApiField<string> deviceId = new TbtApiField<string>();
        public TbtApiField<bool> hostSupportsExternalGPU = new TbtApiField<bool>();
        public TbtApiField<bool> RTD3Capable = new TbtApiField<bool>();
        public TbtApiField<bool> nativeEnabled = new TbtApiField<bool>();
        public TbtApiField<byte> preBootSupported = new TbtApiField<byte>();
        public TbtApiField<byte> ProtocolVersion = new TbtApiField<byte>();
        public TbtApiField<byte> NumBootAcl = new TbtApiField<byte>();
        public TbtApiField<SecurityLevel> securityLevel = new TbtApiField<SecurityLevel>();
        /// <summary>
        /// The NVM version is held here as two separate bytes, unlike EndPointNode's string
        /// nvmVersion and the uint pair in NvmVersion.
        /// </summary>
        public TbtApiField<byte> NvmMajorVersion = new TbtApiField<byte>();
        public TbtApiField<byte> NvmMinorVersion = new TbtApiField<byte>();
        public TbtApiField<bool> AllowOnly1stDepthUsbDevice = new TbtApiField<bool>();
    }

    class EndPointNode : TopologyNode
    {
        public TbtApiField<string> modelName = new TbtApiField<string>();
        public TbtApiField<string> vendorName = new TbtApiField<string>();
        public TbtApiField<bool> DeviceCertifiedForWindows = new TbtApiField<bool>();
        public TbtApiField<bool> LinkAggregated = new TbtApiField<bool>();
        public TbtApiField<bool> FirstDepthDevice = new TbtApiField<bool>();
        public TbtApiField<bool> LaneSpeed20G = new TbtApiField<bool>();
        /// <summary>
        /// Uses UniqueId, which prints as hex with a colon after every fourth byte.
        /// </summary>
        public UniqueId uniqueID = new UniqueId();
        public TbtApiField<byte> ConnectionID = new TbtApiField<byte>();
        public TbtApiField<bool> Approved = new TbtApiField<bool>();
        public TbtApiField<bool> Rejected = new TbtApiField<bool>();
        public TbtApiField<bool> Boot = new TbtApiField<bool>();
        public TbtApiField<byte> DeviceRejectionReason = new TbtApiField<byte>();
        public TbtApiField<ushort> vendorId = new TbtApiField<ushort>();
        public TbtApiField<ushort> modelId = new TbtApiField<ushort>();
        public TbtApiField<byte> controllerNum = new TbtApiField<byte>();
        public TbtApiField<byte> numOfControllers = new TbtApiField<byte>();
        public TbtApiField<bool> RTD3Supported = new TbtApiField<bool>();
        public TbtApiField<bool> externalGpu = new TbtApiField<bool>();
        public TbtApiField<string> deviceId = new TbtApiField<string>();
        public TbtApiField<string> nvmVersion = new TbtApiField<string>();
        public TbtApiField<EndPointState> state = new TbtApiField<EndPointState>();
        public TbtApiField<UInt32> isInAcl = new TbtApiField<UInt32>();
        public TbtApiField<UInt32> devicePower = new TbtApiField<UInt32>();
        public TbtApiField<SecurityLevel> securityLevel = new TbtApiField<SecurityLevel>();
        public TbtApiField<bool> isUpdatable = new TbtApiField<bool>();
        public TbtApiField<bool> isUsb4Device = new TbtApiField<bool>();
    }

    class ApprovedConnectionData
    {
        public UniqueId uniqueID = new UniqueId();
        public TbtApiField<string> modelName = new TbtApiField<string>();
        public TbtApiField<string> vendorName = new TbtApiField<string>();
        public TbtApiField<bool> inPreBoot = new TbtApiField<bool>();
    }

    class InterDomainConnectionNode : TopologyNode
    {
        public TbtApiField<bool> approveRequired = new TbtApiField<bool>();
        public TbtApiField<bool> LinkAggregated = new TbtApiField<bool>();
        public TbtApiField<bool> LaneSpeed20G = new TbtApiField<bool>();
        /// <summary>
        /// A link between two host routers is described from both ends, each with its own unique ID
        /// and route string, alongside the routeString inherited from TopologyNode.
        /// </summary>
        public UniqueId RemoteHostRouterUniqueID = new UniqueId();
        public UniqueId LocalHostRouterUniqueID = new UniqueId();
        public RouteString LocalRouteString = new RouteString();
        public RouteString RemoteRouteString = new RouteString();
        public TbtApiField<InterDomainConnectionState> state = new TbtApiField<InterDomainConnectionState>();
        public TbtApiField<string> remoteHostName = new TbtApiField<string>();
    }

    /// <summary>
    /// The node lists start empty rather than null, so a new Topology can be enumerated at once.
    /// </summary>
    class Topology
    {
        public List<HostRouterNode> hostRouters = new List<HostRouterNode>();
        public List<EndPointNode> endPoints = new List<EndPointNode>();
        public List<InterDomainConnectionNode> interDomainConnections = new List<InterDomainConnectionNode>();
    }

    /// <summary>
    /// Comparing bytesWritten with imageLength gives the share written, for example 512 of 2048
    /// bytes is one quarter.
    /// </summary>
    class FirmwareUpdateStatus
    {
        public TbtApiField<FirmwareUpdateState> state = new TbtApiField<FirmwareUpdateState>();
        public TbtApiField<uint> bytesWritten = new TbtApiField<uint>();
        public TbtApiField<uint> imageLength = new TbtApiField<uint>();
    }

    /// <summary>
    /// Length and sequence number of a driver event, both unset until assigned.
    /// </summary>
    class DriverEventInfo
    {
        public TbtApiField<ulong> eventLength = new TbtApiField<ulong>();
        public TbtApiField<ulong> sequenceNumber = new TbtApiField<ulong>();
    }

    /// <summary>
    /// Carries the same byte counters as FirmwareUpdateStatus, together with a route string and a
    /// completion status.
    /// </summary>
    class FirmwareUpdateCompleteEventInfo
    {
        public RouteString routeString = new RouteString();
        public TbtApiField<FirmwareUpdateCompleteStatus> status = new TbtApiField<FirmwareUpdateCompleteStatus>();
        public TbtApiField<uint> bytesWritten = new TbtApiField<uint>();
        public TbtApiField<uint> imageLength = new TbtApiField<uint>();
    }

    /// <summary>
    /// type tells which event arrived; each payload beside it is a separate wrapper, so only
    /// assigned ones report Valid, and an unassigned payload's Value is null.
    /// </summary>
    class DriverEventData
    {
        public TbtApiField<DriverEventType> type = new TbtApiField<DriverEventType>();
        public TbtApiField<Topology> topologyInfo = new TbtApiField<Topology>();
        public TbtApiField<EndPointNode> endPointInfo = new TbtApiField<EndPointNode>();
        public TbtApiField<InterDomainConnectionNode> interDomainConnectionInfo = new TbtApiField<InterDomainConnectionNode>();
        public TbtApiField<FirmwareUpdateCompleteEventInfo> firmwareUpdateCompleteInfo = new TbtApiField<FirmwareUpdateCompleteEventInfo>();
    }

    /// <summary>
    /// The end point event carries only a unique ID, and the inter-domain event only the local one.
    /// </summary>
    class DriverMultiApplicationEndPointEventData
    {
        public UniqueId uniqueId = new UniqueId();
    }

    class DriverMultiApplicationInterDomainEventData
    {
        public UniqueId localUniqueId = new UniqueId();
    };

    /// <summary>
    /// These fields are not wrapped: eventId starts at the enum's zero value and both payloads
    /// start null.
    /// </summary>
    class DriverMultiApplicationEventData
    {
        public DriverMultiApplicationEventId eventId;
        public DriverMultiApplicationEndPointEventData endPointInfo;
        public DriverMultiApplicationInterDomainEventData interDomainInfo;
    };

    /// <summary>
    /// Public because IOnBoardRetimer exposes it; major and minor are set separately, so one may be
    /// valid while the other is not.
    /// </summary>
    public class NvmVersion
    {
        public TbtApiField<uint> major = new TbtApiField<uint>();
        public TbtApiField<uint> minor = new TbtApiField<uint>();
    }
}

namespace FwUpdateDriverApi
{
    /// <summary>
    /// UWD API data structures
    /// </summary>
    public enum DromSectionName
    {
        /// <summary>
        /// These names are the keys of IDrom.Sections, each mapped to that section's raw DROM
        /// bytes.
        /// </summary>
        Header = 0,
        VendorName = 1,
        ModelName = 2,
        // 3 - 8 Reserved
        ProductDescriptor = 9,
        SerialNumber = 10,
        // 11 - 47 Reserved
        VendorSpecificOnBoardRetimers = 48,
    };

    /// <summary>
    /// Backed by uint, so casting gives the numeric code, for example SDK_NO_DRIVER is 551.
    /// </summary>
    public enum ErrorCode : uint
    {
        SDK_DRIVER_COMMUNICATION_ERROR = 549,
        SDK_ERROR_DURING_IMAGE_UPDATE = 550,
        SDK_NO_DRIVER = 551,
        SDK_AUTHENTICATION_FAIL = 552,
        SDK_FW_UPDATE_TIMEOUT = 553,
        SDK_FW_UPDATE_MORE_THAN_ONE_HANDLE_OPEN = 554,
        SDK_DRIVER_API_UNKNOWN = 555,
        SDK_ADAPTER_TYPE_NOT_SUPPORTED = 557,
        SDK_RETIMER_SIDEBAND_OPERATION_FAIL = 558,
        SDK_RETIMER_IMAGE_FORMAT_ERROR = 559,
        SDK_RETIMER_ACCESS_NOT_SUPPORTED = 560,
        SDK_OPERATION_IS_NOT_SUPPORTED = 561,
        SDK_NO_READ_DROM_SUPPORT = 562,
        SDK_SW_CM_COMMUNICATION_ERROR = 563,
        SDK_NO_DEVICES = 564
    }
}
