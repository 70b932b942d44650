/*
 * Drives the chest-opening lifecycle against the server: timed opening (StartOpen, then FinishOpen
 * or FinishOpenFree), paying premium to skip the wait before or during opening (OpenInstantly,
 * FinishOpenInstantly), and pricing that skip. Every action first looks the chest up, with free
 * chests taking precedence over warehouse chests. It then checks the chest's opening state, and
 * where relevant its timing and the player's premium balance, reporting a failed check through the
 * error callback without contacting the server. A passing check sends one call stamped with the
 * server timestamp; on success the finishing and instant calls remove the chest locally before
 * handing prizes to the caller. StartOpen changes nothing locally, and any failed call is reported
 * as ResultCallError.
 */
using System;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.chests;
using UnityEngine;
using Zenject;
using zaltanix.coreserver.calls.gachas;
using zaltanix.buildings;
using zaltanix.resources;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.chests
{
    public class ChestSystem
    {
        /// <summary>
        /// The local player's model, which supplies free-chest lookup and the removal of both free
        /// and player chests.
        /// </summary>
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private ServerTimeController _serverTime;
        /// <summary>
        /// Its resources warehouse provides the premium balance and the time-to-premium conversion
        /// used for pricing.
        /// </summary>
        [Inject] private BuildingsController _buildingsController;
        /// <summary>
        /// Used only to refresh resources before a balance check.
        /// </summary>
        [Inject] private BuildingSystem _buildingSystem;
        [Inject] private CallFactory _callFactory;
		/// <summary>
		/// Registry of chest instances holding template and state; it is consulted after free
		/// chests and unregistered on every removal.
		/// </summary>
		[Inject] private IWarehouse<ChestModel> _chestWarehouse;

        public delegate void OnChestStartOpenSuccess();
        public delegate void OnChestError(int errorCode);
        /// <summary>
        /// Receives the prizes from the server call, invoked after the chest has already been
        /// removed locally.
        /// </summary>
        public delegate void OnChestSuccess(GachaPrizesModel[] prizes);

        /// <summary>
        /// Asks the server to begin timing an idle chest; no resources are checked and the local
        /// chest's state is not changed here, yet FinishOpen accepts a chest only once its
        /// isOpening and finishOpenTime show a started, elapsed opening.
        /// </summary>
        public void StartOpen(string chestId, OnChestStartOpenSuccess successCallback, OnChestError errorCallback)
        {
            bool isFreeChest;
            ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
            
            // Validation failures invoke the error callback synchronously and send no request.
            if (chest == null)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
            }
            else if (chest.isOpening)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
            }
            else
            {
                int clientTimestamp = _serverTime.GetServerTimestamp();
                CallStartOpen call = _callFactory.Create<CallStartOpen>();
                call.Id = chestId;
                call.Time = clientTimestamp;
                call.Call((CallBase callObject) =>
                {
                    //The request has completed successfully
                    CallStartOpen callStartOpenObject = (CallStartOpen)callObject;
                    // Both callbacks are optional; a null one is skipped.
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                }, (CallBase callObject) =>
                {
                    //The request has failed
                    CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
                });
            }
        }

        /// <summary>
        /// Skips the whole timer on a chest that is not opening yet. chestInventoryIndex names the
        /// entry removed from the free or player chest list on success and can differ from chestId.
        /// </summary>
        public void OpenInstantly(string chestId, string chestInventoryIndex,
                                  OnChestSuccess successCallback, OnChestError errorCallback)
        {
            bool isFreeChest;
            ChestDynamicModel chest = GetChest(chestId, out isFreeChest);

            if (chest == null)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
            }
            else if (chest.isOpening)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
            }
            else if (!ValidateResources(chest))
            {
                CallChestErrorCallback(ErrorCodes.ChestsNotEnoughResources, errorCallback);
            }
            else
            {
                int clientTimestamp = _serverTime.GetServerTimestamp();
                CallOpenInstantly call = _callFactory.Create<CallOpenInstantly>();
                call.Id = chestId;
                call.Time = clientTimestamp;
                call.Call((CallBase callObject) =>
                {
                    //The request has completed successfully
                    RemoveChest(chestId, chestInventoryIndex, isFreeChest);
                    CallOpenInstantly callOpenInstantlyObject = (CallOpenInstantly)callObject;
                    if (successCallback != null)
                    {
                        successCallback(callOpenInstantlyObject.prizes);
                    }
                }, (CallBase callObject) =>
                {
                    //The request has failed
                    CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
                });
            }
        }

        /// <summary>
        /// Claims a chest whose opening has elapsed: the chest must be opening and server time must
        /// have reached finishOpenTime, with an exactly equal time already passing.
        /// </summary>
        public void FinishOpen(string chestId, string chestInventoryIndex,
                               OnChestSuccess successCallback, OnChestError errorCallback)
        {
            bool isFreeChest;
            ChestDynamicModel chest = GetChest(chestId, out isFreeChest);

            if (chest == null)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
            }
            else if (!chest.isOpening)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
            }
            else if (_serverTime.GetServerTime() < chest.finishOpenTime)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
            }
            else
            {
                int clientTimestamp = _serverTime.GetServerTimestamp();
                CallFinishOpen call = _callFactory.Create<CallFinishOpen>();
                call.Id = chestId;
                call.Time = clientTimestamp;
                call.Call((CallBase callObject) =>
                {
                           //The request has completed successfully
                        RemoveChest(chestId, chestInventoryIndex, isFreeChest);
                        CallFinishOpen callFinishOpenObject = (CallFinishOpen)callObject;
                        if (successCallback != null)
                        {
                            successCallback(callFinishOpenObject.prizes);
                        }
                }, (CallBase callObject) =>
                {
                           //The request has failed
                        CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
                });
            }
        }

        /// <summary>
        /// Runs the same checks as FinishOpen but sends the free-chest call and takes no inventory
        /// index, so chestId is passed as both identifiers to RemoveChest.
        /// </summary>
        public void FinishOpenFree(string chestId,
                                   OnChestSuccess successCallback, OnChestError errorCallback)
        {
            bool isFreeChest;
            ChestDynamicModel chest = GetChest(chestId, out isFreeChest);

            if (chest == null)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
            }
            else if (!chest.isOpening)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
            }
            else if (_serverTime.GetServerTime() < chest.finishOpenTime)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
            }
            else
            {
                int clientTimestamp = _serverTime.GetServerTimestamp();
                CallFinishOpenFree call = _callFactory.Create<CallFinishOpenFree>();
                call.Id = chestId;
                call.Time = clientTimestamp;
                call.Call((CallBase callObject) =>
                {
                    //The request has completed successfully
                    RemoveChest(chestId, chestId, isFreeChest);
                    CallFinishOpenFree callFinishOpenFreeObject = (CallFinishOpenFree)callObject;
                    if (successCallback != null)
                    {
                        successCallback(callFinishOpenFreeObject.prizes);
                    }
                }, (CallBase callObject) =>
                {
                    //The request has failed
                    CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
                });
            }
        }

        /// <summary>
        /// Pays to end an opening already in progress; the accepted window runs from startOpenTime
        /// up to but not including finishOpenTime, because from finishOpenTime on the chest is
        /// claimed through FinishOpen instead.
        /// </summary>
        public void FinishOpenInstantly(string chestId, string chestInventoryIndex,
                                        OnChestSuccess successCallback, OnChestError errorCallback)
        {
            bool isFreeChest;
            ChestDynamicModel chest = GetChest(chestId, out isFreeChest);

            if (chest == null)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
            }
            else if (!chest.isOpening)
            {
                CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
            }
            else
            {
                DateTime currentTime = _serverTime.GetServerTime();
                // For example, with start at 0 s and finish at 600 s, a current time of 599 s
                // passes and 600 s fails with ChestsInvalidTime.
                if (currentTime < chest.startOpenTime ||
                    currentTime >= chest.finishOpenTime)
                {
                    CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
                }
                else if (!ValidateResources(chest))
                {
                    CallChestErrorCallback(ErrorCodes.ChestsNotEnoughResources, errorCallback);
                }
                else
                {
                    int clientTimestamp = _serverTime.GetServerTimestamp();
                    CallFinishOpenInstantly call = _callFactory.Create<CallFinishOpenInstantly>();
                    call.Id = chestId;
                    call.Time = clientTimestamp;
                    call.Call((CallBase callObject) =>
                    {
                        //The request has completed successfully
                        RemoveChest(chestId, chestInventoryIndex, isFreeChest);
                        CallFinishOpenInstantly callFinishOpenInstantlyObject = (CallFinishOpenInstantly)callObject;
                        if (successCallback != null)
                        {
                            successCallback(callFinishOpenInstantlyObject.prizes);
                        }
                    }, (CallBase callObject) =>
                    {
                        //The request has failed
                        CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
                    });
                }
            }
        }

        /// <summary>
        /// Goes negative once finishOpenTime has passed; a finish time 90 s ahead gives 00:01:30.
        /// </summary>
        public TimeSpan GetOpenTimeLeft(ChestDynamicModel chestModel)
        {
            DateTime currentTime = _serverTime.GetServerTime();
            return chestModel.finishOpenTime - currentTime;
        }
		
		/// <summary>
		/// An idle chest is priced at its full template duration, read as seconds (time_to_open
		/// 3600 gives one hour), while an opening chest uses its live countdown.
		/// </summary>
		public TimeSpan GetOpenTimeLeft(ChestModel chestModel)
        {
            if (chestModel.data.isOpening)
			{
				return GetOpenTimeLeft(chestModel.data);
			}
				
			return new TimeSpan(0, 0, chestModel.template.time_to_open);
        }

        public int GetOpenInstantlyPriceQuantity(ChestDynamicModel chestModel, out TimeSpan timeLeft)
        {
            // Hands back the time left through timeLeft, taken from the same server-time reading
            // as the price.
            timeLeft = GetOpenTimeLeft(chestModel);
            return GetOpenInstantlyPriceQuantity(timeLeft);
        }
		
		public int GetOpenInstantlyPriceQuantity(ChestModel chestModel, out TimeSpan timeLeft)
        {
            timeLeft = GetOpenTimeLeft(chestModel);
            return GetOpenInstantlyPriceQuantity(timeLeft);
        }

        /// <summary>
        /// Drops the fractional second before conversion, so 89.7 s left is priced as 89 s of
        /// "time" in premium units.
        /// </summary>
        private int GetOpenInstantlyPriceQuantity(TimeSpan timeLeft)
        {
            ResourcesWarehouse warehouse = _buildingsController.resources;
            int seconds = (int)Math.Floor(timeLeft.TotalSeconds);
            return warehouse.CalculateConversionToPremium("time", seconds);
        }

        /// <summary>
        /// Names the resource in which the amount from GetOpenInstantlyPriceQuantity is paid.
        /// </summary>
        public string GetOpenInstantlyPriceResource()
        {
            return _buildingsController.resources.GetPremiumId();
        }

        private bool ValidateResources(ChestDynamicModel chestModel)
        {
            // Resources are refreshed first so that the premium balance read next is current.
            _buildingSystem.UpdateResources();
            int resourceAmount = _buildingsController.resources.GetPremium();
            TimeSpan timeLeft;
            // A warehouse chest that is not opening yet is priced from its template's time to open.
            ChestModel model = _chestWarehouse.Find(chestModel.id);
            // Warehouse chests are priced through their ChestModel; a chest absent from the
            // warehouse falls back to its dynamic model's countdown.
            int requiredAmount = model != null ? GetOpenInstantlyPriceQuantity(model, out timeLeft) : GetOpenInstantlyPriceQuantity(chestModel, out timeLeft);

            // An exact match passes: a balance of 50 against a price of 50 returns true.
            if (resourceAmount < requiredAmount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Single guard that lets every path accept a null error callback.
        /// </summary>
        private void CallChestErrorCallback(int errorCode, OnChestError errorCallback)
        {
            if (errorCallback == null)
            {
                return;
            }

            errorCallback(errorCode);
        }

        /// <summary>
        /// Free chests are searched first, so an id present in both places resolves as free; a
        /// warehouse hit returns that model's data, and a miss in both returns null with
        /// isFreeChest false.
        /// </summary>
        private ChestDynamicModel GetChest(string chestId, out bool isFreeChest)
        {
			ChestDynamicModel chest = _gameDynamicModel.GetFreeChest(chestId);
            if (chest != null)
            {
				isFreeChest = true;
				return chest;
            }
			
			isFreeChest = false;
			ChestModel _chestModel =  _chestWarehouse.Find(chestId);
			if (_chestModel != null)
			{   
				chest = _chestModel.data;
			}
			
			return chest;
        }
		
		/// <summary>
		/// The inventory index picks which list entry to drop, while the warehouse entry is
		/// unregistered by chestId in both branches.
		/// </summary>
		private void RemoveChest(string chestId, string chestInventoryIndex, bool isFreeChest)
        {
			if (isFreeChest)
			{
				_gameDynamicModel.RemoveFreeChest(chestInventoryIndex);
			}
			else
			{
                _gameDynamicModel.RemovePlayerChest(chestInventoryIndex);
			}
			
            _chestWarehouse.Unregister(chestId);
        }
    }
}
