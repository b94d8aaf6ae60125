/*
 * Carries a network request's NetResult and an error message string.
 */
namespace Framework
{
    /// <summary>
    /// 网络请求结果
    /// </summary>
    public class NetRequestResult
    {
        public NetResult NetResult;

        public string Error;
    }
}
