/*
 * Sets up an ILRuntime AppDomain and gives game code a small facade over it for calling script
 * methods and creating script objects. Init starts a coroutine that creates the domain and waits
 * one frame. It then registers the UILogic cross-binding adaptor and a UnityAction delegate
 * convertor before setting IsInitialized. UILogicAdaptor lets script classes derive from UILogic:
 * the runtime wraps each script instance in an Adaptor whose overrides forward to the script's
 * same-named methods.
 */
using UnityEngine.Events;
using UnityEngine;
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using System.Collections;
namespace Framework
{
    /// <summary>
    /// 热更新管理器
    /// 目前热更管理器的主要作用是创建IL运行时并进行绑定重定向
    /// </summary>
    public class HotFix : SingletonDontDestroy<HotFix>
    {
        /// <summary>
        /// IL运行时的AppDomain
        /// </summary>
        ILRuntime.Runtime.Enviorment.AppDomain _appDomain;
        /// <summary>
        /// 是否初始化完成
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// 启动Hotfix
        /// </summary>
        public void Init()
        {
            // 通过StartCoroutine加载一个IE协程，加载ILModule
            StartCoroutine(LoadILRuntime_IE());
        }

        /// <summary>
        /// StartCoroutine runs this up to the first yield during Init, so the domain exists when
        /// Init returns. The registrations below only happen a frame later, so callers need to wait
        /// for IsInitialized.
        /// </summary>
        IEnumerator LoadILRuntime_IE()
        {
            _appDomain = new ILRuntime.Runtime.Enviorment.AppDomain(0);
                
            yield return null;

            // 在这里绑定重定向用到的绑定类
            BindingAdaptors();

            // 在此进行委托的注册
            RegisterMethodDelegate();

            RegisterDelegateConvertor();

            Debug.Log("Hotfix 初始化完成！");

            // This is set last, so true means the adaptor and the convertor are both registered.
            IsInitialized = true;
        }

        /// <summary>
        /// 静态调用某个脚本的方法
        /// </summary>
        /// <param name="typeName">脚本名</param>
        /// <param name="methodName">方法名</param>
        /// <param name="p">该方法所需的参数</param>
        /// <returns>方法返回值</returns>
        public object InvokeStatic(string typeName, string methodName, params object[] p)
        {
            // A null instance makes the call static. This string overload resolves the type and
            // method by name on every call.
            return _appDomain.Invoke(typeName, methodName, null, p);
        }

        /// <summary>
        /// 静态调用某个脚本的方法
        /// </summary>
        /// <param name="method">脚本方法的接口对象</param>
        /// <param name="p">该方法所需的参数</param>
        /// <returns>方法返回值</returns>
        public object InvokeStatic(IMethod method, params object[] p)
        {
            // Passing an IMethod that was resolved once skips the name lookup on repeated calls.
            return _appDomain.Invoke(method, null, p);
        }

        /// <summary>
        /// 调用某个脚本的方法
        /// </summary>
        /// <param name="typeName">脚本所属的类名</param>
        /// <param name="methodName">方法名</param>
        /// <param name="instance">脚本所属的类的对象</param>
        /// <param name="p">该方法所需的参数</param>
        /// <returns>方法返回值</returns>
        public object Invoke(string typeName, string methodName, object instance, params object[] p)
        {
            // instance is the script object to call on, such as one returned by Instantiate.
            return _appDomain.Invoke(typeName, methodName, instance, p);
        }

        /// <summary>
        /// 调用某个脚本的方法
        /// </summary>
        /// <param name="method">脚本方法的接口对象</param>
        /// <param name="instance">脚本的类对象</param>
        /// <param name="p">该方法所需的参数</param>
        /// <returns>方法返回值</returns>
        public object Invoke(IMethod method, object instance, params object[] p)
        {
            return _appDomain.Invoke(method, instance, p);
        }

        /// <summary>
        /// 进行热更新DLL中对外部类的绑定
        /// 网上大部分教程都叫做“CLR绑定”，这里叫做绑定重定向
        /// 自动化生成绑定重定向代码的工程：
        ///     https://github.com/ILRuntime/ILRuntime/tree/master/Generate
        /// 但绑定重定向代码越多面越占用内存，不可能全部把热更新DLL需要用到的外部类都绑定
        /// 一般都是给UIWidget类绑定，这样可以通过UI变量很方便地调用其他方法修改或取得数据
        /// </summary> 
        public void BindingAdaptors()
        {
            // This must be registered before script code creates an object of a class deriving
            // from UILogic, so the runtime can wrap it in UILogicAdaptor.Adaptor.
            _appDomain.RegisterCrossBindingAdaptor(new UILogicAdaptor());
        }

        /// <summary>
        /// 普通方式生成热更新DLL中的类实例
        /// 该方法会调用类的构造函数
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="typeName">类名</param>
        /// <returns></returns>
        public T Instantiate<T>(string typeName)
        {
            // Null constructor arguments select the script type's parameterless constructor, and T
            // is the type the result is returned as.
            return _appDomain.Instantiate<T>(typeName, null);
        }

        /// <summary>
        /// 进行委托的注册
        /// 这个主要是给ILR生成所用
        ///     https://github.com/ILRuntime/ILRuntime/tree/master/Generate
        /// </summary>
        public void RegisterMethodDelegate ()
        {
            
        }

        /// <summary>
        /// 进行委托转化器的注册
        /// 目前主要是方便ILR可以和Unity自身的代码边界无缝衔接
        /// </summary>
        public void RegisterDelegateConvertor()
        {
            // This lets a script-side delegate be passed where Unity code expects a UnityAction.
            _appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction>((action) =>
            {
                // The convertor receives the script delegate as a general Delegate. Casting it to
                // Action means only parameterless delegates fit, and invoking the UnityAction runs
                // the script code.
                return new UnityEngine.Events.UnityAction(() =>
                {
                    ((Action)action)();
                });
            });
        }
    }

    /// <summary>
    /// UI逻辑ILR跨域继承绑定
    /// </summary>
    public class UILogicAdaptor : CrossBindingAdaptor
    {
        /// <summary>
        /// 创建CLR的实例
        /// </summary>
        /// <returns>The CLR instance.</returns>
        /// <param name="appdomain">App domain.</param>
        /// <param name="instance">Instance.</param>
        public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)
        {
            // The runtime calls this for each script object whose class derives from UILogic. The
            // Adaptor keeps the domain and the script instance so it can forward calls.
            return new Adaptor(appdomain, instance);
        }

        /// <summary>
        /// 返回CLR实例类型（重写父类方法）
        /// </summary>
        /// <value>The type of the base CLR.</value>
        public override Type BaseCLRType => typeof(UILogic);

        /// <summary>
        /// 返回真实适配器的类型（重写父类方法）
        /// </summary>
        /// <value>The type of the adaptor.</value>
        public override Type AdaptorType => typeof(Adaptor);


        /// <summary>
        /// This is the CLR object that Unity-side code holds for a script UILogic. Each override
        /// finds the script's method of the same name once, caches the IMethod in a field and
        /// invokes it on the script instance.
        /// </summary>
        public class Adaptor : UILogic, CrossBindingAdaptorType
        {
            ILRuntime.Runtime.Intepreter.ILTypeInstance instance;
            ILRuntime.Runtime.Enviorment.AppDomain appDomain;

            public Adaptor() { }

            public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appDomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)
            {
                this.appDomain = appDomain;
                this.instance = instance;
            }

            ILRuntime.CLR.Method.IMethod mInitUI;

            public override void InitUI()
            {
                // The method is resolved on the first call and cached per Adaptor, so later calls
                // skip the name lookup.
                if (mInitUI == null)
                {
                    mInitUI = instance.Type.GetMethod("InitUI");
                }

                // Passing null as the arguments calls the script method with none.
                appDomain.Invoke(mInitUI, instance, null);
            }

            ILRuntime.CLR.Method.IMethod mShow;
            public override void Show()
            {
                if (mShow == null)
                {
                    mShow = instance.Type.GetMethod("Show");
                }

                appDomain.Invoke(mShow, instance, null);
            }

            ILRuntime.CLR.Method.IMethod mHide;
            public override void Hide()
            {
                if (mHide == null)
                {
                    mHide = instance.Type.GetMethod("Hide");
                }

                appDomain.Invoke(mHide, instance, null);
            }

            ILRuntime.CLR.Method.IMethod mSetParentView;
            public override void SetParentUIView(UIView parentUIView)
            {
                // Unlike the other overrides, this one runs the UILogic base method first, then
                // the script's own SetParentUIView with the same view.
                base.SetParentUIView(parentUIView);

                if (mSetParentView == null)
                {
                    mSetParentView = instance.Type.GetMethod("SetParentUIView");
                }

                // parentUIView goes in as the single element of the params array.
                appDomain.Invoke(mSetParentView, instance, parentUIView);
            }
            /// <summary>
            /// 获取虚拟机中的真正实例
            /// </summary>
            public ILRuntime.Runtime.Intepreter.ILTypeInstance ILInstance { get { return instance; } }
        }
    }
}
