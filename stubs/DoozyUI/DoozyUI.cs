// Stand-in for the DoozyUI plug-in: UI elements registered by name, shown and hidden by
// activating their objects; the element's in/out animation events are sent to the components
// that listen for them (LoadingScreen's OnInAnimationStart/OnInAnimationFinish, popups'
// OnPopupInAnimationStart/OnPopupOutAnimationStart), as the animations would at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public bool startHidden;
        public bool isVisible { get; private set; }

        private void Awake()
        {
            if (string.IsNullOrEmpty(elementName)) elementName = name;
            UIManager.Register(this);
            if (startHidden) gameObject.SetActive(false);
            else isVisible = gameObject.activeSelf;
        }

        private void OnDestroy() { UIManager.Unregister(this); }

        public void Show(bool instantAction)
        {
            isVisible = true;
            gameObject.SetActive(true);
            SendMessage("OnInAnimationStart");
            SendMessage("OnPopupInAnimationStart");
            SendMessage("OnInAnimationFinish");
        }

        public void Hide(bool instantAction) { Hide(instantAction, true); }

        public void Hide(bool instantAction, bool shouldDisable)
        {
            isVisible = false;
            SendMessage("OnOutAnimationStart");
            SendMessage("OnPopupOutAnimationStart");
            if (shouldDisable) gameObject.SetActive(false);
        }
    }

    public class UINotification : MonoBehaviour
    {
        public string title;
        public string message;
    }

    public static class UIManager
    {
        private static readonly List<UIElement> _elements = new List<UIElement>();

        /// <summary>Notifications shown (name, title and message lines), newest last.</summary>
        public static readonly List<string[]> notifications = new List<string[]>();

        private static Transform _notificationContainer;

        internal static void Register(UIElement e) { if (!_elements.Contains(e)) _elements.Add(e); }

        internal static void Unregister(UIElement e) { _elements.Remove(e); }

        public static List<UIElement> GetUiElements(string elementName)
        {
            return _elements.Where(e => e != null && e.elementName == elementName).ToList();
        }

        public static List<string> GetVisibleUIElementElementNames()
        {
            return _elements.Where(e => e != null && e.isVisible).Select(e => e.elementName).Distinct().ToList();
        }

        public static void ShowUiElement(string elementName, bool instantAction)
        {
            foreach (UIElement e in GetUiElements(elementName)) e.Show(instantAction);
        }

        public static void HideUiElement(string elementName, bool instantAction, bool shouldDisable)
        {
            foreach (UIElement e in GetUiElements(elementName)) e.Hide(instantAction, shouldDisable);
        }

        /// <summary>
        /// Does nothing here; DoozyUI clears its navigation history.
        /// </summary>
        public static void ClearNavigationHistory() { }

        /// <summary>
        /// lifetime and addToNotificationQueue are ignored: the notification object stays until
        /// something destroys it, whereas DoozyUI removes it when its lifetime ends and queues it
        /// when asked.
        /// </summary>
        public static void ShowNotification(string notificationName, float lifetime, bool addToNotificationQueue, params string[] texts)
        {
            notifications.Add(new[] { notificationName }.Concat(texts).ToArray());
            // As DoozyUI does, the notification is made under the UI's notification container.
            if (_notificationContainer == null) _notificationContainer = new GameObject("NotificationContainer").transform;
            var go = new GameObject(notificationName);
            go.transform.SetParent(_notificationContainer, false);
            go.AddComponent<UINotification>().message = string.Join("\n", texts);
        }

        public static void Reset() { _elements.Clear(); notifications.Clear(); }
    }
}
