/*
 * Walks a VIP person through a chain of path points from the market system, using the gem path
 * when a gem reward is set and the money path otherwise. Tick waits for the view to reach each
 * point. A coroutine then pauses half a second and sends the person to the next point. After the
 * last point, the VIP system is told the person exits.
 */
using System.Collections;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.VIP;
using UnityEngine;

namespace Zaltanix.IdleMarket.People
{
    class PeopleStateMoveVIP : PeopleStateBase
    {
        private VIPSystem _vipSystem;
        private float waitingTime;
        private int actualPoint;
        private Transform[] points;
        private bool fxShow;
        private double _totalMoneyPerPoint;

        private PeopleVIPView _vipView => _view as PeopleVIPView;

        public PeopleStateMoveVIP(PeopleModel model, PeopleView view, MarketSystem market, VIPSystem vipSystem) : base(model, view, market)
        {
           _vipSystem = vipSystem;
        }

        public override void Enter()
        {
           actualPoint = 0;

           if(_model.rewardVIPGems > 0)
           {
               points = _marketSystem.GetVIPGemsPathPoints();
           }
           else
           {
               points = _marketSystem.GetVIPMoneyPathPoints();

               // For example, 300 accumulated cash over 3 points gives 100 per point.
               _totalMoneyPerPoint = _model.accumulatedCash / points.Length;
           }

           fxShow = false;

           // With an empty path no move is issued; the accumulated cash is added to the market at
           // once and the person exits.
           if(!GoToNextPoint())
            {
                Debug.LogError("No points defined in market for VIP path!");

                _marketSystem.AddMoneyAmount(_model.accumulatedCash);
                _vipSystem.ExitMarket(_model.id);
            }
            waitingTime = 0f;
        }

        public override void Exit()
        {
            _view.CancelPersonAnimation();
        }

        public override void Tick(float deltaTime)
        {
            // fxShow keeps to one coroutine per reached point, since TargetReached stays true
            // during the half-second pause.
            if (!fxShow && _view.TargetReached)
            {
                fxShow = true;
                // Runs on the market system because this plain state object cannot start
                // coroutines itself.
                _marketSystem.StartCoroutine(WaitAndGoNextPoint());
            }
        }

        private IEnumerator WaitAndGoNextPoint()
        {
            yield return new WaitForSeconds(0.5f);

            if (!GoToNextPoint())
            {
                _vipSystem.ExitMarket(_model.id);
            }

            // Cleared after the next move starts, so Tick can detect the next arrival.
            fxShow = false;
        }

        protected bool GoToNextPoint()
        {
            // actualPoint counts the points already sent; it equals points.Length once the last
            // one has been sent.
            if (actualPoint < points.Length)
            {
                _model.targetPosition = points[actualPoint].position;
                _view.MoveToTargetPosition();

                actualPoint++;

                return true;
            }

            return false; 
        }
    }
}
