using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class GameHost
    {
        /// <summary>
        /// A tap on the named object: a button's onClick, else a pointer-click handler, else the
        /// world object's OnMouseDown. The tutorial's input filter may refuse it. The touch reaches
        /// the engine's input on the next frame.
        /// </summary>
        public bool Click(string name)
        {
            GameObject target = FindActive(name);
            if (target == null)
            {
                Debug.LogWarning("Nothing to click named " + name);
                return false;
            }
            // The finger touches the screen whatever takes the tap (the device's input).
            Input.Tap(0);

            var filter = UnityEngine.Object.FindObjectOfType<zaltanix.input.FilteredInputModule>();
            if (filter != null && !filter.Accept(name))
            {
                return false;
            }

            var button = target.GetComponent<Button>();
            if (button != null)
            {
                button.OnPointerClick(new PointerEventData(EventSystem.current));
                return true;
            }

            var handlers = target.GetComponents<IPointerClickHandler>();
            if (handlers.Length > 0)
            {
                foreach (IPointerClickHandler h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
                return true;
            }

            bool handled = false;
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && m.GetParameters().Length == 0)
                {
                    m.Invoke(mb, null);
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>The active object with that name, or with that path of names.</summary>
        public static GameObject FindActive(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>The texts on screen: every active text component's text, in hierarchy order.</summary>
        public List<string> ScreenTexts()
        {
            var texts = new List<string>();
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
            {
                foreach (Graphic g in t.GetComponentsInChildren<Graphic>())
                {
                    string text = (g as TMPro.TMP_Text)?.text ?? (g as Text)?.text;
                    if (!string.IsNullOrEmpty(text)) texts.Add(g.name + ": " + text);
                }
            }
            return texts;
        }
    }
}
