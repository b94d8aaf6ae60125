// Stand-in for the MarchingBytes namespace (its pooling plug-in is not available here); see README. The game only
// names it in a using directive.
namespace MarchingBytes
{
}
