/*
 * Drives one shop by keeping one EmployeeController for each employee of its GeneratorModel. On
 * each tick of a built shop, every employee that is waiting gets the next customer the
 * MarketSystem returns for the shop's bitId. Init builds the controllers in the order of
 * shopEmployees, and SetPeopleOnEmployee relies on that order when it uses the employee's Index as
 * a position in the list.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zenject;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// A shop: one EmployeeController per employee; each ready employee takes the next waiting
    /// customer who has not visited this shop.
    /// </summary>
    public class GeneratorController : GeneratorControllerBase
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private DiContainer _container;

        private readonly List<EmployeeController> _employees = new List<EmployeeController>();

        private GeneratorView GeneratorView => _view as GeneratorView;

        public override void Init(GeneratorModel model)
        {
            GeneratorModel previous = _model;
            base.Init(model);
            model.RefreshEmployees();
            // Calling Init again with the same model keeps the existing controllers and adds ones
            // only for new employees; a different model drops them all.
            if (previous != model)
            {
                _employees.Clear();
            }
            while (_employees.Count < model.TotalEmployees)
            {
                // The list's count is the index of the next employee, so with 2 controllers and 3
                // employees only shopEmployees[2] gets a new controller.
                var employee = new EmployeeController(model.shopEmployees[_employees.Count], GeneratorView, model);
                _container.Inject(employee);
                _employees.Add(employee);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (!_model.IsBuilt)
            {
                return;
            }

            foreach (EmployeeController employee in _employees)
            {
                employee.Tick(deltaTime);
                if (employee.IsWaitingCustomer())
                {
                    PeopleController customer = _marketSystem.GetCustomer(_model.bitId);
                    // When no customer comes back, the employee keeps waiting and asks again next
                    // tick.
                    if (customer != null)
                    {
                        employee.SetCustomer(customer);
                    }
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            _employees.Clear();
        }

        /// <summary>Puts a customer on an employee at once, already being served.</summary>
        public void SetPeopleOnEmployee(EmployeeModel employee, PeopleController people)
        {
            _employees[employee.Index].SetInstatnCustomer(people);
        }
    }
}
