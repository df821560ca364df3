/*
 * Collects hardware, screen, quality-setting and language values for debugging. Unity's
 * SystemInfo, Screen, QualitySettings and Application supply these values when an instance is
 * constructed, and they are kept as nullable read-only properties. The public constructor queries
 * each value in its own try/catch, so a query that throws leaves only that property null.
 * RpcSerializer writes the properties to a uLink BitStream in a fixed order, and RpcDeserializer
 * reads them back in the same order into an instance made by the private constructor, so the two
 * methods must always be edited together. ToString renders one "Name: value" line per property for
 * logs, printing "<null>" where no value was captured.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using uLink;

/// <summary>
/// Device and environment information sent from the client that is used for debugging
/// </summary>
public class ClientSystemInfo
{
	#region Helpers

	/// <summary>
	/// Placeholder that ToString prints for a property holding null, and for an empty Resolutions
	/// or QualitySettingsNames array. WriteNullableString has a parameter with the same name that
	/// hides this constant inside that method.
	/// </summary>
	private const string nullString = "<null>";

	#endregion

	#region Properties

	/// <summary>
	/// Uniquely identifies the client's device
	/// </summary>
	public string DeviceUniqueIdentifier { get; private set; }

	/// <summary>
	/// The web browser version from the user agent header string
	/// </summary>
	public string WebBrowser { get; private set; }

	/// <summary>
	/// Returns the model of the device, the platform reference page https://developer.apple.com/library/ios/documentation/DeviceInformation/Reference/iOSDeviceCompatibility/DeviceCompatibilityMatrix/DeviceCompatibilityMatrix.html
	/// </summary>
	public string DeviceModel { get; private set; }

	/// <summary>
	/// The name of the device
	/// </summary>
	public string DeviceName { get; private set; }

	/// <summary>
	/// Filled from SystemInfo.deviceType, and null if that query threw. WriteNullableEnum sends it
	/// as a presence flag plus the enum's int value, so sender and receiver must agree on the
	/// enum's numeric values.
	/// </summary>
	public DeviceType? _DeviceType { get; private set; } // Replicates UnityEngine.SystemInfo.deviceType

	/// <summary>
	/// The identifier code of the graphics device.
	/// </summary>
	public int? GraphicsDeviceID { get; private set; }

	/// <summary>
	/// The name of the graphics device.
	/// </summary>
	public string GraphicsDeviceName { get; private set; }

	/// <summary>
	/// The graphics device vendor as reported by the GPU card.
	/// </summary>
	public string GraphicsDeviceVendor { get; private set; }

	/// <summary>
	/// The identifier code of the graphics device vendor.
	/// </summary>
	public int? GraphicsDeviceVendorID { get; private set; }

	/// <summary>
	/// The GPU version type
	/// </summary>
	public string GraphicsDeviceVersion { get; private set; }

	/// <summary>
	/// Amount of video memory on the video card
	/// </summary>
	public int? GraphicsMemorySize { get; private set; }

	/// <summary>
	/// Approximate "fillrate" of the graphics card
	/// </summary>
	public int? GraphicsPixelFillrate { get; private set; }

	/// <summary>
	/// What level of shader is supported by the graphics card
	/// </summary>
	public int? GraphicsShaderLevel { get; private set; }

	/// <summary>
	/// The maximum texture size supported by the video card
	/// </summary>
	public int? MaxTextureSize { get; private set; }

	/// <summary>
	/// Taken from SystemInfo.npotSupport, and null when the query threw. Like the other enum
	/// properties it travels as an int, so both ends need the same enum definition.
	/// </summary>
	public NPOTSupport? _NPOTSupport { get; private set; } // Replicates UnityEngine.SystemInfo.npotSupport

	/// <summary>
	/// The operating system name with version
	/// </summary>
	public string OperatingSystem { get; private set; }

	/// <summary>
	/// The number of processors the device that is running on is equipped with
	/// </summary>
	public int? ProcessorCount { get; private set; }

	/// <summary>
	/// The processor name
	/// </summary>
	public string ProcessorType { get; private set; }

	/// <summary>
	/// How many simultaneous render targets are supported
	/// </summary>
	public int? SupportedRenderTargetCount { get; private set; }

	/// <summary>
	/// Are 3D (volume) textures supported
	/// </summary>
	public bool? Supports3DTextures { get; private set; }

	/// <summary>
	/// Does the device have an accelerometer
	/// </summary>
	public bool? SupportsAccelerometer { get; private set; }

	/// <summary>
	/// Are compute shaders supported?
	/// </summary>
	public bool? SupportsComputeShaders { get; private set; }

	/// <summary>
	/// Does this device have a built in gyroscope
	/// </summary>
	public bool? SupportsGyroscope { get; private set; }

	/// <summary>
	/// Are screen effects supported (like blur, color correction, edge detection, etc)
	/// </summary>
	public bool? SupportsImageEffects { get; private set; }

	/// <summary>
	/// Does the device support the ability to instance geometry
	/// </summary>
	public bool? SupportsInstancing { get; private set; }

	/// <summary>
	/// Does the device have location services available (does not mean the player will allow the game to use them though)
	/// </summary>
	public bool? SupportsLocationService { get; private set; }

	/// <summary>
	/// Are render textures supported
	/// </summary>
	public bool? SupportsRenderTextures { get; private set; }

	/// <summary>
	/// Are shadows supported
	/// </summary>
	public bool? SupportsShadows { get; private set; }

	/// <summary>
	/// Number of stencil bits (0 if stencil buffer isn't available).
	/// </summary>
	public int? SupportsStencil { get; private set; }

	/// <summary>
	/// Are vertex programs are supported
	/// </summary>
	public bool? SupportsVertexPrograms { get; private set; }

	/// <summary>
	/// Does the device have a built in vibration motor
	/// </summary>
	public bool? SupportsVibration { get; private set; }

	/// <summary>
	/// The amount of system memory on the device
	/// </summary>
	public int? SystemMemorySize { get; private set; }

	// **** Querying target format capabilities. The obtained values indicate if given RenderTextureFormat is supported by the current hardware/driver/OS combination. ****

	/// <summary>
	/// Is RenderTextureFormat.ARGB32 supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGB32 { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.Depth supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatDepth { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.ARGBHalf Supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGBHalf { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RGB565 supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRGB565 { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.ARGB4444 supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGB4444 { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.ARGB1555 supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGB1555 { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.Default supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatDefault { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.DefaultHDR supported
	/// </summary>
	public bool? SupportsRenderTextureFormatDefaultHDR { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.ARGBFloat supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGBFloat { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RGFloat supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRGFloat { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RGHalf supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRGHalf { get; private set; } // Indicate if RenderTextureFormat.RGHalf is supported.

	/// <summary>
	/// Is RenderTextureFormat.RFloat supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRFloat { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RHalf supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRHalf { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.R8 supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatR8 { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.ARGBInt supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatARGBInt { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RGInt supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRGInt { get; private set; }

	/// <summary>
	/// Is RenderTextureFormat.RInt supported?
	/// </summary>
	public bool? SupportsRenderTextureFormatRInt { get; private set; }// Replicates the UnityEngine.SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat)

	/// <summary>
	/// Returns the width in pixels of the Screen (Read Only).
	/// </summary>
	public int? ScreenWidth { get; private set; }

	/// <summary>
	/// Returns the height in pixels of the Screen (Read Only).
	/// </summary>
	public int? ScreenHeight { get; private set; }

	/// <summary>
	/// From Screen.currentResolution. WriteNullableResolution serializes it as a flag followed by
	/// height, refresh rate and width as three Int32 values, in that order. ToString prints it
	/// through the ToLoggableString extension.
	/// </summary>
	public Resolution? CurrentResolution { get; private set; }

	/// <summary>
	/// Returns the current DPI of the screen (Read Only).
	/// </summary>
	public float? DPI { get; private set; }

	/// <summary>
	/// Is the game running in fullscreen mode.
	/// </summary>
	public bool? FullScreen { get; private set; }

	/// <summary>
	/// From Screen.resolutions. An empty array is written the same way as null, as a single false
	/// flag. After a round trip an empty list therefore arrives as null, and ToString prints
	/// "&lt;null&gt;" for both.
	/// </summary>
	public Resolution[] Resolutions { get; private set; }

	/// <summary>
	/// Returns the current QualityLevel (Read Only).
	/// </summary>
	public int? CurrentQualityLevel { get; private set; }

	/// <summary>
	/// Returns the current color space that the project is using (Read Only).
	/// </summary>
	public ColorSpace? ActiveColorSpace { get; private set; }

	/// <summary>
	/// Enum for all kinds of texture anisotropic filtering modes.
	/// </summary>
	public AnisotropicFiltering? AnisotropicFilteringMode { get; private set; }

	/// <summary>
	/// How many times should be fullscreen buffers be multisampled (1, 2, 4 or 8).
	/// </summary>
	public int? AntiAliasing { get; private set; }

	/// <summary>
	/// The number of bone influences used by Skinned mesh renderers.
	/// </summary>
	public BlendWeights? _BlendWeights { get; private set; }

	/// <summary>
	/// The desired color space
	/// </summary>
	public ColorSpace? DesiredColorSpace { get; private set; }

	/// <summary>
	/// The global LOD bias.
	/// </summary>
	public float? LODBias { get; private set; }

	/// <summary>
	/// When set texture resolution limiter is reduced by given amount of steps.
	/// </summary>
	public int? MasterTextureLimit { get; private set; }

	/// <summary>
	/// The maximum LOD level enabled by the global setting for LOD bias.
	/// </summary>
	public int? MaximumLODLevel { get; private set; }

	/// <summary>
	/// The number of queued frames the graphics driver is allowed to create.
	/// </summary>
	public int? MaxQueuedFrames { get; private set; }

	/// <summary>
	/// Particle raycast budget.
	/// </summary>
	public int? ParticleRaycastBudget { get; private set; }

	/// <summary>
	/// The maximum number of pixel lights that should affect any object.
	/// </summary>
	public int? PixelLightCount { get; private set; }

	/// <summary>
	/// The amount of shadow cascades, when using Cascaded Shadow Maps. Set to 1 or 2 to use smaller number of cascades. NB: Cascaded Shadow Maps have to be supported, in order for this value to be usable.
	/// </summary>
	public int? ShadowCascades { get; private set; }

	/// <summary>
	/// Shadow drawing distance.
	/// </summary>
	public float? ShadowDistance { get; private set; }

	/// <summary>
	/// From QualitySettings.shadowProjection, and null when that query threw. Sent as an int
	/// through WriteNullableEnum, like the other enum-typed settings.
	/// </summary>
	public ShadowProjection? _ShadowProjection { get; private set; }

	/// <summary>
	/// Whether soft vegetation is enabled.
	/// </summary>
	public bool? SoftVegetation { get; private set; }

	/// <summary>
	/// The VSync Count.
	/// </summary>
	public int? vSyncCount { get; private set; }

	/// <summary>
	/// The list of level names.
	/// </summary>
	public string[] QualitySettingsNames { get; private set; }

	/// <summary>
	/// Returns the language the user's operating system is set to
	/// </summary>
	public SystemLanguage? _SystemLanguage { get; private set; }

	/// <summary>
	/// A plain string rather than an enum. It is null when the GetPlatform call throws, including
	/// the NullReferenceException raised if ClientLoader.Instance is null. It is the last field
	/// written to the stream.
	/// </summary>
	public string _RuntimePlatform { get; private set; } // Replicates ClientLoader.Instance.GetPlatform()

	#endregion

	#region Private constructors

	/// <summary>
	/// Only RpcDeserializer uses this, so a received instance is built without querying the local
	/// machine. Every property stays null until the stream fills it.
	/// </summary>
	private ClientSystemInfo()
	{
	}

	#endregion

	#region Public constructors

	/// <summary>
	/// Takes a snapshot of the current device at construction time. Later changes, such as a
	/// resolution switch or a new quality level, are not reflected. The identifier is required; the
	/// browser string is optional.
	/// </summary>
	public ClientSystemInfo(string _deviceUniqueIdentifier, string webBrowser)
	{
		// Rejects the identifier when the IsNullOrWhiteSpace extension reports true. This is the
		// one field RpcSerializer writes without a presence flag, and RpcDeserializer checks it
		// again on arrival.
		if (_deviceUniqueIdentifier.IsNullOrWhiteSpace())
		{
			// The same ArgumentNullException type is thrown for a whitespace-only identifier, not
			// only for null.
			throw new ArgumentNullException("_deviceUniqueIdentifier");
		}

		// Stored as given. It is written to the stream with plain WriteString, so this check is
		// what keeps the first field of every message usable.
		this.DeviceUniqueIdentifier = _deviceUniqueIdentifier;
		// May be null. It is written with a presence flag, so a null value survives the round trip
		// as null.
		this.WebBrowser = webBrowser;

		// Each query has its own try/catch. If the platform cannot provide one value, or the call
		// throws, only that property becomes null; the constructor and the remaining queries still
		// run. The explicit null in each catch matches the default the property already holds.
		try { this.DeviceModel = SystemInfo.deviceModel; } catch (Exception) { this.DeviceModel = null; }
		try { this.DeviceName = SystemInfo.deviceName; } catch (Exception) { this.DeviceName = null; }
		// Enum values are stored as nullable enums. This lets a failed query stay distinct from
		// any real member, including one whose numeric value is zero.
		try { this._DeviceType = SystemInfo.deviceType; } catch (Exception) { this._DeviceType = null; }
		// Integer hardware values use int? for the same reason. A zero reported by the platform
		// stays different from a value that could not be read.
		try { this.GraphicsDeviceID = SystemInfo.graphicsDeviceID; } catch (Exception) { this.GraphicsDeviceID = null; }
		try { this.GraphicsDeviceName = SystemInfo.graphicsDeviceName; } catch (Exception) { this.GraphicsDeviceName = null; }
		try { this.GraphicsDeviceVendor = SystemInfo.graphicsDeviceVendor; } catch (Exception) { this.GraphicsDeviceVendor = null; }
		try { this.GraphicsDeviceVendorID = SystemInfo.graphicsDeviceVendorID; } catch (Exception) { this.GraphicsDeviceVendorID = null; }
		try { this.GraphicsDeviceVersion = SystemInfo.graphicsDeviceVersion; } catch (Exception) { this.GraphicsDeviceVersion = null; }
		try { this.GraphicsMemorySize = SystemInfo.graphicsMemorySize; } catch (Exception) { this.GraphicsMemorySize = null; }
		try { this.GraphicsPixelFillrate = SystemInfo.graphicsPixelFillrate; } catch (Exception) { this.GraphicsPixelFillrate = null; }
		try { this.GraphicsShaderLevel = SystemInfo.graphicsShaderLevel; } catch (Exception) { this.GraphicsShaderLevel = null; }
		try { this.MaxTextureSize = SystemInfo.maxTextureSize; } catch (Exception) { this.MaxTextureSize = null; }
		try { this._NPOTSupport = SystemInfo.npotSupport; } catch (Exception) { this._NPOTSupport = null; }
		try { this.OperatingSystem = SystemInfo.operatingSystem; } catch (Exception) { this.OperatingSystem = null; }
		try { this.ProcessorCount = SystemInfo.processorCount; } catch (Exception) { this.ProcessorCount = null; }
		try { this.ProcessorType = SystemInfo.processorType; } catch (Exception) { this.ProcessorType = null; }
		try { this.SupportedRenderTargetCount = SystemInfo.supportedRenderTargetCount; } catch (Exception) { this.SupportedRenderTargetCount = null; }
		// Capability flags are bool?, giving three states: true, false, or null when the query
		// threw. The deserializer reads them back as bool? to keep the third state.
		try { this.Supports3DTextures = SystemInfo.supports3DTextures; } catch (Exception) { this.Supports3DTextures = null; }
		try { this.SupportsAccelerometer = SystemInfo.supportsAccelerometer; } catch (Exception) { this.SupportsAccelerometer = null; }
		try { this.SupportsComputeShaders = SystemInfo.supportsComputeShaders; } catch (Exception) { this.SupportsComputeShaders = null; }
		try { this.SupportsGyroscope = SystemInfo.supportsGyroscope; } catch (Exception) { this.SupportsGyroscope = null; }
		try { this.SupportsImageEffects = SystemInfo.supportsImageEffects; } catch (Exception) { this.SupportsImageEffects = null; }
		try { this.SupportsInstancing = SystemInfo.supportsInstancing; } catch (Exception) { this.SupportsInstancing = null; }
		try { this.SupportsLocationService = SystemInfo.supportsLocationService; } catch (Exception) { this.SupportsLocationService = null; }
		try { this.SupportsRenderTextures = SystemInfo.supportsRenderTextures; } catch (Exception) { this.SupportsRenderTextures = null; }
		try { this.SupportsShadows = SystemInfo.supportsShadows; } catch (Exception) { this.SupportsShadows = null; }
		// Unlike its neighbours this is an int (the stencil bit count), so it is written and read
		// as int? rather than bool?. Changing its type means changing both the serializer line and
		// the deserializer line.
		try { this.SupportsStencil = SystemInfo.supportsStencil; } catch (Exception) { this.SupportsStencil = null; }
		try { this.SupportsVertexPrograms = SystemInfo.supportsVertexPrograms; } catch (Exception) { this.SupportsVertexPrograms = null; }
		try { this.SupportsVibration = SystemInfo.supportsVibration; } catch (Exception) { this.SupportsVibration = null; }
		try { this.SystemMemorySize = SystemInfo.systemMemorySize; } catch (Exception) { this.SystemMemorySize = null; }
		// One SupportsRenderTextureFormat call per format, each with its own handler. A format
		// that throws on this platform leaves only its own property null.
		try { this.SupportsRenderTextureFormatARGB32 = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGB32); } catch (Exception) { this.SupportsRenderTextureFormatARGB32 = null; }
		try { this.SupportsRenderTextureFormatDepth = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.Depth); } catch (Exception) { this.SupportsRenderTextureFormatDepth = null; }
		try { this.SupportsRenderTextureFormatARGBHalf = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGBHalf); } catch (Exception) { this.SupportsRenderTextureFormatARGBHalf = null; }
		try { this.SupportsRenderTextureFormatRGB565 = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RGB565); } catch (Exception) { this.SupportsRenderTextureFormatRGB565 = null; }
		try { this.SupportsRenderTextureFormatARGB4444 = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGB4444); } catch (Exception) { this.SupportsRenderTextureFormatARGB4444 = null; }
		try { this.SupportsRenderTextureFormatARGB1555 = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGB1555); } catch (Exception) { this.SupportsRenderTextureFormatARGB1555 = null; }
		try { this.SupportsRenderTextureFormatDefault = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.Default); } catch (Exception) { this.SupportsRenderTextureFormatDefault = null; }
		try { this.SupportsRenderTextureFormatDefaultHDR = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.DefaultHDR); } catch (Exception) { this.SupportsRenderTextureFormatDefaultHDR = null; }
		try { this.SupportsRenderTextureFormatARGBFloat = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGBFloat); } catch (Exception) { this.SupportsRenderTextureFormatARGBFloat = null; }
		try { this.SupportsRenderTextureFormatRGFloat = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RGFloat); } catch (Exception) { this.SupportsRenderTextureFormatRGFloat = null; }
		try { this.SupportsRenderTextureFormatRGHalf = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RGHalf); } catch (Exception) { this.SupportsRenderTextureFormatRGHalf = null; }
		try { this.SupportsRenderTextureFormatRFloat = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RFloat); } catch (Exception) { this.SupportsRenderTextureFormatRFloat = null; }
		try { this.SupportsRenderTextureFormatRHalf = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RHalf); } catch (Exception) { this.SupportsRenderTextureFormatRHalf = null; }
		try { this.SupportsRenderTextureFormatR8 = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.R8); } catch (Exception) { this.SupportsRenderTextureFormatR8 = null; }
		try { this.SupportsRenderTextureFormatARGBInt = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.ARGBInt); } catch (Exception) { this.SupportsRenderTextureFormatARGBInt = null; }
		try { this.SupportsRenderTextureFormatRGInt = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RGInt); } catch (Exception) { this.SupportsRenderTextureFormatRGInt = null; }
		try { this.SupportsRenderTextureFormatRInt = SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.RInt); } catch (Exception) { this.SupportsRenderTextureFormatRInt = null; }
		// Screen width and height in pixels at construction time, captured separately from
		// CurrentResolution below.
		try { this.ScreenWidth = Screen.width; } catch (Exception) { this.ScreenWidth = null; }
		try { this.ScreenHeight = Screen.height; } catch (Exception) { this.ScreenHeight = null; }
		// Resolution is a struct, so the nullable wrapper is what lets a failed query be recorded
		// as null.
		try { this.CurrentResolution = Screen.currentResolution; } catch (Exception) { this.CurrentResolution = null; }
		// Stored as float?, so the stream carries it through the BitStream's nullable float
		// handling.
		try { this.DPI = Screen.dpi; } catch (Exception) { this.DPI = null; }
		try { this.FullScreen = Screen.fullScreen; } catch (Exception) { this.FullScreen = null; }
		// The returned array reference is stored as is. An empty result later serializes the same
		// as null.
		try { this.Resolutions = Screen.resolutions; } catch (Exception) { this.Resolutions = null; }
		// The current quality level index. Together with QualitySettingsNames a reader can find
		// the level's name; for example, index 1 with names ["Fast", "Good"] selects "Good".
		try { this.CurrentQualityLevel = QualitySettings.GetQualityLevel(); } catch (Exception) { this.CurrentQualityLevel = null; }
		// ActiveColorSpace and DesiredColorSpace below are both captured, so a log shows whether
		// the two differ on this device.
		try { this.ActiveColorSpace = QualitySettings.activeColorSpace; } catch (Exception) { this.ActiveColorSpace = null; }
		try { this.AnisotropicFilteringMode = QualitySettings.anisotropicFiltering; } catch (Exception) { this.AnisotropicFilteringMode = null; }
		try { this.AntiAliasing = QualitySettings.antiAliasing; } catch (Exception) { this.AntiAliasing = null; }
		try { this._BlendWeights = QualitySettings.blendWeights; } catch (Exception) { this._BlendWeights = null; }
		try { this.DesiredColorSpace = QualitySettings.desiredColorSpace; } catch (Exception) { this.DesiredColorSpace = null; }
		// LODBias and ShadowDistance are floats and are sent as float?; the other quality numbers
		// are int?.
		try { this.LODBias = QualitySettings.lodBias; } catch (Exception) { this.LODBias = null; }
		try { this.MasterTextureLimit = QualitySettings.masterTextureLimit; } catch (Exception) { this.MasterTextureLimit = null; }
		try { this.MaximumLODLevel = QualitySettings.maximumLODLevel; } catch (Exception) { this.MaximumLODLevel = null; }
		try { this.MaxQueuedFrames = QualitySettings.maxQueuedFrames; } catch (Exception) { this.MaxQueuedFrames = null; }
		try { this.ParticleRaycastBudget = QualitySettings.particleRaycastBudget; } catch (Exception) { this.ParticleRaycastBudget = null; }
		try { this.PixelLightCount = QualitySettings.pixelLightCount; } catch (Exception) { this.PixelLightCount = null; }
		try { this.ShadowCascades = QualitySettings.shadowCascades; } catch (Exception) { this.ShadowCascades = null; }
		try { this.ShadowDistance = QualitySettings.shadowDistance; } catch (Exception) { this.ShadowDistance = null; }
		try { this._ShadowProjection = QualitySettings.shadowProjection; } catch (Exception) { this._ShadowProjection = null; }
		try { this.SoftVegetation = QualitySettings.softVegetation; } catch (Exception) { this.SoftVegetation = null; }
		try { this.vSyncCount = QualitySettings.vSyncCount; } catch (Exception) { this.vSyncCount = null; }
		// The quality level names. An empty array is sent as null.
		try { this.QualitySettingsNames = QualitySettings.names; } catch (Exception) { this.QualitySettingsNames = null; }
		// Operating system language as a Unity SystemLanguage enum, sent as its int value.
		try { this._SystemLanguage = Application.systemLanguage; } catch (Exception) { this._SystemLanguage = null; }
		// The last capture. Any exception from the loader call, including one from a null
		// Instance, leaves _RuntimePlatform null.
		try { this._RuntimePlatform = ClientLoader.Instance.GetPlatform(); } catch (Exception) { this._RuntimePlatform = null; }
	}

	#endregion

	#region Serialize/Deserialize

	/// <summary>
	/// Writes a Boolean presence flag, then the string only when it is present. The parameter is
	/// the value being written; its name hides the class constant, so here nullString means the
	/// argument. ReadNullableString consumes exactly this layout. Example: "Chrome" writes true and
	/// then "Chrome", while null writes a single false.
	/// </summary>
	private static void WriteNullableString(BitStream bs, string nullString)
	{
		// Only a null reference counts as absent. An empty string is present and is written after
		// a true flag.
		if (nullString != null)
		{
			// The flag must come before the payload so the reader knows whether a string follows.
			bs.WriteBoolean(true);
			bs.WriteString(nullString);
		}
		else
		{
			// No payload follows a false flag, so a null costs only the Boolean.
			bs.WriteBoolean(false);
		}
	}

	/// <summary>
	/// Mirror of WriteNullableString. It reads the flag and reads a string only when the flag is
	/// true; otherwise it returns null and consumes nothing more.
	/// </summary>
	private static string ReadNullableString(BitStream bs)
	{
		if (bs.ReadBoolean())
		{
			return bs.ReadString();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Layout is a flag, an Int32 count, then each element via WriteString. Null and zero-length
	/// arrays both produce only a false flag, so the reader returns null for either. Example:
	/// ["Low","High"] writes true, 2, "Low", "High".
	/// </summary>
	private static void WriteNullableStringArray(BitStream bs, string[] nullArray)
	{
		if (nullArray != null && nullArray.Length > 0)
		{
			bs.WriteBoolean(true);
			// The count lets the reader know how many strings to read, since elements carry no
			// terminator of their own.
			bs.WriteInt32(nullArray.Length);
			foreach (var childString in nullArray)
			{
				// Elements are written with plain WriteString and no per-element flag, so a null
				// element is left to the BitStream's own string handling.
				bs.WriteString(childString);
			}
		}
		else
		{
			bs.WriteBoolean(false);
		}
	}

	/// <summary>
	/// Reads the layout produced by WriteNullableStringArray. The count taken from the stream
	/// decides how many strings are read; a list collects them and is turned into an array at the
	/// end.
	/// </summary>
	private static string[] ReadNullableStringArray(BitStream bs)
	{
		if (bs.ReadBoolean())
		{
			// The count comes from the sender. A zero or negative count yields an empty array
			// because the loop body never runs.
			var length = bs.ReadInt32();
			var results = new List<string>();

			for (int i = 0; i < length; i++)
			{
				results.Add(bs.ReadString());
			}

			return results.ToArray();
		}
		else
		{
			// A false flag means the sender had null or an empty array; both come back as null.
			return null;
		}
	}

	/// <summary>
	/// Formats the strings as a bracketed, quoted list for logging. Null or empty input returns
	/// null rather than "[]". Example: ["Low","High"] builds `["Low", "High", ` and trimming then
	/// gives `["Low", "High"]`. A null element appends nothing between its quotes and prints as "".
	/// </summary>
	public static string StringArrayToString(string[] nullArray)
	{
		if (nullArray == null || nullArray.Length == 0)
		{
			return null;
		}
		else
		{
			StringBuilder builder = new StringBuilder("[");

			foreach (var array in nullArray)
			{
				// Each element is followed by ", ", including the last one; the trim below removes
				// that final separator.
				builder.Append("\"").Append(array).Append("\", ");
			}

			// Drops the trailing ", " left by the last element. This branch runs only with at
			// least one element, so there are always at least two characters to remove.
			builder.Length -= 2;
			builder.Append(']');

			return builder.ToString();
		}
	}

	/// <summary>
	/// Writes a flag and then the enum value as an Int32. The cast goes through object because a
	/// generic T cannot be converted to int directly. Boxing a nullable with a value boxes the
	/// underlying enum, and unboxing that to int works only when the enum's underlying type is int.
	/// </summary>
	private static void WriteNullableEnum<T>(BitStream bs, T? enumValue) where T: struct
	{
		if (enumValue != null)
		{
			bs.WriteBoolean(true);
			// The stream holds only the number, not the member name, so renumbering an enum on one
			// side changes what the other side reads.
			bs.WriteInt32((int)(object)enumValue);
		}
		else
		{
			bs.WriteBoolean(false);
		}
	}

	/// <summary>
	/// Reverse of WriteNullableEnum: the Int32 read is boxed and then unboxed as T, which works for
	/// int-based enums. Any int is accepted, so a number with no matching member still becomes a
	/// value of T and prints as that number in ToString.
	/// </summary>
	private static T? ReadNullableEnum<T>(BitStream bs) where T: struct
	{
		if (bs.ReadBoolean())
		{
			return (T)(object)bs.ReadInt32();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Writes a flag followed by the three Int32 fields from WriteResolution. A null value writes
	/// only a false flag.
	/// </summary>
	private static void WriteNullableResolution(BitStream bs, Resolution? nullableResolution)
	{
		if (nullableResolution != null)
		{
			bs.WriteBoolean(true);
			ClientSystemInfo.WriteResolution(bs, nullableResolution.Value);
		}
		else
		{
			bs.WriteBoolean(false);
		}
	}

	/// <summary>
	/// Returns null when the flag is false; otherwise reads exactly three Int32 values through
	/// ReadResolution.
	/// </summary>
	private static Resolution? ReadNullableResolution(BitStream bs)
	{
		if (bs.ReadBoolean())
		{
			return ClientSystemInfo.ReadResolution(bs);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Field order is height, refreshRate, width. ReadResolution must read in the same order, and
	/// every Resolution in the stream, single or in an array, uses this layout.
	/// </summary>
	private static void WriteResolution(BitStream bs, Resolution resolution)
	{
		bs.WriteInt32(resolution.height);
		bs.WriteInt32(resolution.refreshRate);
		bs.WriteInt32(resolution.width);
	}

	/// <summary>
	/// Object initializers assign in written order, so the three ReadInt32 calls consume height,
	/// refreshRate and width in the sequence WriteResolution wrote them. Example: a 1920 by 1080
	/// screen at 60 Hz is written as 1080, 60, 1920. Reordering these lines without the writer
	/// would put 1080 into the wrong field.
	/// </summary>
	private static Resolution ReadResolution(BitStream bs)
	{
		Resolution resolution = new Resolution()
		{
			height = bs.ReadInt32(),
			refreshRate = bs.ReadInt32(),
			width = bs.ReadInt32(),
		};

		return resolution;
	}

	/// <summary>
	/// Same shape as the string array helper: a flag, a count, then each Resolution as three Int32
	/// values. An empty or null array writes only false.
	/// </summary>
	private static void WriteNullableResolutionArray(BitStream bs, Resolution[] nullableResolutions)
	{
		if (nullableResolutions != null && nullableResolutions.Length > 0)
		{
			bs.WriteBoolean(true);
			bs.WriteInt32(nullableResolutions.Length);
			foreach (var res in nullableResolutions)
			{
				// Entries share the single-Resolution layout and carry no per-entry flag, because
				// array elements of a struct type cannot be null.
				ClientSystemInfo.WriteResolution(bs, res);
			}
		}
		else
		{
			bs.WriteBoolean(false);
		}
	}

	/// <summary>
	/// Reads the count and then that many Resolutions. Returns null when the flag is false, so an
	/// empty array sent by the writer arrives as null.
	/// </summary>
	private static Resolution[] ReadNullableResolutionArray(BitStream bs)
	{
		if (bs.ReadBoolean())
		{
			var length = bs.ReadInt32();
			var results = new List<Resolution>();

			for (int i = 0; i < length; i++)
			{
				results.Add(ClientSystemInfo.ReadResolution(bs));
			}

			return results.ToArray();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Joins each Resolution's ToLoggableString output with ", " inside brackets for logs. Returns
	/// null for null or empty input. ToString checks for emptiness itself first, so it prints
	/// "&lt;null&gt;" instead of relying on this null.
	/// </summary>
	public static string ResolutionArrayToString(Resolution[] nullableResolutions)
	{
		if (nullableResolutions == null || nullableResolutions.Length == 0)
		{
			return null;
		}
		else
		{
			StringBuilder builder = new StringBuilder("[");
			
			foreach (var res in nullableResolutions)
			{
				builder.Append(res.ToLoggableString()).Append(", ");
			}

			// Removes the separator after the last entry. At least one entry was appended, so
			// there are two characters to remove.
			builder.Length -=2;
			builder.Append(']');

			return builder.ToString();
		}
	}

		/// <summary>
		/// Make sure you change this code is any data members are changed
		/// </summary>
		public static void RpcSerializer(BitStream bs, object value, params object[] codecOptions)
		{
			// The value must be a ClientSystemInfo or this cast throws; codecOptions is unused.
			// The stream carries no names or tags, so RpcDeserializer must read in this exact
			// order with matching helpers, or every later field shifts. Strings, enums,
			// Resolutions and arrays use the flag-prefixed helpers. Nullable ints, bools and
			// floats go to the BitStream's generic Write and are paired with Read of the same
			// nullable type.
			ClientSystemInfo data = (ClientSystemInfo)value;

			// DeviceUniqueIdentifier
			bs.WriteString(data.DeviceUniqueIdentifier);

			// WebBrowser
			WriteNullableString(bs, data.WebBrowser);
			
			// DeviceModel
			WriteNullableString(bs, data.DeviceModel);

			// DeviceName
			WriteNullableString(bs, data.DeviceName);

			// _DeviceType
			WriteNullableEnum<DeviceType>(bs, data._DeviceType);
			
			// GraphicsDeviceID
			bs.Write(data.GraphicsDeviceID);

			// GraphicsDeviceName
			WriteNullableString(bs, data.GraphicsDeviceName);

			// GraphicsDeviceVendor
			WriteNullableString(bs, data.GraphicsDeviceVendor);
			
			// GraphicsDeviceVendorID
			bs.Write(data.GraphicsDeviceVendorID);
			
			// GraphicsDeviceVersion
			WriteNullableString(bs, data.GraphicsDeviceVersion);

			// GraphicsMemorySize
			bs.Write(data.GraphicsMemorySize);

			// GraphicsPixelFillrate
			bs.Write(data.GraphicsPixelFillrate);

			// GraphicsShaderLevel
			bs.Write(data.GraphicsShaderLevel);

			// MaxTextureSize
			bs.Write(data.MaxTextureSize);
			
			// _NPOTSupport
			WriteNullableEnum<NPOTSupport>(bs, data._NPOTSupport);

			// OperatingSystem
			WriteNullableString(bs, data.OperatingSystem);

			// ProcessorCount
			bs.Write(data.ProcessorCount);

			// ProcessorType
			WriteNullableString(bs, data.ProcessorType);

			// SupportedRenderTargetCount
			bs.Write(data.SupportedRenderTargetCount);

			// Supports3DTextures
			bs.Write(data.Supports3DTextures);

			// SupportsAccelerometer
			bs.Write(data.SupportsAccelerometer);

			// SupportsComputeShaders
			bs.Write(data.SupportsComputeShaders);

			// SupportsGyroscope
			bs.Write(data.SupportsGyroscope);
			
			// SupportsImageEffects
			bs.Write(data.SupportsImageEffects);

			// SupportsInstancing
			bs.Write(data.SupportsInstancing);
			
			// SupportsLocationService
			bs.Write(data.SupportsLocationService);

			// SupportsRenderTextures
			bs.Write(data.SupportsRenderTextures);

			// SupportsShadows
			bs.Write(data.SupportsShadows);

			// SupportsStencil
			bs.Write(data.SupportsStencil);

			// SupportsVertexPrograms
			bs.Write(data.SupportsVertexPrograms);

			// SupportsVibration
			bs.Write(data.SupportsVibration);
			
			// SystemMemorySize
			bs.Write(data.SystemMemorySize);
			
			// SupportsRenderTextureFormatARGB32
			bs.Write(data.SupportsRenderTextureFormatARGB32);
			
			// SupportsRenderTextureFormatDepth
			bs.Write(data.SupportsRenderTextureFormatDepth);
			
			// SupportsRenderTextureFormatARGBHalf
			bs.Write(data.SupportsRenderTextureFormatARGBHalf);
			
			// SupportsRenderTextureFormatRGB565
			bs.Write(data.SupportsRenderTextureFormatRGB565);
			
			// SupportsRenderTextureFormatARGB4444
			bs.Write(data.SupportsRenderTextureFormatARGB4444);
			
			// SupportsRenderTextureFormatARGB1555
			bs.Write(data.SupportsRenderTextureFormatARGB1555);
			
			// SupportsRenderTextureFormatDefault
			bs.Write(data.SupportsRenderTextureFormatDefault);
			
			// SupportsRenderTextureFormatDefaultHDR
			bs.Write(data.SupportsRenderTextureFormatDefaultHDR);
			
			// SupportsRenderTextureFormatARGBFloat
			bs.Write(data.SupportsRenderTextureFormatARGBFloat);
			
			// SupportsRenderTextureFormatRGFloat
			bs.Write(data.SupportsRenderTextureFormatRGFloat);
			
			// SupportsRenderTextureFormatRGHalf
			bs.Write(data.SupportsRenderTextureFormatRGHalf);
			
			// SupportsRenderTextureFormatRFloat
			bs.Write(data.SupportsRenderTextureFormatRFloat);
			
			// SupportsRenderTextureFormatRHalf
			bs.Write(data.SupportsRenderTextureFormatRHalf);
			
			// SupportsRenderTextureFormatR8
			bs.Write(data.SupportsRenderTextureFormatR8);
			
			// SupportsRenderTextureFormatARGBInt
			bs.Write(data.SupportsRenderTextureFormatARGBInt);
			
			// SupportsRenderTextureFormatRGInt
			bs.Write(data.SupportsRenderTextureFormatRGInt);
			
			// SupportsRenderTextureFormatRInt
			bs.Write(data.SupportsRenderTextureFormatRInt);
			
			// ScreenWidth
			bs.Write(data.ScreenWidth);
			
			// ScreenHeight
			bs.Write(data.ScreenHeight);
			
			// CurrentResolution
			WriteNullableResolution(bs, data.CurrentResolution);

			// DPI
			bs.Write(data.DPI);
			
			// FullScreen
			bs.Write(data.FullScreen);

			// Resolutions
			WriteNullableResolutionArray(bs, data.Resolutions);
			
			// CurrentQualityLevel
			bs.Write(data.CurrentQualityLevel);
			
			// ActiveColorSpace
			WriteNullableEnum<ColorSpace>(bs, data.ActiveColorSpace);

			// AnisotropicFilteringMode
			WriteNullableEnum<AnisotropicFiltering>(bs, data.AnisotropicFilteringMode);

			// AntiAliasing
			bs.Write(data.AntiAliasing);
			
			// _BlendWeights
			WriteNullableEnum<BlendWeights>(bs, data._BlendWeights);

			// DesiredColorSpace
			WriteNullableEnum<ColorSpace>(bs, data.DesiredColorSpace);

			// LODBias
			bs.Write(data.LODBias);

			// MasterTextureLimit
			bs.Write(data.MasterTextureLimit);

			// MaximumLODLevel
			bs.Write(data.MaximumLODLevel);

			// MaxQueuedFrames
			bs.Write(data.MaxQueuedFrames);
			
			// ParticleRaycastBudget
			bs.Write(data.ParticleRaycastBudget);
			
			// PixelLightCount
			bs.Write(data.PixelLightCount);

			// ShadowCascades
			bs.Write(data.ShadowCascades);

			// ShadowDistance
			bs.Write(data.ShadowDistance);

			// _ShadowProjection
			WriteNullableEnum<ShadowProjection>(bs, data._ShadowProjection);

			// SoftVegetation
			bs.Write(data.SoftVegetation);

			// vSyncCount
			bs.Write(data.vSyncCount);

			// QualitySettingsNames
			WriteNullableStringArray(bs, data.QualitySettingsNames);

			// _SystemLanguage
			WriteNullableEnum<SystemLanguage>(bs, data._SystemLanguage);
			
			// _RuntimePlatform
			WriteNullableString(bs, data._RuntimePlatform);
		}


		/// <summary>
		/// Make sure you change this code is any data members are changed
		/// </summary>
		public static object RpcDeserializer(BitStream bs, params object[] codecOptions)
		{
			// Reads fields in exactly the order RpcSerializer writes them. The private constructor
			// avoids querying this machine, so every value comes from the stream. codecOptions is
			// unused.
			ClientSystemInfo data = new ClientSystemInfo();
			
			// DeviceUniqueIdentifier
			data.DeviceUniqueIdentifier = bs.ReadString();
			// The identifier is the only required field. If it is empty or whitespace, the method
			// logs an error and returns null at once, leaving the rest of the message unread in
			// the stream. Callers therefore receive null rather than a partially filled instance.
			if (data.DeviceUniqueIdentifier.IsNullOrWhiteSpace())
			{
				Debug.LogError("Missing DeviceUniqueIdentifier in ClientSystemInfo RpcDeserializer");
				return null;
			}

			// WebBrowser
			data.WebBrowser = ReadNullableString(bs);
			
			// DeviceModel
			data.DeviceModel = ReadNullableString(bs);

			// DeviceName
			data.DeviceName = ReadNullableString(bs);

			// _DeviceType
			data._DeviceType = ReadNullableEnum<DeviceType>(bs);
			
			// GraphicsDeviceID
			data.GraphicsDeviceID = bs.Read<int?>();

			// GraphicsDeviceName
			data.GraphicsDeviceName = ReadNullableString(bs);

			// GraphicsDeviceVendor
			data.GraphicsDeviceVendor = ReadNullableString(bs);
			
			// GraphicsDeviceVendorID
			data.GraphicsDeviceVendorID = bs.Read<int?>();
			
			// GraphicsDeviceVersion
			data.GraphicsDeviceVersion = ReadNullableString(bs);

			// GraphicsMemorySize
			data.GraphicsMemorySize = bs.Read<int?>();

			// GraphicsPixelFillrate
			data.GraphicsPixelFillrate = bs.Read<int?>();

			// GraphicsShaderLevel
			data.GraphicsShaderLevel = bs.Read<int?>();

			// MaxTextureSize
			data.MaxTextureSize = bs.Read<int?>();
			
			// _NPOTSupport
			data._NPOTSupport = ReadNullableEnum<NPOTSupport>(bs);

			// OperatingSystem
			data.OperatingSystem = ReadNullableString(bs);

			// ProcessorCount
			data.ProcessorCount = bs.Read<int?>();

			// ProcessorType
			data.ProcessorType = ReadNullableString(bs);

			// SupportedRenderTargetCount
			data.SupportedRenderTargetCount = bs.Read<int?>();

			// Supports3DTextures
			data.Supports3DTextures = bs.Read<bool?>();

			// SupportsAccelerometer
			data.SupportsAccelerometer = bs.Read<bool?>();

			// SupportsComputeShaders
			data.SupportsComputeShaders = bs.Read<bool?>();

			// SupportsGyroscope
			data.SupportsGyroscope = bs.Read<bool?>();
			
			// SupportsImageEffects
			data.SupportsImageEffects = bs.Read<bool?>();

			// SupportsInstancing
			data.SupportsInstancing = bs.Read<bool?>();
			
			// SupportsLocationService
			data.SupportsLocationService = bs.Read<bool?>();

			// SupportsRenderTextures
			data.SupportsRenderTextures = bs.Read<bool?>();

			// SupportsShadows
			data.SupportsShadows = bs.Read<bool?>();

			// SupportsStencil
			data.SupportsStencil = bs.Read<int?>();

			// SupportsVertexPrograms
			data.SupportsVertexPrograms = bs.Read<bool?>();

			// SupportsVibration
			data.SupportsVibration = bs.Read<bool?>();
			
			// SystemMemorySize
			data.SystemMemorySize = bs.Read<int?>();
			
			// SupportsRenderTextureFormatARGB32
			data.SupportsRenderTextureFormatARGB32 = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatDepth
			data.SupportsRenderTextureFormatDepth = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatARGBHalf
			data.SupportsRenderTextureFormatARGBHalf = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRGB565
			data.SupportsRenderTextureFormatRGB565 = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatARGB4444
			data.SupportsRenderTextureFormatARGB4444 = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatARGB1555
			data.SupportsRenderTextureFormatARGB1555 = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatDefault
			data.SupportsRenderTextureFormatDefault = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatDefaultHDR
			data.SupportsRenderTextureFormatDefaultHDR = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatARGBFloat
			data.SupportsRenderTextureFormatARGBFloat = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRGFloat
			data.SupportsRenderTextureFormatRGFloat = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRGHalf
			data.SupportsRenderTextureFormatRGHalf = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRFloat
			data.SupportsRenderTextureFormatRFloat = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRHalf
			data.SupportsRenderTextureFormatRHalf = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatR8
			data.SupportsRenderTextureFormatR8 = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatARGBInt
			data.SupportsRenderTextureFormatARGBInt = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRGInt
			data.SupportsRenderTextureFormatRGInt = bs.Read<bool?>();
			
			// SupportsRenderTextureFormatRInt
			data.SupportsRenderTextureFormatRInt = bs.Read<bool?>();
			
			// ScreenWidth
			data.ScreenWidth = bs.Read<int?>();
			
			// ScreenHeight
			data.ScreenHeight = bs.Read<int?>();
			
			// CurrentResolution
			data.CurrentResolution = ReadNullableResolution(bs);

			// DPI
			data.DPI = bs.Read<float?>();
			
			// FullScreen
			data.FullScreen = bs.Read<bool?>();

			// Resolutions
			data.Resolutions = ReadNullableResolutionArray(bs);
			
			// CurrentQualityLevel
			data.CurrentQualityLevel = bs.Read<int?>();

			// ActiveColorSpace
			data.ActiveColorSpace = ReadNullableEnum<ColorSpace>(bs);

			// AnisotropicFilteringMode
			data.AnisotropicFilteringMode = ReadNullableEnum<AnisotropicFiltering>(bs);

			// AntiAliasing
			data.AntiAliasing = bs.Read<int?>();
			
			// _BlendWeights
			data._BlendWeights = ReadNullableEnum<BlendWeights>(bs);

			// DesiredColorSpace
			data.DesiredColorSpace = ReadNullableEnum<ColorSpace>(bs);

			// LODBias
			data.LODBias = bs.Read<float?>();

			// MasterTextureLimit
			data.MasterTextureLimit = bs.Read<int?>();

			// MaximumLODLevel
			data.MaximumLODLevel = bs.Read<int?>();

			// MaxQueuedFrames
			data.MaxQueuedFrames = bs.Read<int?>();

			// ParticleRaycastBudget
			data.ParticleRaycastBudget = bs.Read<int?>();
			
			// PixelLightCount
			data.PixelLightCount = bs.Read<int?>();

			// ShadowCascades
			data.ShadowCascades = bs.Read<int?>();

			// ShadowDistance
			data.ShadowDistance = bs.Read<float?>();

			// _ShadowProjection
			data._ShadowProjection = ReadNullableEnum<ShadowProjection>(bs);

			// SoftVegetation
			data.SoftVegetation = bs.Read<bool?>();

			// vSyncCount
			data.vSyncCount = bs.Read<int?>();

			// QualitySettingsNames
			data.QualitySettingsNames = ReadNullableStringArray(bs);

			// _SystemLanguage
			data._SystemLanguage = ReadNullableEnum<SystemLanguage>(bs);
			
			// _RuntimePlatform
			data._RuntimePlatform = ReadNullableString(bs);
			
			// Return
			return data;
		}

		#endregion

	#region Public methods

	/// <summary>
	/// Builds a multi-line dump with one "Name: value" line per property, in the same order as the
	/// stream, each ending with Environment.NewLine. Null values print as "&lt;null&gt;". Nullable
	/// value types print their underlying value's text, so enums show member names and numbers
	/// follow the current culture.
	/// </summary>
	public override string ToString()
	{
		// Starts with a capacity of 2500 characters; the builder grows beyond that when needed,
		// for example with a long resolution list.
		StringBuilder builder = new StringBuilder(2500);

		// Every single-value line follows this pattern: check for null, then append either the
		// value's ToString or the placeholder. For a string property, ToString returns the string
		// itself.
		builder.Append("DeviceUniqueIdentifier: ").Append(this.DeviceUniqueIdentifier != null ? this.DeviceUniqueIdentifier.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("WebBrowser: ").Append(this.WebBrowser != null ? this.WebBrowser.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("DeviceModel: ").Append(this.DeviceModel != null ? this.DeviceModel.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("DeviceName: ").Append(this.DeviceName != null ? this.DeviceName.ToString() : nullString).Append(Environment.NewLine);
		// A nullable enum's ToString gives the member name, such as "Handheld". An int with no
		// matching member prints as a number.
		builder.Append("_DeviceType: ").Append(this._DeviceType != null ? this._DeviceType.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsDeviceID: ").Append(this.GraphicsDeviceID != null ? this.GraphicsDeviceID.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsDeviceName: ").Append(this.GraphicsDeviceName != null ? this.GraphicsDeviceName.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsDeviceVendor: ").Append(this.GraphicsDeviceVendor != null ? this.GraphicsDeviceVendor.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsDeviceVendorID: ").Append(this.GraphicsDeviceVendorID != null ? this.GraphicsDeviceVendorID.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsDeviceVersion: ").Append(this.GraphicsDeviceVersion != null ? this.GraphicsDeviceVersion.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsMemorySize: ").Append(this.GraphicsMemorySize != null ? this.GraphicsMemorySize.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsPixelFillrate: ").Append(this.GraphicsPixelFillrate != null ? this.GraphicsPixelFillrate.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("GraphicsShaderLevel: ").Append(this.GraphicsShaderLevel != null ? this.GraphicsShaderLevel.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("MaxTextureSize: ").Append(this.MaxTextureSize != null ? this.MaxTextureSize.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("_NPOTSupport: ").Append(this._NPOTSupport != null ? this._NPOTSupport.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("OperatingSystem: ").Append(this.OperatingSystem != null ? this.OperatingSystem.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ProcessorCount: ").Append(this.ProcessorCount != null ? this.ProcessorCount.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ProcessorType: ").Append(this.ProcessorType != null ? this.ProcessorType.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportedRenderTargetCount: ").Append(this.SupportedRenderTargetCount != null ? this.SupportedRenderTargetCount.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("Supports3DTextures: ").Append(this.Supports3DTextures != null ? this.Supports3DTextures.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsAccelerometer: ").Append(this.SupportsAccelerometer != null ? this.SupportsAccelerometer.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsComputeShaders: ").Append(this.SupportsComputeShaders != null ? this.SupportsComputeShaders.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsGyroscope: ").Append(this.SupportsGyroscope != null ? this.SupportsGyroscope.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsImageEffects: ").Append(this.SupportsImageEffects != null ? this.SupportsImageEffects.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsInstancing: ").Append(this.SupportsInstancing != null ? this.SupportsInstancing.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsLocationService: ").Append(this.SupportsLocationService != null ? this.SupportsLocationService.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextures: ").Append(this.SupportsRenderTextures != null ? this.SupportsRenderTextures.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsShadows: ").Append(this.SupportsShadows != null ? this.SupportsShadows.ToString() : nullString).Append(Environment.NewLine);
		// Prints the stencil bit count, such as 8, rather than True or False, because this
		// property is an int.
		builder.Append("SupportsStencil: ").Append(this.SupportsStencil != null ? this.SupportsStencil.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsVertexPrograms: ").Append(this.SupportsVertexPrograms != null ? this.SupportsVertexPrograms.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsVibration: ").Append(this.SupportsVibration != null ? this.SupportsVibration.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SystemMemorySize: ").Append(this.SystemMemorySize != null ? this.SystemMemorySize.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGB32: ").Append(this.SupportsRenderTextureFormatARGB32 != null ? this.SupportsRenderTextureFormatARGB32.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatDepth: ").Append(this.SupportsRenderTextureFormatDepth != null ? this.SupportsRenderTextureFormatDepth.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGBHalf: ").Append(this.SupportsRenderTextureFormatARGBHalf != null ? this.SupportsRenderTextureFormatARGBHalf.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRGB565: ").Append(this.SupportsRenderTextureFormatRGB565 != null ? this.SupportsRenderTextureFormatRGB565.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGB4444: ").Append(this.SupportsRenderTextureFormatARGB4444 != null ? this.SupportsRenderTextureFormatARGB4444.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGB1555: ").Append(this.SupportsRenderTextureFormatARGB1555 != null ? this.SupportsRenderTextureFormatARGB1555.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatDefault: ").Append(this.SupportsRenderTextureFormatDefault != null ? this.SupportsRenderTextureFormatDefault.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatDefaultHDR: ").Append(this.SupportsRenderTextureFormatDefaultHDR != null ? this.SupportsRenderTextureFormatDefaultHDR.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGBFloat: ").Append(this.SupportsRenderTextureFormatARGBFloat != null ? this.SupportsRenderTextureFormatARGBFloat.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRGFloat: ").Append(this.SupportsRenderTextureFormatRGFloat != null ? this.SupportsRenderTextureFormatRGFloat.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRGHalf: ").Append(this.SupportsRenderTextureFormatRGHalf != null ? this.SupportsRenderTextureFormatRGHalf.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRFloat: ").Append(this.SupportsRenderTextureFormatRFloat != null ? this.SupportsRenderTextureFormatRFloat.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRHalf: ").Append(this.SupportsRenderTextureFormatRHalf != null ? this.SupportsRenderTextureFormatRHalf.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatR8: ").Append(this.SupportsRenderTextureFormatR8 != null ? this.SupportsRenderTextureFormatR8.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatARGBInt: ").Append(this.SupportsRenderTextureFormatARGBInt != null ? this.SupportsRenderTextureFormatARGBInt.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRGInt: ").Append(this.SupportsRenderTextureFormatRGInt != null ? this.SupportsRenderTextureFormatRGInt.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SupportsRenderTextureFormatRInt: ").Append(this.SupportsRenderTextureFormatRInt != null ? this.SupportsRenderTextureFormatRInt.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ScreenWidth: ").Append(this.ScreenWidth != null ? this.ScreenWidth.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ScreenHeight: ").Append(this.ScreenHeight != null ? this.ScreenHeight.ToString() : nullString).Append(Environment.NewLine);
		// Uses ToLoggableString on the unwrapped Resolution, the same extension
		// ResolutionArrayToString uses for each entry.
		builder.Append("CurrentResolution: ").Append(this.CurrentResolution != null ? this.CurrentResolution.Value.ToLoggableString() : nullString).Append(Environment.NewLine);
		// Float formatting follows the current culture, so a DPI of 326.5 may print with a comma
		// in some locales. The same applies to LODBias and ShadowDistance.
		builder.Append("DPI: ").Append(this.DPI != null ? this.DPI.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("FullScreen: ").Append(this.FullScreen != null ? this.FullScreen.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("Resolutions: ");
		// This empty check makes an empty array print "<null>". That matches what a receiver holds
		// after deserializing, because empty arrays are sent as null.
		if (this.Resolutions != null && this.Resolutions.Length > 0)
		{
			builder.Append(ClientSystemInfo.ResolutionArrayToString(this.Resolutions));
		}
		else
		{
			builder.Append(nullString);
		}
		// The newline is appended separately because the two branches above cannot chain it the
		// way the single-value lines do.
		builder.Append(Environment.NewLine);
		builder.Append("CurrentQualityLevel: ").Append(this.CurrentQualityLevel != null ? this.CurrentQualityLevel.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ActiveColorSpace: ").Append(this.ActiveColorSpace != null ? this.ActiveColorSpace.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("AnisotropicFilteringMode: ").Append(this.AnisotropicFilteringMode != null ? this.AnisotropicFilteringMode.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("AntiAliasing: ").Append(this.AntiAliasing != null ? this.AntiAliasing.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("_BlendWeights: ").Append(this._BlendWeights != null ? this._BlendWeights.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("DesiredColorSpace: ").Append(this.DesiredColorSpace != null ? this.DesiredColorSpace.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("LODBias: ").Append(this.LODBias != null ? this.LODBias.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("MasterTextureLimit: ").Append(this.MasterTextureLimit != null ? this.MasterTextureLimit.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("MaximumLODLevel: ").Append(this.MaximumLODLevel != null ? this.MaximumLODLevel.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("MaxQueuedFrames: ").Append(this.MaxQueuedFrames != null ? this.MaxQueuedFrames.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ParticleRaycastBudget: ").Append(this.ParticleRaycastBudget != null ? this.ParticleRaycastBudget.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("PixelLightCount: ").Append(this.PixelLightCount != null ? this.PixelLightCount.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ShadowCascades: ").Append(this.ShadowCascades != null ? this.ShadowCascades.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("ShadowDistance: ").Append(this.ShadowDistance != null ? this.ShadowDistance.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("_ShadowProjection: ").Append(this._ShadowProjection != null ? this._ShadowProjection.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("SoftVegetation: ").Append(this.SoftVegetation != null ? this.SoftVegetation.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("vSyncCount: ").Append(this.vSyncCount != null ? this.vSyncCount.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("QualitySettingsNames: ");
		// Handled like Resolutions. StringArrayToString quotes each name, giving output such as
		// ["Fast", "Good"].
		if (this.QualitySettingsNames != null && this.QualitySettingsNames.Length > 0)
		{
			builder.Append(ClientSystemInfo.StringArrayToString(this.QualitySettingsNames));
		}
		else
		{
			builder.Append(nullString);
		}
		builder.Append(Environment.NewLine);
		builder.Append("_SystemLanguage: ").Append(this._SystemLanguage != null ? this._SystemLanguage.ToString() : nullString).Append(Environment.NewLine);
		builder.Append("_RuntimePlatform: ").Append(this._RuntimePlatform != null ? this._RuntimePlatform.ToString() : nullString).Append(Environment.NewLine);

		// The result ends with a newline after the last property, and nothing is trimmed.
		return builder.ToString();
	}

	#endregion
}
