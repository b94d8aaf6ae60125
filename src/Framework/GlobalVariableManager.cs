/*
 * Keeps, per flag name, a list of bool callbacks registered by other code and evaluates them on
 * demand. Register appends to the flag's list, creating it on first use, and unregister removes a
 * callback and drops the flag once its list is empty. The query calls every callback in
 * registration order each time it runs, so results are never stored.
 */
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// 全局变量管理器
    /// 维护大都不变的数值，例如进度、是否解锁……
    /// </summary>
    public static class GlobalVariableManager
    {
        public static Dictionary<string, List<System.Func<bool>>> GlobalBooleanVariableCache =
            new Dictionary<string, List<System.Func<bool>>>();

        /// <summary>
        /// 注册一个判断是否为true
        /// </summary>
        /// <param name="globalFlag"></param>
        /// <param name="processFunc"></param>
        public static void RegistBooleanGlobalVariable(string globalFlag, System.Func<bool> processFunc)
        {
            if (GlobalBooleanVariableCache.TryGetValue(globalFlag, out var funcs))
            {
                // Duplicates are allowed; the same delegate added twice is invoked twice.
                funcs.Add(processFunc);
            }
            else
            {
                GlobalBooleanVariableCache[globalFlag] = new List<System.Func<bool>>(5) {processFunc};
            }
        }

        /// <summary>
        /// 移除一个判断是否为true
        /// </summary>
        /// <param name="globalFlag"></param>
        /// <param name="processFunc"></param>
        public static void UnregistBooleanGlobalVariable(string globalFlag, System.Func<bool> processFunc)
        {
            if (GlobalBooleanVariableCache.TryGetValue(globalFlag, out var funcs))
            {
                // List.Remove drops only the first equal delegate, so a twice-registered callback
                // needs two calls.
                funcs.Remove(processFunc);
                if (funcs.Count == 0)
                {
                    GlobalBooleanVariableCache.Remove(globalFlag);
                }
            }
        }

        /// <summary>
        /// 获得某个全局变量注册了的所有对象的判断结果
        /// </summary>
        /// <param name="globalFlag"></param>
        /// <returns></returns>
        public static bool[] GetGlobalBooleanVariableResults(string globalFlag)
        {
            if (GlobalBooleanVariableCache.TryGetValue(globalFlag, out var funcs))
            {
                bool[] results = new bool[funcs.Count];
                for (int i = 0; i < funcs.Count; i++)
                {
                    results[i] = funcs[i].Invoke();
                }

                return results;
            }

            // Unknown flags, including ones whose callbacks were all removed, return null rather
            // than an empty array.
            return null;
        }
    }
}
