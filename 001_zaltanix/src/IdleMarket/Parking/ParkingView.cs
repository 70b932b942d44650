using System;
using Zaltanix.IdleMarket.Market;
using Sirenix.OdinInspector;
using UnityEngine;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.Cars; 
using System.Collections.Generic; 
using Zaltanix.IdleMarket.VIP;
using Zenject;
using CarMovementView = Zaltanix.IdleMarket.Cars.CarMovementView;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// Owns the parking state that outlives prefab swaps. The surface flags are indexed by slot
    /// GlobalIndex and the underground flags by slot index, each sized to MAX_PARKING_SLOTS. They
    /// are replayed onto the lanes after every visual refresh.
    /// </summary>
    public class ParkingView : GeneratorViewBase
    {
        /// <summary>
        /// Upper bound on both global surface slot indexes and underground slot indexes; any index
        /// at or above it falls outside the state arrays.
        /// </summary>
        private readonly int MAX_PARKING_SLOTS = 256;
        private ParkingVisualModel _parkingVisualModel;
        [Inject] protected VIPSystem VIPSystem { get; private set; }

        private bool[] _usedPositions;
        private bool[] _reservedPositions;

        private bool[] _undergroundReserved;
        private bool[] _undergroundUsed;

        [Inject] private PeopleSystem _peopleSystem;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private CarSystem _carSystem;
        [Inject] private Model.MarketGameStaticModel _marketGameStaticModel;

        private List<int> _availableIndexes;
        
        public Transform VipParkingPoint => _parkingVisualModel.VipPoint;
        public Transform VipClientPoint => _parkingVisualModel.VipClientPoint;
        public Transform CarSpawnPoint => _parkingVisualModel.CarSpawnPoint;
        public Transform[] EntryPath => _parkingVisualModel.EntryPath;
        public Transform BusPoint => _parkingVisualModel.BusPoint;
        public Transform CarDespawnPoint => _parkingVisualModel.CarDespawnPoint;
        public Transform[] ExitPath => _parkingVisualModel.ExitPath;
        public ParkingLane[] Lanes => _parkingVisualModel.Lanes;
        public ParkingUndergroundLane UndergroundLane => _parkingVisualModel.UndergroundParking;
        public ParkingQueueSlot[] QueueSlots => _parkingVisualModel.QueueSlots;
        public ParkingUsageDisplayer UsageDisplayer => _parkingVisualModel.UsageDisplayer;
        
        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalSlotsCount => TotalSurfaceSlotsCount + TotalUndergroundSlotsCount;
        
        /// <summary>
        /// How many of the slots within this parkings all lanes are available (not taken by another car).
        /// </summary>
        public int VisuallyAvailableSlotsCount => _parkingVisualModel.VisuallyAvailableSurfaceSlots + UndergroundVisuallyAvailableSlots;
        
        /// <summary>
        /// How many of the slots within this parkings all lanes are available (not taken by another car).
        /// </summary>
        public int AvailableSlotsCount => _parkingVisualModel.AvailableSurfaceSlots + UndergroundAvailableSlots;

        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalSurfaceSlotsCount => _parkingVisualModel.TotalSurfaceSlots;

        /// <summary>
        /// How many of the surface slots are available (not used and not reserved).
        /// 
        /// IMPORTANT :
        ///     This number is important becasue it allows cars to know
        ///     whether they can make reservations in the parking or not.
        /// </summary>
        public int AvailableSurfaceSlotsCount => _parkingVisualModel.AvailableSurfaceSlots;
        
        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalUndergroundSlotsCount => _parkingVisualModel.TotalUndergroundSlotsCount;

        /// <summary>
        /// How many of the slots within the underground parking are available (not taken by another car).
        /// </summary>
        public int UndergroundAvailableSlots
        {
            get
            {
                if (UndergroundLane == null)
                {
                    return 0;
                }

                return UndergroundLane.AvailableSlotsCount;
            }
        }
        
        /// <summary>
        /// How many of the slots within the underground parking are visually available (not taken by another car).
        /// </summary>
        public int UndergroundVisuallyAvailableSlots
        {
            get
            {
                if (UndergroundLane == null)
                {
                    return 0;
                }

                return UndergroundLane.VisuallyAvailableSlotsCount;
            }
        }

        /// <summary>
        /// True if underground parking lane has at least one available slot.
        /// </summary>
        public bool HasUndergroundSlot
        {
            get
            {
                if (UndergroundLane == null)
                {
                    return false;
                }

                return UndergroundLane.HasSlotAvailable;
            }
        }

        /// <summary>
        /// Tells you where you can find where parked car in underground parking can access to enter.
        /// </summary>
        public Vector3 UndergroundAccessPoint
        {
            get
            {
                if (UndergroundLane == null)
                {
                    return Vector3.zero;
                }

                if (UndergroundLane.Walkway.Length < 1)
                {
                    return Vector3.zero;
                }

                return UndergroundLane.Walkway[0].position;
            }
        }

        /// <summary>
        /// How many slots there is in the parking, dedicated to cars during the queue time.
        /// </summary>
        public int QueueSlotsCount => _parkingVisualModel.QueueSlotsCount;
        
        /// <summary>
        /// Tells you how many of slots within the parking, dedicated to cars during the queue time,
        /// are not already used.
        /// </summary>
        public int AvailableQueueSlotsCount => _parkingVisualModel.AvailableQueueSlotsCount;

        #region GeneratorViewBase

        public override void Init(Generators.GeneratorModel model)
        {
            base.Init(model);

            // Initialize capacity of underground parkings.
            if (UndergroundLane != null)
            {
                // Underground capacity is six spaces per employee beyond the first 8. Example: 12
                // employees give 4 times 6 = 24 spaces, and 8 or fewer give 0.
                var effectiveEmployeesCount = Mathf.Max(0, model.TotalEmployees - 8);
                
                // Initialize resizes to the lane's current Capacity first, so the flag arrays
                // exist before they are resized to the staff-based size.
                UndergroundLane.Initialize();
                UndergroundLane.Resize(effectiveEmployeesCount * 6);
            }
            
            UsageDisplayer.Show(_parkingVisualModel);
            RefreshUsage();
        }

        public void RefreshUsage()
        {
            // Reapplies the staff-based size on every refresh so hiring grows the underground
            // level. Resize keeps flags below the new capacity.
            if (_model != null && UndergroundLane != null)
            {
                var effectiveEmployeesCount = Mathf.Max(0, _model.TotalEmployees - 8);
                UndergroundLane.Resize(effectiveEmployeesCount * 6);
            }

            var effectiveCount = _parkingVisualModel.TotalAvailableSlots;
            
            UsageDisplayer.Refresh();
        }

        #endregion

        #region Models

        /// <summary>
        /// Returns the ParkingSlot referenced the giving GlobalIndex
        /// That allow other elements to know which slot is available.
        /// </summary>
        /// <param name="globalIndex"></param>
        /// <returns></returns>
        public ParkingSlot GetSlot(int globalIndex)
        {

            // Linear scan over every slot of every lane; logs an error and returns null when no
            // slot carries the index.
            var lanes = Lanes;
            foreach (var lane in lanes)
            {
                for (var j = 0; j < lane.SlotsCount; j++)
                {
                    var slot = lane.GetSlot(j);
                    if (slot.GlobalIndex == globalIndex)
                    {
                        return slot;
                    }
                }
            }

            Debug.LogError($"Unable to find slot with global index {globalIndex}");
            return null;
        }

        /// <summary>
        /// Set slot as reserved.
        /// </summary>
        /// <param name="slot"></param>
        public bool ReserveSlot(ParkingSlot slot)
        {
            // A slot that belongs to no lane is refused, and the stored flags stay untouched.
            var parent = FindParentLane(slot);
            
            if (parent == null)
            {
                return false;
            }
            
            parent.ReserveSlot(slot);

            // Mirrors the lane state into the persistent array so the reservation survives the
            // next prefab swap.
            _reservedPositions[slot.GlobalIndex] = true;
            return true;
        }

        /// <summary>
        /// Set slot as used.
        /// </summary>
        /// <param name="slot"></param>
        public bool UseSlot(ParkingSlot slot)
        {
            var parent = FindParentLane(slot);
            if (parent == null)
            {
                return false;
            }

            parent.UseSlot(slot);
            _usedPositions[slot.GlobalIndex] = true;
            
            // Only use and free change the visible count, so reserving does not refresh the label.
            UsageDisplayer.Refresh();
            return true;
        }

        /// <summary>
        /// Set slot as free.
        /// </summary>
        /// <param name="slot"></param>
        public bool FreeSlot(ParkingSlot slot)
        {
            var parent = FindParentLane(slot);
            if (parent == null)
            {
                return false;
            }

            parent.FreeSlot(slot);
            
            _usedPositions[slot.GlobalIndex] = false;
            _reservedPositions[slot.GlobalIndex] = false;
            
            UsageDisplayer.Refresh();
            
            return true;
        }

        /// <summary>
        /// Replays stored flags onto freshly built lanes. A used slot is also reserved so it cannot
        /// be handed out again. Every other slot is explicitly freed so no lane keeps stale state.
        /// </summary>
        public void SyncParkingSlotsUsage(bool[] reservedPositions, bool[] usedPositions, ParkingLane[] destination)
        {
            foreach (var lane in destination)
            {
                for (var i = 0; i < lane.SlotsCount; i++)
                {
                    var slot = lane.GetSlot(i);
                    var slotUsed = usedPositions[slot.GlobalIndex];
                    var slotReserved = reservedPositions[slot.GlobalIndex];
                    // The stored data always wins over whatever state the lane had.
                    if (slotUsed)
                    {
                        // Cuando evolucionamos siempre ejecutamos los datos (sea free, used o reserved) tanto para la data interna
                        // como para la visual, pues a veces nos podemos encontrar con que yendo hacia el parking, y estando el parking
                        // en evolución, tenemos una posición libre pero nosotros la tenemos "usada/llena", por lo que hay que reservarla

                        // De todas formas siempre pueden existir estados incorrectos entre el JSON y aqui
                        // Por ello, estariamos aplicando forzadamente aquello que dice el JSON
                    
                        lane.ReserveSlot(slot);
                        lane.UseSlot(slot);
                    }
                    else if (slotReserved)
                    {
                        lane.ReserveSlot(slot);
                    }
                    else
                    {
                        lane.FreeSlot(slot);
                    }
                }
            }
        }
        
        /// <summary>
        /// Initialize resets the lane's arrays only up to its current Capacity, keeping earlier
        /// flags. Indexes at or above that capacity are ignored by the lane.
        /// </summary>
        public void SyncParkingSlotsUsage(bool[] reserved, bool[] used, ParkingUndergroundLane destination)
        {
            destination.Initialize();
            
            for (var i = 0; i < reserved.Length; i++)
            {
                if (reserved[i])
                {
                    destination.ReserveSlot(i);
                }
            }
            
            for (var i = 0; i < used.Length; i++)
            {
                if (used[i])
                {
                    destination.UseSlot(i);
                }
            }
        }
        
        protected override string GetVisualPrefabPath()
        {
            // Falls back to the unprefixed prefab path when no prefab exists for the current
            // evolution prefix.
            var evolution = _marketSystem.GetModel().evolution;
            var totalEmployees = _model.TotalEmployees;
            
            var path = ResourcesUtils.FindParkingPrefabPath(FindPrefabPrefix(evolution), totalEmployees);
            if (string.IsNullOrEmpty(path))
            {
                path = ResourcesUtils.FindParkingPrefabPath(string.Empty, totalEmployees);
            }

            return path;
        }
        
        /// <summary>
        /// The evolution argument is not used; the prefix always comes from the market view's
        /// current visual setup.
        /// </summary>
        private string FindPrefabPrefix(int evolution)
        {
            return _marketSystem.View.EvolutionVisualSetup.PrefabPrefix;
        }

        public ParkingLane FindParentLane(ParkingSlot slot)
        {
            var lanes = Lanes;
            foreach (var lane in lanes)
            {
                if (lane.HasSlot(slot))
                {
                    return lane;
                }
            }

            return null;
        }
        
        #endregion

        protected override void OnAfterVisualRefresh(Transform prefab)
        {
            // A missing ParkingVisualModel is only logged, and the Initialize call below then
            // throws.
            _parkingVisualModel = prefab.GetComponent<ParkingVisualModel>();
            if (_parkingVisualModel == null)
            {
                Debug.LogError("parking " + GetVisualPrefabPath() + " has no ParkingVisualModel object!");
            }

            _parkingVisualModel.Initialize();

            // Gives every surface slot a unique global index by numbering lanes consecutively in
            // child order. Example: lanes of 5 and 3 slots get 0 to 4 and 5 to 7.
            var globalIndex = 0;
            var lanes = Lanes;
            foreach (var lane in lanes)
            {
                lane.Initialize(globalIndex);
                globalIndex += lane.SlotsCount;
            }

            // The arrays are created only once, so state from the previous prefab is kept across
            // visual refreshes. Reset nulls them to start over.
            if (_usedPositions == null)
            {
                _usedPositions = new bool[MAX_PARKING_SLOTS];
            }

            if (_reservedPositions == null)
            {
                _reservedPositions = new bool[MAX_PARKING_SLOTS];
            }
            
            if (_undergroundReserved == null)
            {
                _undergroundReserved = new bool[MAX_PARKING_SLOTS];
            }

            if (_undergroundUsed == null)
            {
                _undergroundUsed = new bool[MAX_PARKING_SLOTS];
            }
            
            UsageDisplayer.Show(_parkingVisualModel);
            
            // Restores state before cars are re-parked below, so the lanes already know which
            // slots are taken.
            SyncParkingSlotsUsage(_reservedPositions, _usedPositions, Lanes);
            
            if (UndergroundLane != null)
            {
                // Applies the staff-based size before the replay so flags beyond the prefab's
                // default capacity are kept.
                RefreshUsage();
                SyncParkingSlotsUsage(_undergroundReserved, _undergroundUsed, UndergroundLane);
            }
            
            RefreshUsage();
            
            // The lane pool must exist before ResetRandomLaneGenerator, which clears it.
            _availableIndexes = new List<int>();
            ResetRandomLaneGenerator();

            _carSystem.ParkAllCars();
            VIPSystem.ForceParkVIPCars();
        }

        public ParkingLane GetLane(int index)
        {
            if (index < 0) return null;
            if (index >= Lanes.Length) return null;

            return Lanes[index];
        }

        /// <summary>
        /// Uses an intermediary list to generate a random parking lane that has at least one slot available.
        /// </summary>
        /// <returns>Returns a random parking lane.</returns>
        public ParkingLane GetRandomAvailableLane()
        {
            // Lanes are drawn without replacement until the pool empties, then it is rebuilt from
            // the lanes that still have room. This spreads cars across lanes.
            if (_availableIndexes.Count < 1)
            {
                ResetRandomLaneGenerator();
            }

            // Still empty after a rebuild means no lane has a free slot.
            if (_availableIndexes.Count < 1)
            {
                return null;
            }
            
            var randomIndex = UnityEngine.Random.Range(0, _availableIndexes.Count);
            var lane = GetLane(_availableIndexes[randomIndex]);
            _availableIndexes.RemoveAt(randomIndex);
            return lane;
        }

        public void ResetRandomLaneGenerator()
        {
            _availableIndexes.Clear();
            for (var i = 0; i < Lanes.Length; i++)
            {
                if (Lanes[i].HasSlotAvailable)
                {
                    _availableIndexes.Add(i);
                }
            }
        }

        public ParkingSlot GetRandomAvailableSlot()
        {
            var lane = GetRandomAvailableLane();
            if (lane == null)
            {
                return null;
            }

            return lane.GetRandomAvailableSlot();
        }

        public Vector3[] CreatePathFromSlotToMarket(ParkingSlot slot)
        {
            if (slot == null)
            {
                Debug.LogError("NULL slot used whn trying to create path to slot.");
            }
            // A null slot is only logged; FindParentLane then returns null, and IndexOf throws.
            var lane = FindParentLane(slot);
            var index = lane.IndexOf(slot);
            return lane.CreatePathFromSlotToMarket(index);
        }

        public Vector3[] CreatePathFromMarketToSlot(ParkingSlot slot)
        {
            var lane = FindParentLane(slot);
            var index = lane.IndexOf(slot);
            return lane.CreatePathFromMarketToSlot(index);
        }

        /// <summary>
        /// Hard reset, forget whatever previous state was, only used on intra/inter level changes.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Both the surface and the underground flags are cleared.
            _usedPositions = null;
            _reservedPositions = null;
            _undergroundReserved = null;
            _undergroundUsed = null;
        }


        /// <summary>
        /// Picks randomly between all exit paths.
        /// </summary>
        /// <returns></returns>
        public Transform[] SelectRandomOnFootExitPath()
        {
            // Assumes at least one exit container exists; an empty array makes the indexing throw.
            var index = UnityEngine.Random.Range(0, _parkingVisualModel.OnFootExitPathContainers.Length);
            return _parkingVisualModel.OnFootExitPathContainers[index].GetAllChildPoints();
        }

        /// <summary>
        /// Returns the on-foot entry path.
        /// </summary>
        /// <returns></returns>
        public Transform[] SelectRandomOnFootEntryPath()
        {
            var container = _parkingVisualModel.OnFootEntryPathContainer;
            return container.GetAllChildPoints();
        }


        /// <summary>
        /// Tells system that underground slot is reserved.
        /// Which means that another car cannot take it.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool ReserveUndergroundSlot(int slotIndex)
        {
            // Bounds check against the state array, not the lane capacity. The lane ignores
            // indexes beyond its own size.
            if (slotIndex < 0 || slotIndex >= _undergroundReserved.Length)
            {
                Debug.LogError($"#Parking# Trying to reserve underground slot {slotIndex} but that's out of bounds.");
                return false;
            }

            // It may happen that underground parking has not been yet built.
            if (UndergroundLane == null)
            {
                Debug.LogError($"#Parking# No parking is currently present when trying to reserve it. This may occur while playing the evolution animation.");
                return false;
            }

            _undergroundReserved[slotIndex] = true;
            UndergroundLane.ReserveSlot(slotIndex);
            return true;
        }
        
        /// <summary>
        /// Tells system that underground slot is used.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool UseUndergroundSlot(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= _undergroundUsed.Length)
            {
                Debug.LogError($"#Parking# Trying to use underground slot {slotIndex} but that's out of bounds.");
                return false;
            }
            
            // It may happen that underground parking has not been yet built.
            // That's typically what you get during an evolution animation play.
            if (UndergroundLane == null)
            {
                Debug.LogError($"#Parking# No parking is currently present when trying to use it. This may occur while playing the evolution animation.");
                return false;
            }

            // The persistent flag is set only after the null check, so a failed call leaves no
            // stored state.
            _undergroundUsed[slotIndex] = true;
            UndergroundLane.UseSlot(slotIndex);
            
            UsageDisplayer.Refresh();
            return true;
        }
        
        /// <summary>
        /// Tells system that underground slot is no more used, nor reserved.
        /// Which means that another car can take it.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool FreeUndergroundSlot(int slotIndex)
        {
            if (slotIndex < 0 
                || slotIndex >= _undergroundReserved.Length
                || slotIndex >= _undergroundUsed.Length)
            {
                Debug.LogError($"#Parking# Trying to free underground slot {slotIndex} but that's out of bounds.");
                return false;
            }

            _undergroundReserved[slotIndex] = false;
            _undergroundUsed[slotIndex] = false;
            
            // The persistent flags are cleared before this check, so they stay cleared even if the
            // lane is missing.
            if (UndergroundLane == null)
            {
                Debug.LogError($"#Parking# No parking is currently present when trying to free it. This may occur while playing the evolution animation.");
                return false;
            }

            UndergroundLane.FreeSlot(slotIndex);

            UsageDisplayer.Refresh();
            return true;
        }
        
        /// <summary>
        /// Tell system that given slot is used by the giving car.
        /// </summary>
        /// <param name="queueSlotIndex"></param>
        /// <param name="car"></param>
        /// <returns></returns>
        public bool UseQueueSlot(int queueSlotIndex, CarMovementView car)
        {
            if (queueSlotIndex < 0)
            {
                return false;
            }
            if (queueSlotIndex >= QueueSlotsCount)
            {
                return false;
            }

            QueueSlots[queueSlotIndex].Use(car);
            return true;
        }

        /// <summary>
        /// Tells you whether given slot is not used.
        /// </summary>
        /// <param name="queueSlotIndex"></param>
        /// <returns></returns>
        public bool IsQueueSlotAvailable(int queueSlotIndex)
        {
            if (queueSlotIndex < 0)
            {
                return false;
            }
            if (queueSlotIndex >= QueueSlotsCount)
            {
                return false;
            }

            return !QueueSlots[queueSlotIndex].IsUsed;
        }

        /// <summary>
        /// Tells system that the giving slot is not longer used.
        /// </summary>
        /// <param name="queueSlotIndex"></param>
        /// <returns></returns>
        public bool FreeQueueSlot(int queueSlotIndex)
        {
            if (queueSlotIndex < 0)
            {
                return false;
            }
            if (queueSlotIndex >= QueueSlotsCount)
            {
                return false;
            }

            QueueSlots[queueSlotIndex].Free();
            return true;
        }

        /// <summary>
        /// Tells you which slot object is at given queue position.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ParkingQueueSlot GetQueueSlot(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= QueueSlotsCount)
            {
                return null;
            }

            return QueueSlots[index];
        }

        /// <summary>
        /// Tells you which empty queue slot is the next to be used.
        /// Empty queue slot is the one that would be inserted after all used queue slots.
        ///
        /// Returns -1 if there is no available empty queue slot.
        /// </summary>
        /// <returns></returns>
        public int GetFirstAvailableQueueSlotIndex()
        {
            // Finds the last used queue slot and returns the first free slot after it, so cars
            // join behind the queue rather than filling gaps. If nothing is used, the search
            // starts at 0.
            var db = 0;
            for (var i = 0;
                i < QueueSlotsCount;
                i++)
            {
                if (QueueSlots[i].IsUsed)
                {
                    db = i;
                }
            }

            for (var i = db;
                i < QueueSlotsCount;
                i++)
            {
                if (!QueueSlots[i].IsUsed)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
