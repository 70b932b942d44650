/*
 * Animates one employee: while working, the Animator's working flag stays on and a random timer
 * fires occasional variation triggers; when there is no Animator, the animation calls are skipped.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
    public class EmployeeView
    {
        private Animator _animator;
        private EmployeeModel _model;

        private bool _working;
        private float _timerBreakAnimation;
        

        public EmployeeView(EmployeeModel model, GameObject employeeObject)
        {
            _model = model;
            _animator = employeeObject.GetComponent<Animator>();
        }

        public void StartWork()
        {
            if (_animator != null)
            {
                _animator.SetBool("working", true);
                
            }

            _working = true;
            // The first variation comes 0.2 to 2 seconds after work starts, and later ones come
            // every 1 to 3 seconds.
            _timerBreakAnimation = Random.Range(.2f, 2f);
        }

        public void StopWork()
        {
            if (_animator != null)
            {
                _animator.SetBool("working", false);
            }
            _working = false;
        }

        public void Tick(float deltaTime)
        {
            // An idle employee's timer stays frozen until the next StartWork resets it.
            if (!_working)
            {
					return;
            }

			_timerBreakAnimation -= deltaTime; 
			if(_timerBreakAnimation < 0.0f)
			{
				if (_animator != null)
				{
					_animator.SetTrigger("work_variation");
				}
				_timerBreakAnimation = Random.Range(1f, 3f);
			}
        }
    }
}
