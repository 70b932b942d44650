/*
 * Kills every running DOTween tween, then disables the select system, and completes in the same
 * call.
 */
using Zaltanix.IdleMarket.Selection;
using zaltanix.taskmanager;
using DG.Tweening;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskDisableSelectSystem : Task
    {
        [Inject] private SelectSystem _selectSystem;

        protected override void DoStart()
        {
            DOTween.KillAll();
            _selectSystem.Disable();
            
            Complete();
        }
    }
}
