/*
 * Drives one generator employee through a repeating cycle of phases on each Tick: a short random
 * wait, READY for a customer, waiting for that customer to walk up, then producing until a
 * countdown runs out. Outside callers poll IsWaitingCustomer and assign a customer with
 * SetCustomer, or with SetInstatnCustomer to skip the walk and start partway through a sale. The
 * phase, timers and assigned customer live in the shared EmployeeModel. EmployeeView plays the
 * worker animation, and GeneratorView shows the progress bar at this employee's index. Ending a
 * sale reports statistics and the dispatch to MarketSystem, then starts searching again.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Quests;
using UnityEngine;
using Zaltanix.Messaging;
using Zenject;
using Zaltanix.IdleMarket.Events;
using System;

namespace Zaltanix.IdleMarket.Generators
{
    public class EmployeeController
    {
        /// <summary>
        /// Zenject fills this field and MessageBus by injection, not the constructor, so the object
        /// must be injected before StartProducing or EndProducing run.
        /// </summary>
        [Inject] private MarketSystem _marketSystem;

        public bool IsProcessingClient => _model.phase == EmployeeModel.ePhase.PRODUCING;
        [Inject] protected IMessageBus MessageBus { get; private set; }

        private EmployeeModel _model;
        private GeneratorView _generatorView;
        private GeneratorModel _generatorModel;
        private EmployeeView _view;
        /// <summary>
        /// Countdown that throttles progress-bar updates; Tick lowers it by the frame time only
        /// while producing.
        /// </summary>
        private float _nextUpdateWidget;

        public EmployeeController(EmployeeModel model, GeneratorView view, GeneratorModel generatorModel)
        {
            _model = model;
            _generatorView = view;
            _generatorModel = generatorModel;
            _view = new EmployeeView(model, view.GetEmployeeGameObject(model.Index));
        }

        public void SearchCustomers()
        {
            _model.phase = EmployeeModel.ePhase.WAITING_TO_SEARCH;
            // A random delay of 0 to 0.5 seconds spreads employees out so they do not all become
            // READY on the same frame.
            _model.nextTimeSearch = Time.time + UnityEngine.Random.Range(0f, 0.5f);
        }

        internal void Tick(float deltaTime)
        {
            switch (_model.phase)
            {
                case EmployeeModel.ePhase.NONE:
                    // A new model has nextTimeSearch at 0, so the following tick moves straight on
                    // to READY.
                    _model.StartSearching();
                    break;
                case EmployeeModel.ePhase.WAITING_TO_SEARCH:
                    StateWaitingToSearch();
                    break;
                case EmployeeModel.ePhase.PRODUCING:
                    _nextUpdateWidget -= deltaTime;
                    StateProducing(deltaTime);
                    break;
            }

            _view.Tick(deltaTime);
        }

        internal bool IsWaitingCustomer()
        {
            return _model.phase == EmployeeModel.ePhase.READY;
        }

        private void StateProducing(float deltaTime)
        {
            _model.timeToEndProduction -= deltaTime;

            if (_model.timeToEndProduction > 0)
            {
                // Clamping the remaining time to the full duration keeps the progress ratio at or
                // below 1.
                if (_model.timeToEndProduction > _generatorModel.TimeToProduce)
                {
                    _model.timeToEndProduction = (float)_generatorModel.TimeToProduce;
                }
                // Progress is the fraction of time remaining and falls from 1 to 0: with
                // TimeToProduce 10 and 2.5 seconds left, it passes 0.25.
                UpdateProduction(_model.timeToEndProduction / (float)_generatorModel.TimeToProduce);
            }
            else
            {
                EndProducing();
            }
        }

        internal void SetCustomer(Zaltanix.IdleMarket.People.PeopleController peopleController)
        {
            _model.peopleDispatching = peopleController;
            _model.phase = EmployeeModel.ePhase.WAIT_PEOPLE_TO_ARRIVE;
            _model.peopleDispatching.MarkHasVisited(_generatorModel.bitId);
            _model.remainingCustomersToArrive = true;
            _model.peopleDispatching.ComeToEmployee(this, _generatorView.GetCostumerPosition(_model.Index));
        }

        internal void SetInstatnCustomer(Zaltanix.IdleMarket.People.PeopleController peopleController)
        {
            _model.peopleDispatching = peopleController;
            _model.peopleDispatching.MarkHasVisited(_generatorModel.bitId);
            _model.phase = EmployeeModel.ePhase.PRODUCING;
            _model.remainingCustomersToArrive = false;
            // The sale starts partway through, with a random remaining time between 10% and 100%
            // of TimeToProduce; a 10-second product gives 1 to 10 seconds.
            _model.timeToEndProduction = UnityEngine.Random.Range((float)_generatorModel.TimeToProduce * 0.1f, (float)_generatorModel.TimeToProduce);
            _generatorView.StartProduction(_model.Index);
            _model.peopleDispatching.SetOnEmployee(this, _generatorView.GetCostumerPosition(_model.Index));
        }

        private void StateWaitingToSearch()
        {
            if (Time.time >= _model.nextTimeSearch)
            {
                _model.phase = EmployeeModel.ePhase.READY;
            }
        }

        public void StartProducing()
        {
            _model.phase = EmployeeModel.ePhase.PRODUCING;
            // A boosted generator sets zero, so the next PRODUCING tick ends the sale at once.
            _model.timeToEndProduction = _generatorModel.IsBoosted ? 0f : (float)_generatorModel.TimeToProduce;
            _generatorView.StartProduction(_model.Index);
            _nextUpdateWidget = .1f;
            _view.StartWork();

            MessageBus.Notify(new PeopleBuyProductStartedEvent());
        }

        public void CustomerArrived()
        {
            // The flag lets this run once per SetCustomer; a second arrival call is ignored, and
            // so is any call after SetInstatnCustomer has cleared the flag.
            if(_model.remainingCustomersToArrive)
            {
                _model.remainingCustomersToArrive = false;
                StartProducing();
            }            
        }

        internal void RefreshPeoplePoint()
        {
            if(_model.peopleDispatching != null && (_model.phase == EmployeeModel.ePhase.PRODUCING || _model.phase == EmployeeModel.ePhase.WAIT_PEOPLE_TO_ARRIVE))
            {
                _model.peopleDispatching.SetPositionTarget(_generatorView.GetCostumerPosition(_model.Index));
            }
        }

        private void UpdateProduction(float progress)
        {
            if (_nextUpdateWidget < 0)
            {
                // Adding 0.05 instead of resetting carries over any overshoot, which keeps
                // refreshes at about 20 per second.
                _nextUpdateWidget += 0.05f;

                _generatorView.UpdateProductionStatus(_model.Index, progress);
            }
        }

        

        public void EndProducing()
        {
            _view.StopWork();
            _generatorView.EndProduction(_model.Index);

            _marketSystem.AddToStatistic(QuestConstants.GetAttendedCustomerStatistic(_generatorModel.id), 1);
            // The customer's id is read from peopleDispatching, so SetCustomer or
            // SetInstatnCustomer must have set it first.
            _marketSystem.PeopleDispatched(_model.peopleDispatching.GetModel().id, _generatorModel.GetCurrentProduction());

            SearchCustomers();

            MessageBus.Notify(new PeopleBuyProductFinishedEvent());
        }
    }
}
