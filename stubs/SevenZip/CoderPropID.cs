// Stand-in for the LZMA SDK's SevenZip.CoderPropID (the LZMA SDK is not available here); see README. Only named by
// ISetCoderProperties in src/GardaTia/Dalvabex_SDK.cs; no value of it is used.
namespace SevenZip
{
    public enum CoderPropID
    {
    }
}
