using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Zaltanix.Kernel;
using zaltanix.coreserver.engine;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A server command. Its parameters go out as the "data" JSON, the reply is populated into
    /// the public fields of the call, and result 1 means the server accepted it.
    /// </summary>
    public class CallBase
    {
        public enum ePriority { PRIORITY_NOW, PRIORITY_URGENT, PRIORITY_NORMAL }

        [JsonIgnore] public string command;
        [JsonIgnore] public Dictionary<string, object> callParameters = new Dictionary<string, object>();
        [JsonIgnore] public ePriority priority = ePriority.PRIORITY_NORMAL;
        [JsonIgnore] public int leftTries;

        public int result;
        public int errorCode;

        [Inject] protected IWebCallEngine _engine;
        [Inject] protected IMessageBusGlobalSubscriber _globalBus;

        private Action<CallBase> _onOk;
        private Action<CallBase> _onFail;

        public void AddParameter(string name, object value)
        {
            callParameters[name] = value;
        }

        /// <summary>
        /// Hands the call to the engine; either callback may be null.
        /// </summary>
        public void Call(Action<CallBase> onOk, Action<CallBase> onFail)
        {
            _onOk = onOk;
            _onFail = onFail;
            _engine.AddNewCall(this);
        }

        public virtual void ProcessResult()
        {
            if (result == 1)
            {
                _onOk?.Invoke(this);
                _globalBus?.Notify<OnCallBaseOk>(new OnCallBaseOk(this));
            }
            else
            {
                _onFail?.Invoke(this);
            }
        }
    }
}
