using System;
using UnityEngine;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskLogin : Task
    {
        private const string DeviceKey = "device_id";

        [Inject] private CallFactory _callFactory;
        [Inject] private IGameStaticModel _gameData;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        protected override void DoStart()
        {
            CallUserSession call;
            if (string.IsNullOrEmpty(_gameData.LocalUserId))
            {
                call = _callFactory.Create<CallUserRegister>();
            }
            else
            {
                CallUserLogin login = _callFactory.Create<CallUserLogin>();
                login.idUser = _gameData.LocalUserId;
                call = login;
            }
            call.device = DeviceId();
            call.Call(OnLoginOk, OnLoginError);
        }

        private static string DeviceId()
        {
            string device = PlayerPrefs.GetString(DeviceKey, string.Empty);
            if (device.Length == 0)
            {
                device = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(DeviceKey, device);
                PlayerPrefs.Save();
            }
            return device;
        }

        private void OnLoginOk(CallBase call)
        {
            _gameData.LocalUserId = ((CallUserSession) call).player.id_user;
            global::Debug.Log("Login ok: id user " + _gameData.LocalUserId);
            _messageBus.Notify(new LoginOkEvent());
            Complete();
        }

        private void OnLoginError(CallBase call)
        {
            string result = ((CallUserSession) call).message ?? "no reply from " + call.command;
            global::Debug.LogWarning("Login error " + call.errorCode + ": " + result);
            _messageBus.Notify(new LoginErrorEvent(call.errorCode, result));
        }
    }
}
