/*
 * Completes the market scene's art and its binary-choice popup by reflection. BuildMarketScene
 * creates child objects for the popup's two labels and two buttons and writes them into the
 * popup's private fields. It then wraps the registered loaders of the three market art prefabs so
 * that each loaded instance gains VIP waypoint transforms. Field, GetField and SetField do the
 * reflection, while PopupChild and VipPoint make the child objects.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Utils;

namespace Player
{
    /// <summary>
    /// The rest of the market scene: the binary-choice popup's labels and buttons, the VIP paths the market art holds (the points a VIP walks
    /// through, one path for a gems reward and one for a cash reward). Runs after MarketPart,
    /// whose art it completes.
    /// </summary>
    public class VipPathsAndChoicePopupPart : HostPart
    {
        public override int Order { get { return 460; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The binary-choice popup's title and description and its accept and cancel buttons.
            PopupsSystem popups = root.GetComponentInChildren<PopupsSystem>(true);
            // The popup sits in a private field of PopupsSystem, so it is read by reflection.
            // Passing true to GetComponentInChildren finds the system even on an inactive object.
            var choice = (BinaryChoicePopup)GetField(popups, "_binaryChoicePopup");
            foreach (string label in new[] { "_titleLabel", "_descriptionLabel" })
            {
                // Each label gets its own child, named after the popup plus the field, so a popup
                // named Choice gets a child named Choice_titleLabel.
                SetField(choice, label, PopupChild(choice, label).AddComponent<TextMeshProUGUI>());
            }
            foreach (string button in new[] { "_acceptButton", "_cancelButton" })
            {
                SetField(choice, button, PopupChild(choice, button).AddComponent<MarketButton>());
            }

            // For levels 1 to 3, each level's loader is replaced by one that calls the previous
            // loader and then adds the paths, so every later load of that prefab returns art with
            // the points.
            for (int level = 1; level <= 3; level++)
            {
                string path = ResourcesUtils.GenerateMarketPrefabPath(string.Empty, level);
                Func<UnityEngine.Object> art = Resources.registered[path];
                // art is declared inside the loop body, so each closure keeps its own level's
                // previous loader rather than the last one.
                Resources.registered[path] = () => WithVipPaths((GameObject)art());
            }
        }

        private static FieldInfo Field(object target, string field)
        {
            // Walks up the base types with DeclaredOnly, because GetField on a derived type does
            // not return private fields declared in a base class.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            // Reached once the walk passes object without a match; the message names the runtime
            // type, not the type that should have declared the field.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static object GetField(object target, string field) { return Field(target, field).GetValue(target); }

        private static void SetField(object target, string field, object value) { Field(target, field).SetValue(target, value); }

        private static GameObject PopupChild(MarketPopup popup, string field)
        {
            var child = new GameObject(popup.name + field);
            child.transform.SetParent(popup.transform, false);
            return child;
        }

        private static GameObject WithVipPaths(GameObject art)
        {
            MarketVisualModel model = art.GetComponent<MarketVisualModel>();
            // Both paths start at (-3,0,-4) and end at (0,0,-2), and the shops path also passes
            // (2,0,0). Positions are local to the art root.
            model.pointsVIPGems = new[] { VipPoint(art, "VipGems0", new Vector3(-3, 0, -4)), VipPoint(art, "VipGems1", new Vector3(0, 0, -2)) };
            model.pointsVIPShops = new[] { VipPoint(art, "VipShops0", new Vector3(-3, 0, -4)), VipPoint(art, "VipShops1", new Vector3(2, 0, 0)), VipPoint(art, "VipShops2", new Vector3(0, 0, -2)) };
            return art;
        }

        private static Transform VipPoint(GameObject art, string name, Vector3 position)
        {
            Transform point = new GameObject(name).transform;
            point.SetParent(art.transform, false);
            point.localPosition = position;
            return point;
        }
    }
}
