/*
 * Runs the player's building actions against a local rules controller, then reports each one to
 * the server and checks the player's data against the expected result. Init loads templates, the
 * player's building data and the resource list into the controller and rebuilds the buildings list
 * from the warehouse. Every action that changes state first calls Update, which pushes server time
 * and the user's resource amounts into the controller. It then runs the controller operation and
 * reads its lastOperation record. From that record it charges costs or grants rewards, keeps the
 * dynamic model, warehouse and buildings list in step, and resolves a server call from the
 * container. On server success most actions validate the dynamic model and either send analytics
 * or post a SyncErrorEvent. On server failure they send an ErrorEvent plus the same sync error.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Kernel;
using zaltanix.buildings.records;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zenject;

namespace zaltanix.buildings
{
	/// <summary>
	/// Every public action returns the controller's error code straight after sending the server
	/// call. The success and failure callbacks may run later and cannot change that return value.
	/// </summary>
	public class BuildingSystem {
		[Zenject.Inject]
		protected BuildingsController _buildingsController;

		[Zenject.Inject]
		protected IWarehouse<Building> _buildingWarehouse;

		[Zenject.Inject]
		protected IWarehouse<Character> _charactersWarehouse;

		[Zenject.Inject]
		protected IGameStaticModel _gameStaticModel;

		[Zenject.Inject(Id = "localplayer")]
		protected IGameDynamicModel _gameDynamicModel;

		[Zenject.Inject]
		protected DiContainer _zenject;

		[Zenject.Inject]
		protected Zaltanix.Kernel.IMessageBusGlobalSubscriber _messageBus;

		[Zenject.Inject]
		protected IAnalyticsProvider _analyticsProvider;

		[Zenject.Inject]
		protected UserController _userController;

		[Zenject.Inject]
		protected zaltanix.coreserver.controllers.ServerTimeController _serverTime;

		[Zenject.Inject]
		protected GameSettings _gameSettings;

		/// <summary>
		/// Holds the Building objects for the player. Init rebuilds it, AddBuilding appends to it,
		/// and CancelBuild removes entries for buildings that were still being created.
		/// </summary>
		public List<Building> buildings = new List<Building>();

		private zaltanix.core.model.character.Character _user;

		/// <summary>
		/// Looked up once from the character warehouse by the main character's id and then cached.
		/// A later change of the main character is not picked up. It is used only to add experience
		/// points after instant operations and finishing.
		/// </summary>
		protected zaltanix.core.model.character.Character user {
			get {
				if (_user == null) {
					_user = _charactersWarehouse.Find(_gameDynamicModel.GetMainCharacter().id);
				}
				return _user;
			}
		}

		/// <summary>
		/// Clearing the controller first stops templates and data from an earlier Init from mixing
		/// with the new ones.
		/// </summary>
		public void Init() {
			this._buildingsController.Clear();
			foreach (string building in this._gameStaticModel.Buildings) {
				BuildingStaticModel buildingTemplate = this._gameStaticModel.GetBuilding(building);
				// Templates are stored under the same name that the static model lists them by.
				// That is the key later looked up through a building's templateId.
				this._buildingsController.buildings_templates.@set(building, (object) buildingTemplate);
			}
			object[] buildingsArray = this._gameDynamicModel.GetBuildingsArray();
			this._buildingsController.SetData(new haxe.root.Array(buildingsArray));
			this.buildings.Clear();
			// The array covariance cast succeeds only if the runtime array really is
			// BuildingDynamicModel[]; otherwise it throws InvalidCastException.
			BuildingDynamicModel[] models = (BuildingDynamicModel[]) buildingsArray;
			foreach (BuildingDynamicModel currentModel in models) {
				// Expects each building to be registered in the warehouse under the same id as its
				// dynamic model.
				Building currentBuilding = this._buildingWarehouse.Find(currentModel.id);
				this.buildings.Add(currentBuilding);
			}
			object[] resourcesArray = this._gameStaticModel.GetResourcesArray();
			this._buildingsController.resources.InitWithArray(new haxe.root.Array(resourcesArray));
		}

		public int GetMaxCapacity(string resourceName) {
			// The controller's capacity can never fall below the resource's minimum warehouse
			// capacity. For example, a computed capacity of 500 with a minimum of 1000 gives 1000.
			return Mathf.Max(this._buildingsController.CalculateMaxCapacity(resourceName), this._gameStaticModel.GetResource(resourceName).min_warehouse_capacity);
		}

		public int Create(string id, string templateId, bool spendResources = true) {
			// Refreshes time and resource amounts so the controller checks costs against the
			// user's current stock and not stale values.
			this.Update();
			bool success = this._buildingsController.Create(id, templateId, (object) spendResources);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			// On a local failure nothing is charged and no server call is made. The caller gets
			// the controller's error code.
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			// Must run after the controller's Create, because AddBuilding reads the new model from
			// the controller's buildings_data by id.
			this.AddBuilding(id);
			// The main building has a fixed id, from GetNewBuildingId, and uses its own server
			// call, which sends only the time.
			if (id == this._buildingsController.main_building_id) {
				CallCreateMainBuilding callCreateMainBuilding = this._zenject.Resolve<CallCreateMainBuilding>();
				callCreateMainBuilding.Time = this._buildingsController.time;
				callCreateMainBuilding.Call((CallBase result) => {
					// Reassigns the captured local, and has no effect on the value already
					// returned.
					success = this.ValidateCreate(id, templateId);
					if (!success) {
						this.SendSyncErrorEvent();
					}
					else {
						this.TrackBuildEvents("Build", lastOperation, id);
					}
				}, (CallBase callObject) => {
					this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_CREATE_FAILED", ErrorEvent.ESeverity.Error, "Failed to create building of type " + templateId + " with error code " + callObject.errorCode));
					this.SendSyncErrorEvent();
				});
			}
			else {
				CallCreate callCreate = this._zenject.Resolve<CallCreate>();
				callCreate.StaticId = templateId;
				callCreate.Id = id;
				callCreate.Time = this._buildingsController.time;
				callCreate.Call((CallBase result) => {
					success = this.ValidateCreate(id, templateId);
					if (!success) {
						this.SendSyncErrorEvent();
					}
					else {
						this.TrackBuildEvents("Build", lastOperation, id);
					}
				}, (CallBase callObject) => {
					this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_CREATE_FAILED", ErrorEvent.ESeverity.Error, "Failed to create building of type " + templateId + " with error code " + callObject.errorCode));
					this.SendSyncErrorEvent();
				});
			}
			return lastOperation.errorCode;
		}

		protected bool ValidateCreate(string id, string templateId) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			if (!this.CommonValidateCallCreate(building, templateId)) {
				return false;
			}
			return true;
		}

		protected bool CommonValidateCallCreate(BuildingDynamicModel building, string templateId) {
			// A newly created building must exist with the requested template, at level -1 while it
			// is built and at level 0 once finished.
			if (!(building != null && building.level == (building.bIsBuilding != 0 ? -1 : 0)) || building.templateId != templateId) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same flow as Create, but the controller finishes construction at once, and the
		/// experience points from the record are added to the user.
		/// </summary>
		public int CreateInstantly(string id, string templateId, bool spendResources = true) {
			this.Update();
			bool success = this._buildingsController.CreateInstantly(id, templateId, (object) spendResources);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			this.AddBuilding(id);
			CallCreateInstantly callCreateInstantly = this._zenject.Resolve<CallCreateInstantly>();
			callCreateInstantly.StaticId = templateId;
			callCreateInstantly.Id = id;
			callCreateInstantly.Time = this._buildingsController.time;
			callCreateInstantly.Call((CallBase result) => {
				success = this.ValidateCreateInstantly(id, templateId);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					this.TrackBuildEvents("Build", lastOperation, id);
				}
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_CREATE_INSTANTLY_FAILED", ErrorEvent.ESeverity.Error, "Failed to create building of type " + templateId + " using premium with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			// Experience is added without waiting for the server callback. It stays added even if
			// the call later fails.
			this.user.ExperiencePoints += lastOperation.xp;
			return lastOperation.errorCode;
		}

		protected bool ValidateCreateInstantly(string id, string templateId) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			if (!this.CommonValidateCallCreate(building, templateId)) {
				return false;
			}
			// An instant creation must leave the building finished, so only level 0 with no
			// construction flag passes.
			if (building.bIsBuilding != 0) {
				return false;
			}
			return true;
		}

		public int Build(string id, int level, bool spendResources = true) {
			// level is the building's current level. For example, level 2 asks the controller to
			// build level 3.
			int newLevel = level + 1;
			this.Update();
			bool success = this._buildingsController.Build(id, newLevel, (object) spendResources);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			CallLevelUp callLevelUp = this._zenject.Resolve<CallLevelUp>();
			callLevelUp.Id = id;
			callLevelUp.Time = this._buildingsController.time;
			callLevelUp.Call((CallBase result) => {
				// For a timed upgrade from 2 the check expects level still 2 with the construction
				// flag set. See ValidateBuild.
				success = this.ValidateBuild(id, newLevel);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					this.TrackBuildEvents("Build", lastOperation, id);
				}
			}, (CallBase callObject) => {
				// Reads the template id from the controller's data only to build the error
				// message.
				BuildingDynamicModel data = this._buildingsController.GetData(id);
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_CREATE_FAILED", ErrorEvent.ESeverity.Error, "Failed to upgrade building " + id + "(" + data.templateId + ") to level " + level + " with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			return lastOperation.errorCode;
		}

		protected bool ValidateBuild(string id, int newLevel) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			// A normal upgrade keeps the old level until it is finished and leaves the building
			// marked as under construction (bIsBuilding non-zero).
			if (!(building != null && building.level == newLevel - 1) || building.bIsBuilding == 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same as Build, but the upgrade completes at once and experience is granted straight
		/// away.
		/// </summary>
		public int BuildInstantly(string id, int level, bool spendResources = true) {
			int newLevel = level + 1;
			this.Update();
			bool success = this._buildingsController.BuildInstantly(id, newLevel, (object) spendResources);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			CallLevelUpInstantly callLevelUpInstantly = this._zenject.Resolve<CallLevelUpInstantly>();
			callLevelUpInstantly.Id = id;
			callLevelUpInstantly.Time = this._buildingsController.time;
			callLevelUpInstantly.Call((CallBase result) => {
				success = this.ValidateBuildInstantly(id, newLevel);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					this.TrackBuildEvents("Build", lastOperation, id);
				}
			}, (CallBase callObject) => {
				BuildingDynamicModel data = this._buildingsController.GetData(id);
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_BUILD_INSTANTLY_FAILED", ErrorEvent.ESeverity.Error, "Failed to upgrade building " + id + "(" + data.templateId + ") to level " + level + " using premium with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			this.user.ExperiencePoints += lastOperation.xp;
			return lastOperation.errorCode;
		}

		protected bool ValidateBuildInstantly(string id, int newLevel) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			// Unlike ValidateBuild, the level must already be the new one. For example, 2 becomes
			// 3 with the construction flag cleared.
			if (!(building != null && building.level == newLevel) || building.bIsBuilding != 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The building is read before the controller runs; building.level is still the level
		/// before the build, which a cancelled upgrade keeps. This line throws if the id is
		/// unknown.
		/// </summary>
		public int CancelBuild(string id) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			int oldLevel = building.level;
			this.Update();
			bool success = this._buildingsController.CancelBuild(id);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			// Refunds go through the capacity clipping in ApplyResourceRewards, so part of a
			// refund can be lost when storage is nearly full.
			this.ApplyResourceRewards(lastOperation);
			// A building that was being created is gone from the rules, so it leaves the player's
			// data, the warehouse and the list too.
			if (oldLevel < 0) {
				this._gameDynamicModel.RemoveBuilding(id);
				this._buildingWarehouse.Unregister(id);
				this.buildings.RemoveAll(b => b.Id == id);
			}
			CallCancelLevelUp callCancelLevelUp = this._zenject.Resolve<CallCancelLevelUp>();
			callCancelLevelUp.Id = id;
			callCancelLevelUp.Time = this._buildingsController.time;
			callCancelLevelUp.Call((CallBase result) => {
				success = this.ValidateCancelBuild(id, oldLevel);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					// building was fetched before the cancel, so its templateId is still available
					// after a created building has been removed.
					this.TrackBuildingEvents(ResourceEvent.EType.Addition, "Cancel", building.templateId, lastOperation);
				}
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_CANCEL_FAILED", ErrorEvent.ESeverity.Error, "Failed to cancel construction of building " + id + "(" + building.templateId + ") with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			return lastOperation.errorCode;
		}

		protected bool ValidateCancelBuild(string id, int oldLevel) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			// The cancel must leave the building at its old level and no longer under construction,
			// or remove a building that was being created (old level -1).
			if (oldLevel < 0 ? building != null : building == null || building.level != oldLevel || building.bIsBuilding != 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The level is taken before finishing. Finishing raises it by one (a created building's -1
		/// becomes 0) and clears the construction flag.
		/// </summary>
		public int FinishBuild(string id, bool spendResources = true) {
			// Throws if the id is unknown, before any controller call.
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			int level = building.level;
			this.Update();
			// The controller is not given spendResources. The flag only decides whether the costs
			// in the record are charged to the user.
			bool success = this._buildingsController.FinishBuild(id);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			CallFinishLevelUp callFinishLevelUp = this._zenject.Resolve<CallFinishLevelUp>();
			callFinishLevelUp.Id = id;
			callFinishLevelUp.Time = this._buildingsController.time;
			callFinishLevelUp.Call((CallBase result) => {
				// Success sends no analytics here, unlike the instant variant.
				success = this.ValidateFinishBuild(id, level);
				if (!success) {
					this.SendSyncErrorEvent();
				}
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_FINISH_FAILED", ErrorEvent.ESeverity.Error, "Failed to finish construction of building " + id + "(" + building.templateId + ") with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			this.user.ExperiencePoints += lastOperation.xp;
			return lastOperation.errorCode;
		}

		protected bool ValidateFinishBuild(string id, int level) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			// level is the value taken before finishing. For example, -1 must become 0, or 3 must
			// become 4, with the construction flag cleared.
			if (!(building != null && building.level == level + 1) || building.bIsBuilding != 0) {
				return false;
			}
			return true;
		}

		public int FinishBuildInstantly(string id, bool spendResources = true) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			int level = building.level;
			this.Update();
			bool success = this._buildingsController.FinishBuildInstantly(id, (object) spendResources);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			if (spendResources) {
				this.ApplyResourceCosts(lastOperation);
			}
			CallFinishLevelUpInstantly callFinishLevelUpInstantly = this._zenject.Resolve<CallFinishLevelUpInstantly>();
			callFinishLevelUpInstantly.Id = id;
			callFinishLevelUpInstantly.Time = this._buildingsController.time;
			callFinishLevelUpInstantly.Call((CallBase result) => {
				success = this.ValidateFinishBuildInstantly(id, level);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					this.TrackBuildEvents("Build", lastOperation, id);
				}
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_FINISH_INSTANTLY_FAILED", ErrorEvent.ESeverity.Error, "Failed to finish building " + id + "(" + building.templateId + ") using premium with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			this.user.ExperiencePoints += lastOperation.xp;
			return lastOperation.errorCode;
		}

		protected bool ValidateFinishBuildInstantly(string id, int level) {
			// Finishing instantly must reach the same end state as a normal finish.
			return this.ValidateFinishBuild(id, level);
		}

		/// <summary>
		/// Sends a produce call with an empty success handler, then runs CollectResources. That
		/// runs Update again and sends its own collect call, so two server calls go out in that
		/// order.
		/// </summary>
		public int ProduceAndCollectResources(string id) {
			this.Update();
			BuildingDynamicModel dynamicModel = this._gameDynamicModel.GetBuilding(id);
			CallProduce callProduce = this._zenject.Resolve<CallProduce>();
			callProduce.Id = id;
			callProduce.Time = this._buildingsController.time;
			callProduce.Call((CallBase result) => {
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_PRODUCE_FAILED", ErrorEvent.ESeverity.Error, "Failed to produce resources from building " + id + "(" + dynamicModel.templateId + ") with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			return this.CollectResources(id);
		}

		public virtual int CollectResources(string id) {
			this.Update();
			BuildingDynamicModel dynamicModel = this._gameDynamicModel.GetBuilding(id);
			BuildingStaticModel staticModel = this._gameStaticModel.GetBuilding(dynamicModel.templateId);
			// The template's produce_when_full flag picks between the controller's two production
			// methods before collecting.
			if (staticModel.produce_when_full) {
				this._buildingsController.ProduceResources(id);
			}
			else {
				this._buildingsController.ProduceCombinedResources(id);
			}
			// The collected amount is returned as soon as it is known locally, and added to the
			// player's stock. The server call is not validated afterwards.
			int amountCollected = this._buildingsController.CollectResources(id);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			// The returned amountCollected is the controller's figure, which can be larger than
			// what ApplyResourceRewards adds after capacity clipping.
			this.ApplyResourceRewards(lastOperation);
			CallCollect callCollect = this._zenject.Resolve<CallCollect>();
			callCollect.Id = id;
			callCollect.Time = this._buildingsController.time;
			callCollect.Call((CallBase result) => {
				// Uses the template's id as the analytics item id, whereas build events use the
				// template name.
				this.TrackBuildingEvents(ResourceEvent.EType.Addition, "Collect", staticModel.id, lastOperation);
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_COLLECT_FAILED", ErrorEvent.ESeverity.Error, "Failed to collect resources from building " + id + "(" + dynamicModel.templateId + ") with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			return amountCollected;
		}

		public bool CheckBuildCompletion(string id) {
			// Does not call Update, so it uses whatever time was last pushed into the controller.
			return this._buildingsController.CheckBuildCompletion(id);
		}

		public int CalculateBuildRemainingTime(string id, int level) {
			// Only time is refreshed, because a remaining-time query does not depend on resource
			// amounts.
			this.UpdateTime();
			return this._buildingsController.CalculateBuildRemainingTime(id, level);
		}

		public int CalculateRemainingBoostTime(string id) {
			this.UpdateTime();
			return this._buildingsController.CalculateRemainingBoostTime(id);
		}

		public int BoostProduction(string id) {
			this.Update();
			bool success = this._buildingsController.BoostProduction(id);
			BuildingOperationRecord lastOperation = this._buildingsController.lastOperation;
			if (!success) {
				return lastOperation.errorCode;
			}
			// Boost costs are always charged; there is no spendResources flag here.
			this.ApplyResourceCosts(lastOperation);
			CallBoost callBoost = this._zenject.Resolve<CallBoost>();
			callBoost.Id = id;
			BuildingDynamicModel dynamicModel = this._gameDynamicModel.GetBuilding(id);
			BuildingStaticModel staticModel = this._gameStaticModel.GetBuilding(dynamicModel.templateId);
			callBoost.Time = this._buildingsController.time;
			callBoost.Call((CallBase result) => {
				success = this.ValidateBoostProduction(id);
				if (!success) {
					this.SendSyncErrorEvent();
				}
				else {
					// The analytics item id is the template name prefixed with BOOST-.
					string itemId = "BOOST-" + staticModel.name;
					this.TrackBuildingEvents(ResourceEvent.EType.Substraction, "Boost", itemId, lastOperation);
				}
			}, (CallBase callObject) => {
				this._analyticsProvider.SendEvent(new ErrorEvent("BUILDING_BOOST_FAILED", ErrorEvent.ESeverity.Error, "Failed to boost production of building " + id + "(" + dynamicModel.templateId + ") with error code " + callObject.errorCode));
				this.SendSyncErrorEvent();
			});
			return lastOperation.errorCode;
		}

		protected bool ValidateBoostProduction(string id) {
			BuildingDynamicModel building = this._gameDynamicModel.GetBuilding(id);
			// The server result is accepted only if the building now carries a non-zero boost
			// flag.
			if (building == null || building.bIsBoosted == 0) {
				return false;
			}
			return true;
		}

		public bool UpdateBoostState(string id) {
			this.Update();
			return this._buildingsController.UpdateBoostState(id);
		}

		public string GetNewBuildingId(string templateId) {
			// The main building always gets the fixed main_building_id, which is the id Create
			// compares against to choose the main-building server call. Others get a generated id.
			if (templateId == this._buildingsController.main_building_id) {
				return this._buildingsController.main_building_id;
			}
			return RandomIdGenerator.GenerateNewId();
		}

		public void Update() {
			// Time goes in first, then the resource amounts. Every action relies on both before it
			// calls the controller.
			this.UpdateTime();
			this.UpdateResources();
		}

		public void UpdateTime() {
			int timestamp = this._serverTime.GetServerTimestamp();
			this._buildingsController.UpdateTime(timestamp);
		}

		public void UpdateResources() {
			// Overwrites the controller's amount for every resource in the static model with the
			// user's current amount.
			foreach (string resource in this._gameStaticModel.Resources) {
				int resourceAmount = this._userController.GetResourceAmount(resource);
				this._buildingsController.resources.Set(resource, resourceAmount);
			}
		}

		protected void AddBuilding(string id) {
			// Reads the model the controller has just created. That model is written into the
			// player's dynamic model and registered with a freshly resolved Building in the
			// warehouse.
			BuildingDynamicModel model = (BuildingDynamicModel) this._buildingsController.buildings_data.@get(id);
			BuildingStaticModel template = this._gameStaticModel.GetBuilding(model.templateId);
			Building building = this._zenject.Resolve<Building>();
			building.Init(template, model);
			this._gameDynamicModel.SetBuilding(id, model);
			this._buildingWarehouse.RegisterAndResolve(id, building);
			this.buildings.Add(building);
		}

		protected void ApplyResourceCosts(BuildingOperationRecord lastOperation) {
			// resources and amounts are parallel arrays indexed together. Zero entries are
			// skipped, and each other amount is subtracted; for example, 50 wood becomes
			// AddResourceAmount of wood with -50. No floor or capacity check is made here.
			for (int i = 0; i < lastOperation.resources.length; i++) {
				int amount = (int) lastOperation.amounts[i];
				if (amount != 0) {
					string resource = (string) lastOperation.resources[i];
					this._userController.AddResourceAmount(resource, -amount);
				}
			}
		}

		protected void ApplyResourceRewards(BuildingOperationRecord lastOperation) {
			for (int i = 0; i < lastOperation.resources.length; i++) {
				int amount = (int) lastOperation.amounts[i];
				if (amount != 0) {
					string resource = (string) lastOperation.resources[i];
					int maxCapacity = this.GetMaxCapacity(resource);
					// Clips the refund so the stock ends exactly at capacity. For example, with
					// stock 900, cap 1000 and refund 300, only 100 is added. A stock already over
					// the cap gets nothing.
					if (this._userController.GetResourceAmount(resource) + amount > maxCapacity) {
						amount = Mathf.Max(0, maxCapacity - this._userController.GetResourceAmount(resource));
					}
					this._userController.AddResourceAmount(resource, amount);
				}
			}
		}

		protected void TrackBuildEvents(string itemType, BuildingOperationRecord lastOperation, string buildingId) {
			// Looks up the building's display name through its template and reports the resources
			// as a subtraction.
			BuildingDynamicModel dynamicModel = this._gameDynamicModel.GetBuilding(buildingId);
			string buildingName = this._gameStaticModel.GetBuilding(dynamicModel.templateId).name;
			this.TrackBuildingEvents(ResourceEvent.EType.Substraction, itemType, buildingName, lastOperation);
		}

		protected void TrackBuildingEvents(ResourceEvent.EType eventType, string itemType, string itemId, BuildingOperationRecord lastOperation) {
			// Sends one ResourceEvent for each resource with a non-zero amount, in the record's
			// order.
			for (int i = 0; i < lastOperation.resources.length; i++) {
				int amount = (int) lastOperation.amounts[i];
				if (amount != 0) {
					string resource = (string) lastOperation.resources[i];
					this._analyticsProvider.SendEvent(new ResourceEvent(eventType, itemType, itemId, amount, resource));
				}
			}
		}

		public int GetPremiumForResource(string resourceName, int amount) {
			// Converts the amount of a resource into its premium price using the controller's
			// resource data.
			return this._buildingsController.resources.CalculateConversionToPremium(resourceName, amount);
		}

		protected void SendSyncErrorEvent() {
			// Notifies global subscribers that the local state and the server's result no longer
			// agree.
			this._messageBus.Notify(new SyncErrorEvent());
		}
	}
}
