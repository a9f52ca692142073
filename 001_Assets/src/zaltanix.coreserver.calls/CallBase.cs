using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zaltanix.coreserver.controllers;
using Zaltanix.Kernel;
using Zenject;

namespace zaltanix.coreserver.calls
{
    public abstract class CallBase
    {
        [JsonIgnore] public string command;
        public int errorCode;

        protected readonly Dictionary<string, object> callParameters = new Dictionary<string, object>();

        [Inject] private CoreServerSettings _coreServerSettings;
        [Inject(Optional = true)] private ServerTimeController _serverTimeController;
        [Inject(Optional = true)] private IMessageBusGlobalSubscriber _globalMessageBus;

        public void AddParameter(string name, object value)
        {
            callParameters[name] = value;
        }

        public virtual void Call(Action<CallBase> actionOnOk = null, Action<CallBase> actionOnFail = null)
        {
            CallTransport.Send(this, actionOnOk, actionOnFail);
        }

        internal string Url
        {
            get { return _coreServerSettings.serverUrl.TrimEnd('/') + "/" + command.TrimStart('/'); }
        }

        internal Dictionary<string, string> Form()
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> parameter in callParameters)
            {
                form[parameter.Key] = ToText(parameter.Value);
            }
            return form;
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is IConvertible)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return JsonConvert.SerializeObject(value);
        }

        internal void Receive(bool failed, string error, string reply, Action<CallBase> onOk, Action<CallBase> onFail)
        {
            if (failed)
            {
                UnityEngine.Debug.LogWarning("Call " + command + " failed: " + error);
                errorCode = ErrorCodes.NetworkError;
            }
            else
            {
                errorCode = 0;
                try
                {
                    JToken time = JObject.Parse(reply)["serverTime"];
                    if (time != null && _serverTimeController != null)
                    {
                        _serverTimeController.SetServerTimestamp(time.Value<int>());
                    }
                    JsonConvert.PopulateObject(reply, this);
                }
                catch (JsonException e)
                {
                    UnityEngine.Debug.LogError("Call " + command + " got a reply it cannot read: " + e.Message);
                    errorCode = ErrorCodes.InvalidResponse;
                }
            }
            if (errorCode == ErrorCodes.AnotherDevice && _globalMessageBus != null)
            {
                _globalMessageBus.Notify(new OnCallAnotherDeviceError());
            }
            if (errorCode == 0)
            {
                OnTerminatedOk();
                onOk?.Invoke(this);
            }
            else
            {
                OnTerminatedFail();
                onFail?.Invoke(this);
            }
        }

        protected virtual void OnTerminatedOk()
        {
        }

        protected virtual void OnTerminatedFail()
        {
        }
    }
}
