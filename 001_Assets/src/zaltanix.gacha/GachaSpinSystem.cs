using System;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.controllers;
using Zenject;

namespace zaltanix.gacha
{
    public class GachaSpinSystem
    {
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private ServerTimeController _timeController;
        [Inject] private UserController _userController;
        [Inject] private CallFactory _callFactory;

        public void LaunchSpin(string spinId, Action<GachaPrizesModel[]> onSuccess, Action<int> onError)
        {
            GachaSpinStaticModel spin = _gameStaticModel.GetGachaSpin(spinId);
            int error = Check(spin);
            if (error != 0)
            {
                onError?.Invoke(error);
                return;
            }

            CallGachaSpin call = _callFactory.Create<CallGachaSpin>();
            call.SpinId = spinId;
            call.Call(reply => onSuccess?.Invoke(call.prizes), reply => onError?.Invoke(call.errorCode));
        }

        private int Check(GachaSpinStaticModel spin)
        {
            if (spin == null)
            {
                return ErrorCodes.SpinNotFound;
            }
            if (!spin.active)
            {
                return ErrorCodes.SpinNotActive;
            }
            DateTime now = _timeController.GetServerTime();
            if (now < spin.start_date || now >= spin.end_date)
            {
                return ErrorCodes.SpinInvalidDate;
            }
            if (_userController.GetResourceAmount(spin.resource) < spin.amount)
            {
                return ErrorCodes.SpinNotEnoughResources;
            }
            return 0;
        }
    }
}
