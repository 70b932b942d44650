using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// A shop's or checkout's look: one visual prefab per product (by the model's product index),
    /// the employees' objects in it.
    /// </summary>
    public class GeneratorView : GeneratorViewBase
    {
        [SerializeField] private string[] _productPrefabPaths = new string[0];

        private float[] _progress = new float[0];

        public override void Init(GeneratorModel model)
        {
            base.Init(model);
            _progress = new float[model.TotalEmployees];
        }

        protected override string GetVisualPrefabPath()
        {
            if (_productPrefabPaths.Length == 0)
            {
                return null;
            }
            return _productPrefabPaths[Mathf.Clamp(_model.ProductIndex, 0, _productPrefabPaths.Length - 1)];
        }

        /// <summary>The employee's object in the visuals, or the view's own object.</summary>
        public GameObject GetEmployeeGameObject(int index)
        {
            Transform employee = FindPoint("Employee" + index);
            return employee != null ? employee.gameObject : gameObject;
        }

        public void StartProduction(int index)
        {
            UpdateProductionStatus(index, 1f);
        }

        /// <summary>Progress is the part of the sale still to go (1 at the start, 0 at the end).</summary>
        public void UpdateProductionStatus(int index, float progress)
        {
            if (index < _progress.Length)
            {
                _progress[index] = progress;
            }
        }

        public void EndProduction(int index)
        {
            UpdateProductionStatus(index, 0f);
        }
    }
}
