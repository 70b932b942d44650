/*
 * Runs one bus booster visit. The bus view drives the entry path from BusBoosterSystem and sounds
 * its horn on arrival. The model's passengers are then released one by one near the bus, and the
 * bus drives the exit path. When the exit move finishes, OnLeavesMap is raised and the system is
 * asked to destroy this bus by its model id, which returns the view to the pool. BindTo must run
 * before GoToMarket, since the path callbacks read Model and View.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using DG.Tweening;
using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Boosters.Bus
{
	public class BusBoosterController : IDisposable
	{
		public BusBoosterModel Model { get; private set; }

		public BusBoosterView View { get; private set; }

		protected BusBoosterSystem BusSystem { get; private set; }

		private AudioSystem _audioSystem;
		
		public Action OnLeavesMap;

		public BusBoosterController(BusBoosterSystem busSystem, AudioSystem audioSystem)
		{
			this.BusSystem = busSystem;
			this._audioSystem = audioSystem;
		}

		public void BindTo(BusBoosterModel model, BusBoosterView view)
		{
			BindToModel(model);
			BindToView(view);
		}

		public void BindToModel(BusBoosterModel model)
		{
			this.Model = model;
		}

		public void BindToView(BusBoosterView view)
		{
			this.View = view;
		}

		public void GoToMarket()
        {
			Vector3[] path = this.BusSystem.CreatePathForBusEntry();
			View.MoveThroughPath(path, OnBusReachesMarket);
        }

		private void OnBusReachesMarket()
        {
			_audioSystem.Play("bus_horn");
            // Passengers appear within 2 units on x and z of a point 3 units toward negative world
            // z from the bus body, spread over 2.5 seconds.
            SpawnPeople
			(
				View.VisualPoint - Vector3.forward * 3,
				2f,
				duration: 2.5f,
				OnClientsSpawnFinished
			);
		}

		public void SpawnPeople(Vector3 centerPoint, float range, float duration = 1f, Action onFinished = null)
		{
			// Spawns are evenly spaced: 5 passengers over 2.5 seconds gives one every 0.5 seconds,
			// with the first after one interval; onFinished runs after the last spawn.
			float timeInterval = duration / Model.PeopleInsideCount;
			Sequence sequence = DOTween.Sequence();
			for (var i = 0; i < Model.PeopleInsideCount; i++)
			{
				// Positions are drawn while the sequence is built and captured per iteration, so
				// each callback spawns at its own point.
				float randomX = centerPoint.x + UnityEngine.Random.Range(-range, range);
				float y = centerPoint.y;
				float randomZ = centerPoint.z + UnityEngine.Random.Range(-range, range);
				sequence.AppendInterval(timeInterval);
				sequence.AppendCallback(() => { SpawnPerson(new Vector3(randomX, y, randomZ)); });
			}

			sequence.AppendCallback(() => { onFinished?.Invoke(); });
		}

		private void SpawnPerson(Vector3 point)
		{
			PeopleController client = this.BusSystem.CreateClient();
			// Bus passengers get twice the configured maximum waiting-zone time as extra time.
			client.SetExtraTimeInWaitingZone
			(
                MarketConfigurationStaticModel.maxTimeInWaitingZone * 2f
			);
			client.StartFromBus(point);
		}

		private void OnClientsSpawnFinished()
        {
			LeaveMarket(new Action(OnLeaveMarketFinished));
		}

		public void LeaveMarket(Action onFinished = null)
        {
			Vector3[] path = this.BusSystem.CreatePathForBusExit();
			View.MoveThroughPath(path, new Action(OnLeaveMarketFinished));
		}

		private void OnLeaveMarketFinished()
		{
            OnLeavesMap?.Invoke();
			this.Dispose();
		}
		/// <summary>
		/// Hands this bus to BusBoosterSystem for removal by Model.Id, so a model must be bound.
		/// </summary>
		public void Dispose()
		{
			this.BusSystem.Destroy(this.Model.Id);
		}
	}
}
