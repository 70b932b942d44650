/*
 * Runs a Unity menu where the local user creates, builds, cancels, finishes, boosts and collects
 * from buildings, with one EnhancedScroller row per building and the outcome shown as text.
 * Initialize must run first: it makes this class the scroller's delegate, initializes the injected
 * BuildingSystem, fills the template dropdown from the static model and loads the rows. Each
 * frame, Update advances the building system's clock, finishes builds whose time is up, refreshes
 * boost state and writes the selected building's remaining times. Clicking a row selects a
 * building, and every button handler acts on that selection, then refreshes resource totals, stats
 * text or the row list as needed.
 */
using System.Collections.Generic;

using EnhancedUI.EnhancedScroller;

using TMPro;

using UnityEngine;

using Zenject;

using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.ui;
using zaltanix.corebase.user;

namespace zaltanix.game.ui
{

    /// <summary>
    /// Serves as its own scroller delegate, so the row count and row contents always come from the
    /// injected BuildingSystem's buildings list.
    /// </summary>
    public class CityBuildingMenu : BasicMenu, IEnhancedScrollerDelegate
    {

        public EnhancedScroller buildingsScroller;
        public  BuildingCellView buildingsCellViewPrefab;
        public TMP_Dropdown templateIdDropdown;

        public TMP_Text timeLeftLabel;

        public TMP_Text statsLabel;

        public TMP_Text resultLabel;
        public TMP_Text resourcesLabel;

        [Inject]
        BuildingSystem _buildingSystem;

        [Inject]
        IGameStaticModel _gameStaticModel;

        [Inject]
        UserController _userController;

        [Inject(Id = "localUserView")]
        UserView _userView;

        /// <summary>
        /// Null until a row is clicked; Initialize resets it, and a cancel that leaves the building
        /// at a negative level clears it again.
        /// </summary>
        Building _selectedBuilding;

        /// <summary>
        /// The order matters: the delegate is set and the building system initialized before
        /// ReloadData, because reloading asks this delegate for the cell count and cell views,
        /// which read the buildings list.
        /// </summary>
        public void Initialize()
        {
            buildingsScroller.Delegate = this;
            this._selectedBuilding = null;
            this._buildingSystem.Init();

            InitializeTemplateIdsDropdown();

            this.buildingsScroller.ReloadData();

            this.timeLeftLabel.text = "";
            this.statsLabel.text = "NO BUILDING SELECTED";
            this.resultLabel.text = "";

            RefreshResources();
        }

        /// <summary>
        /// UpdateTime runs before the loop so completion and boost checks see the current time. A
        /// building still under construction is finished once CheckBuildCompletion reports true; a
        /// building not under construction but boosted gets its boost state updated. The whole
        /// block is skipped while no building system has been injected.
        /// </summary>
        void Update()
        {
            if (_buildingSystem != null)
            {
                this._buildingSystem.UpdateTime();
                for (int i = 0; i < this._buildingSystem.buildings.Count; i++)
                {
                    Building newBuilding = this._buildingSystem.buildings[i];
                    if (newBuilding.IsBuilding)
                    {
                        if (this._buildingSystem.CheckBuildCompletion(newBuilding.Id))
                        {
                            FinishBuild(newBuilding);
                        }
                    }
                    else if (newBuilding.IsBoosted)
                    {
                        this._buildingSystem.UpdateBoostState(newBuilding.Id);
                    }
                }
            }

            if (this._selectedBuilding != null)
            {
                // For a building with 12 seconds of construction left and no boost, this produces
                // "BUILD TIME LEFT: 12s, BOOST TIME LEFT: 0s".
                string debug = "BUILD TIME LEFT: ";
                if (this._selectedBuilding.IsBuilding)
                {
                    int buildRemainingTime = this._buildingSystem.CalculateBuildRemainingTime(this._selectedBuilding.Id, this._selectedBuilding.Level);
                    debug += buildRemainingTime + "s";
                }
                else
                {
                    debug += "0s";
                }
                debug += ", BOOST TIME LEFT: ";
                if (this._selectedBuilding.IsBoosted)
                {
                    int boostRemainingTime = this._buildingSystem.CalculateRemainingBoostTime(this._selectedBuilding.Id);
                    debug += boostRemainingTime + "s";
                }
                else
                {
                    debug += "0s";
                }
                this.timeLeftLabel.text = debug;
            }
            else
            {
                this.timeLeftLabel.text = "NO BUILDING SELECTED";
            }
        }

        /// <summary>
        /// Each option's text is the raw template id, in the order of the static model's Buildings,
        /// because the create handlers read the selected option's text back and pass it on as the
        /// template id.
        /// </summary>
        void InitializeTemplateIdsDropdown()
        {
            this.templateIdDropdown.ClearOptions();

            List<string> optionsData = new List<string>();

            foreach (string newTemplateId in this._gameStaticModel.Buildings)
            {
                BuildingStaticModel newBuildingModel = this._gameStaticModel.GetBuilding(newTemplateId);
                optionsData.Add(newTemplateId);
            }
            this.templateIdDropdown.AddOptions(optionsData);

        }

        void SetSelectedBuilding(Building building)
        {
            this._selectedBuilding = building;

            RefreshStats();
        }

        void RefreshStats()
        {
            if (_selectedBuilding == null)

            {
                this.statsLabel.text = "NO BUILDING SELECTED";
            }
            else

            {     
                this.statsLabel.text = _selectedBuilding.Id + ", template: " + _selectedBuilding.TemplateId + ", level: " + _selectedBuilding.Level;
            }
        }

        /// <summary>
        /// One row per building in the building system.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return this._buildingSystem.buildings.Count;
        }

        /// <summary>
        /// Every row has the same fixed height of 200, whatever the building.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 200;
        }

        /// <summary>
        /// dataIndex indexes the buildings list directly, so after buildings are added or removed
        /// the handlers call ReloadData to keep row count and list in step.
        /// </summary>
        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {

            // fetch a cell from the scroller's recycling system
            BuildingCellView cellView = scroller.GetCellView(buildingsCellViewPrefab) as BuildingCellView;

            cellView.name = "Cell " + dataIndex.ToString();

            Building building = _buildingSystem.buildings[dataIndex];
            cellView.SetData(building);

            // The callback makes a click on this row call SetSelectedBuilding with the row's
            // building.
            cellView.SetCallback(SetSelectedBuilding);

            return cellView;
        }

        /// <summary>
        /// Joins "id: amount" pairs with ", ", adding the separator only before entries after the
        /// first, so two resources give "A: 10, B: 5"; with no resources the label becomes empty.
        /// </summary>
        void RefreshResources()
        {
            string resultResourcesLabel = "";
            
            foreach (string resourceId in this._gameStaticModel.Resources)
            {
                if (resultResourcesLabel.Length > 0)
                {
                    resultResourcesLabel += ", ";
                }

                int resourceAmount = 0;
                resourceAmount = this._userController.GetResourceAmount(resourceId);
                resultResourcesLabel += resourceId + ": " + resourceAmount;
            }
            this.resourcesLabel.text = resultResourcesLabel;
        }

        /// <summary>
        /// ErrorCodes.BuildingsNone means success; any other code is shown as "ERROR: " followed by
        /// its number.
        /// </summary>
        void RefreshResultLabel(int error)
        {
            if (error != ErrorCodes.BuildingsNone)
            {
                this.resultLabel.text = "ERROR: " + error;
            }
            else
            {
                this.resultLabel.text = "SUCCESS";

            }
        }

        /// <summary>
        /// Called from Update when a build completes; stats are refreshed only when the finished
        /// building is the selected one, since the stats text shows its level.
        /// </summary>
        void FinishBuild(Building building)
        {
            int result = this._buildingSystem.FinishBuild(building.Id, true);
            RefreshResultLabel(result);

            if (_selectedBuilding == building)
            {
                RefreshStats();
            }
        }

        /// <summary>
        /// The template comes from the dropdown's selected option and a fresh id from the building
        /// system; on success the totals are refreshed and the list reloaded so the new row
        /// appears, while the selection stays unchanged.
        /// </summary>
        public void OnCreateButtonClick()
        {
            string templateId = this.templateIdDropdown.options[this.templateIdDropdown.value].text;
            string newId = this._buildingSystem.GetNewBuildingId(templateId);

            int result = this._buildingSystem.Create(newId, templateId, true);
            RefreshResultLabel(result);

            if (result == ErrorCodes.BuildingsNone)
            {
                RefreshResources();
                this.buildingsScroller.ReloadData();
            }
               
        }

        /// <summary>
        /// Same flow as OnCreateButtonClick, but through CreateInstantly.
        /// </summary>
        public void OnCreateInstantlyButtonClick()
        {
            string templateId = this.templateIdDropdown.options[this.templateIdDropdown.value].text;
            string newId = this._buildingSystem.GetNewBuildingId(templateId);

            int result = this._buildingSystem.CreateInstantly(newId, templateId, true);
            RefreshResultLabel(result);

            if (result == ErrorCodes.BuildingsNone)
            {
                RefreshResources();
                this.buildingsScroller.ReloadData();
            }
        }

        /// <summary>
        /// Builds the selected building from its current level; on success resource totals and
        /// stats text are refreshed.
        /// </summary>
        public void OnBuildButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int result = this._buildingSystem.Build(this._selectedBuilding.Id, this._selectedBuilding.Level, true);
                RefreshResultLabel(result);

                if (result == ErrorCodes.BuildingsNone)
                {
                    RefreshResources();

                    RefreshStats();
                }
            }
        }

        /// <summary>
        /// Same flow as OnBuildButtonClick, but through BuildInstantly.
        /// </summary>
        public void OnBuildInstantlyButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int result = this._buildingSystem.BuildInstantly(this._selectedBuilding.Id, this._selectedBuilding.Level, true);
                RefreshResultLabel(result);

                if (result == ErrorCodes.BuildingsNone)
                {
                    RefreshResources();

                    RefreshStats();
                }
            }
        }

        public void OnCancelButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int result = this._buildingSystem.CancelBuild(this._selectedBuilding.Id);
                RefreshResultLabel(result);

                if (result == ErrorCodes.BuildingsNone)
                {
                    // A negative level after a successful cancel is taken to mean the building no
                    // longer exists, so the selection is cleared and the list reloaded before
                    // RefreshStats, which then shows "NO BUILDING SELECTED".
                    if (this._selectedBuilding.Level < 0)
                    {
                        this._selectedBuilding = null;

                        this.buildingsScroller.ReloadData();
                    }

                    RefreshResources();

                    RefreshStats();
                }
            }
        }

        /// <summary>
        /// On success only the resource totals are refreshed.
        /// </summary>
        public void OnFinishBuildInstantlyButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int result = this._buildingSystem.FinishBuildInstantly(this._selectedBuilding.Id, true);
                RefreshResultLabel(result);

                if (result == ErrorCodes.BuildingsNone)
                {
                    RefreshResources();
                }
            }
        }


        /// <summary>
        /// CollectResources returns an amount rather than an error code, so the label always
        /// reports success; the resource id is looked up in the template's resource_produced list
        /// at the building's current level.
        /// </summary>
        public void OnCollectResourcesButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int resourceAmount = this._buildingSystem.CollectResources(this._selectedBuilding.Id);

                string resourceId = this._gameStaticModel.GetBuilding(this._selectedBuilding.TemplateId).resource_produced[this._selectedBuilding.Level];

                this.resultLabel.text = "SUCCESS, resources collected: " + resourceAmount + ", resource id: " + resourceId;

                RefreshResources();
            }
        }

        /// <summary>
        /// On success of BoostProduction only the resource totals are refreshed; the boost time
        /// shown comes from Update.
        /// </summary>
        public void OnBoostProductionButtonClick()
        {
            if (this._selectedBuilding == null)
            {
                this.resultLabel.text = "ERROR: NO BUILDING SELECTED";
            }
            else
            {
                int result = this._buildingSystem.BoostProduction(this._selectedBuilding.Id);
                RefreshResultLabel(result);

                if (result == ErrorCodes.BuildingsNone)
                {
                    RefreshResources();
                }
            }
        }

    }

}
