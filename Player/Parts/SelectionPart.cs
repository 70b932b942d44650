using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI;

namespace Player
{
    /// <summary>
    /// Selection of the market's zones: the pool's shop, checkout and parking prefabs carry a
    /// SelectController of their type and a GeneratorWidget (hidden until the
    /// zone is selected) with its ZoneBuildButton and ZoneHireButton (BuildingsPart has a BuildButton); the office (`OFFICE`, a scene object)
    /// opens the office manager when selected. Each zone's object takes its zone's name (`FRUIT`).
    /// </summary>
    public class SelectionPart : HostPart
    {
        public override int Order { get { return 470; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            Transform prefabs = root.Find("Prefabs");
            Selectable(prefabs.Find("GeneratorController"), SelectController.eType.ZONE, true);
            Selectable(prefabs.Find("CheckoutController"), SelectController.eType.CHECKOUT, true);
            Selectable(prefabs.Find("ParkingController"), SelectController.eType.PARKING, true);

            UISystem ui = root.GetComponentInChildren<UISystem>(true);
            MarketMenu office = ui.transform.Find("OfficeManagerMenu").GetComponent<MarketMenu>();
            var officeObject = new GameObject("OFFICE");
            officeObject.transform.SetParent(root, false);
            SelectController officeSelect = officeObject.AddComponent<SelectController>();
            officeSelect.type = SelectController.eType.OFFICE;
            officeSelect.onSelected.AddListener(() => ui.ShowMenu(office));

            new GameObject("ZoneNames").AddComponent<ZoneNames>().transform.SetParent(root, false);
        }

        private static void Selectable(Transform prefab, SelectController.eType type, bool widget)
        {
            prefab.gameObject.AddComponent<SelectController>().type = type;
            if (!widget) return;
            var widgetObject = Child(prefab, "GeneratorWidget");
            GeneratorWidget generatorWidget = widgetObject.gameObject.AddComponent<GeneratorWidget>();
            foreach (string text in new[] { "_textLevel", "_textPrice", "_textProduction" })
            {
                SetField(generatorWidget, text, Child(widgetObject, "Widget" + text.Substring(5)).gameObject.AddComponent<Text>());
            }
            Child(widgetObject, "ZoneBuildButton").gameObject.AddComponent<WidgetButton>().widget = generatorWidget;
            var hire = Child(widgetObject, "ZoneHireButton");
            WidgetButton hireButton = hire.gameObject.AddComponent<WidgetButton>();
            hireButton.widget = generatorWidget;
            hireButton.hire = true;
            SetField(generatorWidget, "_hireButton", hire.gameObject);
            widgetObject.gameObject.SetActive(false);
            SetField(prefab.GetComponent<GeneratorViewBase>(), "_widget", generatorWidget);
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        private static void SetField(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }

    /// <summary>Stands in for a widget button whose onClick the prefab wires to the widget's method.</summary>
    public class WidgetButton : MonoBehaviour, IPointerClickHandler
    {
        public GeneratorWidget widget;
        public bool hire;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (hire) widget.OnHireButtonClicked();
            else widget.OnBuildButtonClicked();
        }
    }

    /// <summary>The pool names a zone's object after its prefab; the scene's zone objects bear the zone's name.</summary>
    public class ZoneNames : MonoBehaviour
    {
        private void Update()
        {
            GameplaySystem gameplay = FindObjectOfType<GameplaySystem>();
            var model = gameplay != null ? gameplay.GetMarketModel() : null;
            if (model == null) return;
            foreach (var pair in model.generatorControllers) pair.Value.gameObject.name = pair.Key;
        }
    }
}
