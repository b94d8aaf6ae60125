/*
 * Declares enums and single-method interfaces across several namespaces, with no method bodies.
 * The enums give fixed integer codes for SDK states, payment item kinds, ad placement,
 * command-line switch kinds and auto-tracked analytics events. The interfaces set callback shapes
 * that other code implements.
 */
namespace GardaTia
{
	[System.Serializable]
	public enum DalvabexSDKItemConsumeState  
	{ 
		DalvabexSDKItemConsumeStateUnconsumed = 0x0000,
		DalvabexSDKItemConsumeStateConsumed = 0x0001,
	}
	
	[System.Serializable]
	public enum DalvabexSDKRealnameHeartBeatStatus  
	{ 
		normal = 0x0000,
		addictionPrevent = 0x0001,
	}
	
	[System.Serializable]
	public enum DalvabexSDKRealnamePaymentStatus  
	{ 
		normal = 0x0000,
		forbiddenUserUnderEight = 0x0001,
		forbiddenAmountExceedLimit = 0x0002,
		forbiddenOnceExceedLimit = 0x0003,
	}
	
	[System.Serializable]
	public enum DalvabexSDKRealnameStatus  
	{ 
		DalvabexSDKRealnameStatusNotAuthentication = 0x0000,
		DalvabexSDKRealnameStatusVerifying = 0x0001,
		DalvabexSDKRealnameStatusVerified = 0x0002,
		DalvabexSDKRealnameStatusVerifyFailed = 0x0003,
		DalvabexSDKRealnameStatusVerifyFailedThreeTimes = 0x0004,
	}
	
	[System.Serializable]
	public enum PaymentItemType  
	{ 
		/// <summary>
		/// Numbering starts at 1, so default(PaymentItemType), which is 0, matches no named member.
		/// </summary>
		PaymentItemTypeConsumable = 0x0001,
		PaymentItemTypeSubscription = 0x0002,
	}
	
	public enum SDKNavtiveAdPosition  
	{ 
		bottomCenter = 0x0000,
		topCenter = 0x0001,
	}
}

namespace SevenZip
{
	public interface ICodeProgress 
	{
		
		void SetProgress (long inSize, long outSize) ;
		
	}
	public interface ISetCoderProperties 
	{
		
		void SetCoderProperties (global::SevenZip.CoderPropID[] propIDs, object[] properties) ;
		
	}
	public interface ISetDecoderProperties 
	{
		
		void SetDecoderProperties (byte[] properties) ;
		
	}
	public interface IWriteCoderProperties 
	{
		
		void WriteCoderProperties (System.IO.Stream outStream) ;
		
	}
}
namespace SevenZip.CommandLineParser
{
	public enum SwitchType  
	{ 
		Simple = 0x0000,
		PostMinus = 0x0001,
		LimitedPostString = 0x0002,
		UnLimitedPostString = 0x0003,
		PostChar = 0x0004,
	}
}
namespace ThinkingAnalytics
{
	/// <summary>
	/// Members are bit values meant to be combined with bitwise OR and tested with AND.
	/// </summary>
	[System.FlagsAttribute]
	public enum AUTO_TRACK_EVENTS  
	{ 
		/// <summary>
		/// NONE is zero, so (value &amp; NONE) is always zero and HasFlag(NONE) is always true;
		/// compare against NONE directly instead.
		/// </summary>
		NONE = 0x0000,
		APP_START = 0x0001,
		APP_END = 0x0002,
		APP_CRASH = 0x0010,
		APP_INSTALL = 0x0020,
		/// <summary>
		/// ALL is 0x33, which is 0x01 | 0x02 | 0x10 | 0x20, the four event bits above combined.
		/// </summary>
		ALL = 0x0033,
	}
	public interface IDynamicSuperProperties 
	{
		
		System.Collections.Generic.Dictionary<string, object> GetDynamicSuperProperties () ;
		
	}
}
namespace ThinkingAnalytics.TaException
{
	public interface TaExceptionHandler 
	{
		
		void InvokeTaExceptionHandler (string eventName, System.Collections.Generic.Dictionary<string, object> properties) ;
		
	}
}
