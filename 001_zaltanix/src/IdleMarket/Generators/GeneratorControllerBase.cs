using UnityEngine;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// A zone of the market in the scene (taken from the pool by its model's controller name):
    /// keeps its model and view, runs its boost and places itself on the market's zone spot.
    /// </summary>
    public class GeneratorControllerBase : MonoBehaviour
    {
        [SerializeField] protected GeneratorViewBase _view;

        [Inject] protected IMessageBus MessageBus { get; private set; }

        protected GeneratorModel _model;

        public GeneratorViewBase View => _view;

        public string GetId()
        {
            return _model.id;
        }

        public virtual void Init(GeneratorModel model)
        {
            _model = model;
            _view.Init(model);
        }

        public virtual void Tick(float deltaTime)
        {
            if (_model.boostTimeLeft > 0)
            {
                _model.boostTimeLeft -= deltaTime;
            }
        }

        public virtual void Reset()
        {
            _view.Reset();
        }

        public void StartBoost(float duration)
        {
            _model.boostTimeLeft = duration;
            OnBoostStarted();
        }

        protected virtual void OnBoostStarted()
        {
        }

        /// <summary>Called after the model's level went up; true when the zone's visuals changed.</summary>
        public bool BuildOrLevelUp(bool updateVisuals)
        {
            Init(_model);
            return updateVisuals && RefreshVisuals(true);
        }

        /// <summary>Loads the visuals for the model's state; true when they changed.</summary>
        public bool RefreshVisuals(bool updateVisuals)
        {
            return updateVisuals && _view.RefreshVisuals();
        }

        public void SetPosition(Transform spot)
        {
            transform.position = spot.position;
            transform.rotation = spot.rotation;
        }
    }
}
