// Stand-in for Xilium.CefGlue's V8 classes: strings, objects and native functions, no script engine.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public enum CefV8PropertyAttribute
    {
        None = 0,
        ReadOnly = 1,
        DontEnum = 2,
        DontDelete = 4,
    }

    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);

        internal bool Call(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            return Execute(name, obj, arguments, out returnValue, out exception);
        }
    }

    public sealed class CefV8Value
    {
        private readonly Dictionary<string, CefV8Value> _properties = new Dictionary<string, CefV8Value>();
        private string _string;
        private string _functionName;
        private CefV8Handler _handler;

        private CefV8Value()
        {
        }

        public static CefV8Value CreateString(string value)
        {
            return new CefV8Value { _string = value };
        }

        public static CefV8Value CreateFunction(string name, CefV8Handler handler)
        {
            return new CefV8Value { _functionName = name, _handler = handler };
        }

        internal static CefV8Value CreateObject()
        {
            return new CefV8Value();
        }

        public bool IsFunction
        {
            get { return _handler != null; }
        }

        public string GetStringValue()
        {
            return _string;
        }

        /// <summary>
        /// The attribute is ignored here, so any key can be overwritten; CefGlue applies ReadOnly,
        /// DontEnum and DontDelete as given.
        /// </summary>
        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            _properties[key] = value;
            return true;
        }

        public CefV8Value GetValue(string key)
        {
            CefV8Value value;
            return _properties.TryGetValue(key, out value) ? value : null;
        }

        public CefV8Value ExecuteFunctionWithContext(CefV8Context context, CefV8Value obj, CefV8Value[] arguments)
        {
            CefV8Context.Enter(context);
            try
            {
                CefV8Value returnValue;
                string exception;
                // The handler's bool result and exception text are dropped here, so a script
                // exception goes unseen; in CefGlue the call then gives null and the exception is
                // read through GetException.
                _handler.Call(_functionName, obj, arguments, out returnValue, out exception);
                return returnValue;
            }
            finally
            {
                CefV8Context.Exit();
            }
        }
    }

    public sealed class CefV8Context
    {
        [ThreadStatic]
        private static Stack<CefV8Context> _entered;
        private readonly CefBrowser _browser;
        private readonly CefV8Value _global = CefV8Value.CreateObject();

        internal CefV8Context(CefBrowser browser)
        {
            _browser = browser;
        }

        public static CefV8Context GetCurrentContext()
        {
            return _entered != null && _entered.Count > 0 ? _entered.Peek() : null;
        }

        internal static void Enter(CefV8Context context)
        {
            (_entered ?? (_entered = new Stack<CefV8Context>())).Push(context);
        }

        internal static void Exit()
        {
            _entered.Pop();
        }

        public CefV8Value GetGlobal()
        {
            return _global;
        }

        public CefBrowser GetBrowser()
        {
            return _browser;
        }
    }
}
