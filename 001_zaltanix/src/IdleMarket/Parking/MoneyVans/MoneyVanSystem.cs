/*
 * Spawns money vans on a timer into a fixed pool of scene views and pays out when one is tapped.
 * Initialize must run before Tick. It builds the usage flags and id maps, reads the "VANS"
 * configuration, wires click handlers and hides every pooled view. Tick counts down only while a
 * view is free and the money van tutorial is complete. Once the timer drops below zero, it shows a
 * van of the pre-rolled tier and rolls the next tier and delay. A tap pays out, and the view
 * returns to the pool only after the van's drive-off animation ends.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.Messaging;
using Zaltanix.Core.Analytics;
using UnityEngine;
using zaltanix.corebase;
using zaltanix.resources;
using Zaltanix.IdleMarket.Market;
using Zenject;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
	public class MoneyVanSystem : MonoBehaviour
	{
		[SerializeField]
		private MoneyVanView[] _vansPool;

		[Inject]
		protected MarketSystem MarketSystem { get; private set; }
		[Inject]
		protected IGameStaticModel StaticModel { get; private set; }
		[Inject]
		protected IMessageBus MessageBus { get; private set; }
		[Inject]
		protected TutorialSystem TutorialSystem { get; private set; }
		[Inject]
		protected IAnalyticsProvider AnalyticsProvider { get; private set; }

		private bool HasAvailableView => FindAvailableView() != null;

		[Inject]
		private PremiumResearchRuntimeModel _premiumResearchModel;
		protected MarketGameStaticModel MarketGameStaticModel { get; private set; }
		protected MoneyVanStaticModel MoneyVanStaticModel { get; private set; }

		/// <summary>
		/// Static, so all instances share one counter; ids start at 1 and only grow.
		/// </summary>
		private static int ID = 1;

		private float _timeRemainingForVan;
		private bool[] _vansUsage;
		private Dictionary<int, MoneyVanView> _views;
		private Dictionary<int, MoneyVanModel> _models;
		private int _nextVanTier;

		public void Initialize()
		{
			_vansUsage = new bool[_vansPool.Length];
			_views = new Dictionary<int, MoneyVanView>();
			_models = new Dictionary<int, MoneyVanModel>();

			MarketGameStaticModel = StaticModel as MarketGameStaticModel;
			MoneyVanStaticModel = MarketGameStaticModel.GetMoneyVan("VANS");

			foreach (var vanview in _vansPool)
			{
				vanview.Initialize();
				vanview.OnClicked = OnMoneyVanClicked;
				FreeView(vanview);
			}

			PrepareNextVanSpawn();
		}

		private void PrepareNextVanSpawn()
		{
			_nextVanTier = CalculateRandomTier();
			_timeRemainingForVan = CalculateRandomSpawnDelay(_nextVanTier);
			// ID is still 1 only until any van has taken an id, so the initial delay lengthens
			// only the first spawn.
			if (ID == 1)
			{
				//Apply initial delay
				_timeRemainingForVan += MoneyVanStaticModel.initialSpawnDelay;
			}
		}

		public void Tick(float deltaTime)
		{
			// While every view is busy or the tutorial is pending, the timer pauses rather than
			// resets.
			if (HasAvailableView && TutorialSystem.IsCompleted(ETutorial.MoneyVans))
			{
				_timeRemainingForVan -= deltaTime;
				if (_timeRemainingForVan < 0)
				{
					SpawnVan();
				}
			}
		}

		public MoneyVanView FindView(int id)
		{
			_views.TryGetValue(id, out var view);
			return view;
		}

		public MoneyVanModel FindModel(int id)
		{
			if (!_models.TryGetValue(id, out var model))
			{
				Debug.LogWarning("No money van model with id " + id + " found");
			}
			return model;
		}

		public MoneyVanView SpawnVan()
		{
			MoneyVanView view = CreateVan(_nextVanTier);
			if (view == null)
			{
				Debug.LogError("Failed to create money van.");
			}
			else
			{
				view.GoToParkingSlot();
				// The next tier and delay are rolled only after a successful spawn. On failure the
				// timer stays below zero, so the next Tick with a free view tries again.
				PrepareNextVanSpawn();
			}
			return view;
		}

		public void DespawnVan(int id)
		{
			DestroyVan(id);
		}

		private int GenerateNewId()
		{
			return ID++;
		}

		private int CalculateRandomTier()
		{
			// Rolls 0 to 100 against a running sum of per-tier percentages. With [70, 25, 5], a
			// roll of 80 passes 70 and stops at 95, giving tier 1. If the percentages sum to less
			// than the roll, the last tier is used.
			float random = Random.Range(0f, 100f);
			float probabilityAccunulator = 0;
			for (int i = 0; i < MoneyVanStaticModel.probabilities.Length; ++i)
			{
				probabilityAccunulator += MoneyVanStaticModel.probabilities[i];
				if (random <= probabilityAccunulator)
				{
					return i;
				}
			}
			return MoneyVanStaticModel.probabilities.Length - 1;
		}

		private float CalculateRandomSpawnDelay(int tier)
		{
			// The tier indexes parallel min and max arrays, so each array needs an entry for every
			// index of probabilities.
			return Random.Range(MoneyVanStaticModel.minSpawnDelay[tier], MoneyVanStaticModel.maxSpawnDelay[tier]);
		}

		private float CalculateRanomMultiplier(int tier)
		{
			return Random.Range(MoneyVanStaticModel.minAmount[tier], MoneyVanStaticModel.maxAmount[tier]);
		}

		private MoneyVanView CreateVan(int tier)
		{
			int id = GenerateNewId();
			float multiplier = CalculateRanomMultiplier(tier);

			MoneyVanModel model = new MoneyVanModel(id, multiplier);
			MoneyVanView view = FindAvailableView();
			if (view == null)
			{
				AnalyticsProvider.SendEvent(new ErrorEvent("NO_FREE_MONEY_VAN_VIEW", ErrorEvent.ESeverity.Warning, "Unable to find a free view for a new money van"));
				return null;
			}
			else
			{
				// Marks the view as used before recording it, so FindAvailableView skips it from
				// now on.
				UseView(view);
				view.Show(model);

				_models.Add(id, model);
				_views.Add(id, view);

				return view;
			}
		}

		private void DestroyVan(int id)
		{
			MoneyVanView view = FindView(id);

			// An unknown id gives a null view, which matches no pool entry; only the dictionary
			// entries are removed.
			FreeView(view);
			_models.Remove(id);
			_views.Remove(id);
		}

		private void UseView(MoneyVanView view)
		{
			// Matches by reference across the whole pool, keeping the usage flag and the active
			// state in step by index.
			for (int i = 0; i < _vansPool.Length; i++)
			{
				if (_vansPool[i] == view)
				{
					_vansUsage[i] = true;
					_vansPool[i].gameObject.SetActive(true);
				}
			}
		}

		private void FreeView(MoneyVanView view)
		{
			for (int i = 0; i < _vansPool.Length; i++)
			{
				if (_vansPool[i] == view)
				{
					_vansUsage[i] = false;
					_vansPool[i].gameObject.SetActive(false);
				}
			}
		}

		private MoneyVanView FindAvailableView()
		{
			for (int i = 0; i < _vansPool.Length; i++)
			{
				if (!_vansUsage[i])
				{
					return _vansPool[i];
				}
			}
			return null;
		}

		private void OnMoneyVanClicked(MoneyVanView moneyVanView)
		{
			// With 50 per second of production, a van multiplier of 20 and a research multiplier
			// of 2, the payout is 50 × 20 × 2 = 2000.
			double amount = MarketSystem.GetModel().TotalProductionPerSecond * moneyVanView.model.Multiplier * _premiumResearchModel.moneyVanMultiplier;

			MarketSystem.AddToStatistic("TRUCKS_COLLECTED", 1d);
			MarketSystem.AddMoneyAmount(amount);
			MarketSystem.VisualFeedback.ShowMoneyFeedback(amount, moneyVanView.VisualWorldPoint + Vector3.up * 3);

			MessageBus.Notify(new MoneyVanClaimedEvent(moneyVanView));
			// The view is freed only when the park-out animation calls back, so it is not reused
			// while still driving away.
			moneyVanView.LeaveParkingSlot(() =>
			{
				DespawnVan(moneyVanView.model.Id);
			});
		}
	}
}
