using UnityEngine;
using UnityEngine.Events;
using Zaltanix.IdleMarket.Generators;
using Zenject;

namespace Zaltanix.IdleMarket.Selection
{
    public class SelectController : MonoBehaviour
    {
        public enum eType
        {
            ZONE,
            CHECKOUT,
            PARKING,
            OFFICE,
            NONE,
            INVALID
        }

        /// <summary>
        /// Kind of selectable object, set per instance in the inspector.
        /// </summary>
        public eType type;

        /// <summary>What the object does when selected (the office opens the office manager), set in the scene.</summary>
        public UnityEvent onSelected = new UnityEvent();

        [Inject] private SelectSystem _selectSystem;

        /// <summary>A tap on the object asks the select system to select it.</summary>
        private void OnMouseDown()
        {
            _selectSystem.Select(this);
        }

        /// <summary>A zone shows its widget while selected.</summary>
        public void SetSelected(bool selected)
        {
            GeneratorViewBase view = GetComponent<GeneratorViewBase>();
            if (view != null)
            {
                view.ShowWidget(selected);
            }
            if (selected)
            {
                onSelected.Invoke();
            }
        }
    }
}
