/*
 * Runs one checkout desk as a two-phase loop driven by Tick. In WAITING it waits until the person
 * at the front of the queue reports being in checkout position. PROCESSING then counts down a time
 * taken from the production rate and refreshes the progress widget about every 0.1 s. When the
 * time runs out, that person is checked out through MarketSystem and removed, the rest of the
 * queue is refreshed, a sound plays, and finish and pay events are published. The queue lives in
 * the GeneratorModel, which CheckoutSystem fills through Place.
 */
using UnityEngine;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.Messaging;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.People;
using Zenject;
using Zaltanix.Core.Game.Audio;

namespace Zaltanix.IdleMarket.Checkout
{
    public class CheckoutController : GeneratorControllerBase
    {
        private enum ePhase
        {
            WAITING,
            PROCESSING,
        }

        public GeneratorView GeneratorView => _view as GeneratorView;

        [Inject]
        private MarketSystem _marketSystem;

        [Inject]
        private AudioSystem _audioSystem;

        [SerializeField]
        private Vector3 displacementQueue;

        private ePhase _phase;
        private float processingTimeLeft;
        private float _nextUpdateWidget;
        private AudioSource _audioSource;

        private float _processingDuration;

        public override void Init(GeneratorModel model)
        {
            base.Init(model);
            _phase = ePhase.WAITING;
            _audioSource = GetComponentInChildren<AudioSource>();
        }

        /// <summary>
        /// A desk accepts people only once built (level above 0) and while its queue is shorter
        /// than MaxQueue.
        /// </summary>
        public bool CanPlaceNew()
        {
            return _model.level > 0 && _model.queueCheckout.Count < _model.MaxQueue;
        }

        public int GetQueueSize()
        {
            return _model.queueCheckout.Count;
        }

        /// <summary>
        /// Unlike SetPeopleOnQueue, this neither sets a queue position nor refreshes the queue.
        /// </summary>
        public void Place(PeopleController man)
        {
            _model.queueCheckout.Add(man);
            man.EnterCheckout(this);
        }

        /// <summary>
        /// The position is the front spot plus one displacement per place ahead, so the third
        /// person (index 2) stands at front + 2 × displacementQueue; an id not in the queue gets
        /// Vector3.zero.
        /// </summary>
        public Vector3 GetPositionInQueue(int man)
        {
            for (int i = 0; i < _model.queueCheckout.Count; i++)
            {
                if (_model.queueCheckout[i].GetId() == man)
                {
                    return _view.GetCostumerPosition(0) + displacementQueue * i;
                }
            }
            return Vector3.zero;
        }

        public void SetPeopleOnQueue(PeopleController man)
        {
            _model.queueCheckout.Add(man);
            man.EnterCheckout(this);
            man.SetOnCheckout(GetPositionInQueue(man.GetModel().id));
            // The queue is refreshed only when the new person is the only one in it.
            if (_model.queueCheckout.Count == 1)
            {
                RefreshQueue();
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            switch (_phase)
            {
                case ePhase.WAITING:
                    // Serving starts only when the front person has physically reached the desk,
                    // not merely when the queue is non-empty.
                    if (_model.queueCheckout.Count > 0 && _model.queueCheckout[0].InCheckoutPosition())
                    {
                        StartProcessing();
                    }
                    break;

                case ePhase.PROCESSING:
                    {
                        processingTimeLeft -= deltaTime;
                        // The widget countdown runs only while time remains; at zero or below,
                        // processing ends on this same tick.
                        if (processingTimeLeft > 0f)
                        {
                            _nextUpdateWidget -= deltaTime;
                            UpdateProcessing();
                        }
                        else
                        {
                            EndProcessing();
                        }
                    }
                    break;
            }
        }

        public double GetCurrentProduction()
        {
            return _model.GetCurrentProduction();
        }

        private void RefreshQueue()
        {
            foreach (var people in _model.queueCheckout)
            {
                people.EnterCheckout(this);
            }
        }

        private void StartProcessing()
        {
            _phase = ePhase.PROCESSING;
            // Production is in people per minute, so 30 per minute gives 60 / 30 = 2 s per person;
            // when boosted the duration is 0 and the next tick ends processing at once.
            _processingDuration = _model.IsBoosted ? 0f : (60f / (float)_model.GetCurrentProduction());
            processingTimeLeft = _processingDuration;

            GeneratorView.StartProduction(0);
            // The first widget refresh comes after 0.05 s, and later ones come every 0.1 s after
            // that.
            _nextUpdateWidget = 0.05f;

            MessageBus.Notify(new PeopleCheckoutStartedEvent());
        }

        private void UpdateProcessing()
        {
            // Progress is the fraction of time still left, running from 1 down to 0; a duration of
            // 0 never reaches here, because this runs only while time is left.
            var progress = (processingTimeLeft / _processingDuration);
            if (_nextUpdateWidget <= 0f)
            {
                GeneratorView.UpdateProductionStatus(0, progress);
                _nextUpdateWidget += 0.1f;
            }
        }

        private void EndProcessing()
        {
            var finishedPeople = _model.queueCheckout[0];
            _marketSystem.Checkout(finishedPeople.GetId());


            // The front person is removed after the market checkout, and RefreshQueue then calls
            // EnterCheckout again for everyone still waiting.
            _model.queueCheckout.RemoveAt(0);
            RefreshQueue();
            _phase = ePhase.WAITING;
            GeneratorView.EndProduction(0);
            PlayRandomCheckout();

            MessageBus.Notify(new PeopleCheckoutFinishedEvent());
            MessageBus.Notify(new PeoplePayInCheckoutEvent(
                peopleController: finishedPeople, 
                checkout: this));
        }

        protected override void OnBoostStarted()
        {
            // A boost that starts during processing finishes the current person right away.
            if (_phase == ePhase.PROCESSING)
            {
                EndProcessing();
            }
        }

        private void PlayRandomCheckout()
        {
            // Random.Range with ints excludes the maximum, so 0–5 out of 0–99 gives a 6% chance of
            // a happy-client clip, and the clip number is 1–4.
            var prefix = Random.Range(0, 100) <= 5 ? "happy_client_" : "cash_register_";
            var number = Random.Range(1, 5);
            var clipName = prefix + number;
            if (_audioSource == null)
            {
                _audioSource = GetComponentInChildren<AudioSource>();
            }
            _audioSource.clip = _audioSystem.FindClip(clipName, AudioSystem.ECategory.SFX);
            _audioSource.Play();
        }

    }
}
