using UnityEngine;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// The look of a zone: the visual prefab for the model's state, loaded from Resources under the
    /// view. An unbuilt zone (empty path) shows nothing. The widget shows level, price and production.
    /// </summary>
    public class GeneratorViewBase : MonoBehaviour
    {
        [SerializeField] private GeneratorWidget _widget;

        protected GeneratorModel _model;

        private string _loadedPath;

        public GameObject VisualElement { get; private set; }

        public virtual void Init(GeneratorModel model)
        {
            _model = model;
            RefreshVisuals();
            if (_widget != null)
            {
                _widget.SetLevel(model.level);
                _widget.SetPrice(model.GetLevelUpPrice());
                _widget.SetProduction(model.TotalProductionPerMinute / 60);
                _widget.SetZone(model.id, model.StaticModel.employeeCosts.Length > 0);
            }
        }

        /// <summary>Shown while the zone is selected.</summary>
        public void ShowWidget(bool show)
        {
            if (_widget != null)
            {
                _widget.gameObject.SetActive(show);
            }
        }

        public virtual void Reset()
        {
            if (VisualElement != null)
            {
                VisualElement.SetActive(false);
                Destroy(VisualElement);
            }
            VisualElement = null;
            _loadedPath = null;
        }

        /// <summary>Loads the prefab when its path changed; true when it did.</summary>
        public bool RefreshVisuals()
        {
            string path = _model.IsBuilt ? GetVisualPrefabPath() : null;
            if (path == _loadedPath)
            {
                return false;
            }

            Reset();
            _loadedPath = path;
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            GameObject prefab = ResourcesUtils.LoadPrefab(path);
            VisualElement = Instantiate(prefab, transform);
            OnAfterVisualRefresh(VisualElement.transform);
            return true;
        }

        protected virtual string GetVisualPrefabPath()
        {
            return null;
        }

        protected virtual void OnAfterVisualRefresh(Transform prefab)
        {
        }

        /// <summary>Where the customer of employee (or queue place) index stands.</summary>
        public virtual Vector3 GetCostumerPosition(int index)
        {
            Transform point = FindPoint("Customer" + index);
            return point != null ? point.position : transform.position;
        }

        protected Transform FindPoint(string name)
        {
            if (VisualElement == null)
            {
                return null;
            }
            foreach (Transform child in VisualElement.GetComponentsInChildren<Transform>(true))
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }
    }
}
