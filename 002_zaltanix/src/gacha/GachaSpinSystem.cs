/*
 * Checks a spin request on the client side before asking the server to run it. The checks run in a
 * fixed order: the spin exists, it is active, the server time lies inside its date window, and the
 * user holds enough of the required resource. The first check that fails reports its error code
 * and stops. When all checks pass, a CallSpinLaunch is resolved from the Zenject container, given
 * the spin id and sent. The prizes it carries go to the success callback, and any call failure
 * becomes ResultCallError. The four fields are filled by Zenject injection.
 */
using System;
using Zenject;
using zaltanix.coreserver.controllers;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using ErrorCodes = zaltanix.ErrorCodes;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
namespace zaltanix.gacha
{
    public class GachaSpinSystem
    {
        [Inject]
        DiContainer _zenject;
        [Inject]
        IGameStaticModel _gameStaticModel;
        [Inject]
        ServerTimeController _serverTime;
        [Inject]
        UserController _userController;

        public delegate void OnSpinSuccess(GachaPrizesModel[] prizes);
        public delegate void OnSpinError(int errorCode);

        public void LaunchSpin(string spinId, OnSpinSuccess spinSuccessCallback, OnSpinError spinErrorCallback)
        {
            GachaSpinStaticModel spinProductModel = _gameStaticModel.GetGachaSpin(spinId);
            if (spinProductModel == null)
            {
                CallSpinErrorCallback(ErrorCodes.SpinNotFound, spinErrorCallback);
                return;
            }
            if (!spinProductModel.active)
            {
                CallSpinErrorCallback(ErrorCodes.SpinNotActive, spinErrorCallback);
                return;
            }
            DateTime serverTime = _serverTime.GetServerTime();
            // The window includes start_date and excludes end_date, so a spin is rejected at the
            // exact end instant.
            if (serverTime < spinProductModel.start_date || serverTime >= spinProductModel.end_date)
            {
                CallSpinErrorCallback(ErrorCodes.SpinInvalidDate, spinErrorCallback);
                return;
            }

            int resourceAmount = _userController.GetResourceAmount(spinProductModel.resource);
            // Only compares the balance with the cost. Nothing here deducts the resource.
            if (resourceAmount < spinProductModel.amount)
            {
                CallSpinErrorCallback(ErrorCodes.SpinNotEnoughResources, spinErrorCallback);
                return;
            }

            // A new call object is resolved from the container for each spin, and the spin id is
            // set before Call.
            CallSpinLaunch call = _zenject.Resolve<CallSpinLaunch>();
            call.spin = spinId;
            call.Call(
                (CallBase callObject) =>
                {
                    CallSpinLaunch callSpin = (CallSpinLaunch)callObject;
                    if (spinSuccessCallback != null)
                        spinSuccessCallback(callSpin.prizes);
                },
                (CallBase callObject) =>
                {
                    // Every failure maps to one code, and the failed call object's details are
                    // dropped.
                    CallSpinErrorCallback(ErrorCodes.ResultCallError, spinErrorCallback);
                }
            );
        }

        /// <summary>
        /// A null error callback is accepted, and the error is then silently dropped.
        /// </summary>
        void CallSpinErrorCallback(int errorCode, OnSpinError spinErrorCallback)
        {
            if (spinErrorCallback == null)
                return;

            spinErrorCallback(errorCode);
        }
    }
}
