/*
 * Serializable inbox data: a refresh stamp, messages keyed by string, and a message count held in
 * a UniRx ReactiveProperty so listeners can follow its changes. Each message carries a type string
 * that is turned into an enum on request. Each title's text is either looked up through the
 * Language service or picked from per-language translations.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Lang;
using UnityEngine;
using UniRx;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    [Serializable]
    public class InBoxModel
    {
        private readonly ReactiveProperty<int> _rxMessageCount = new ReactiveProperty<int>();

        public int last_refresh;

        public Dictionary<string, Message> messages = new Dictionary<string, Message>();

        public int message_count
        {
            get { return _rxMessageCount.Value; }
            set { _rxMessageCount.Value = value; }
        }

        /// <summary>
        /// Despite the name, the callback receives every change to message_count. A
        /// ReactiveProperty also sends its current value on subscribe, and the returned handle ends
        /// the subscription.
        /// </summary>
        public IDisposable SubscribeToClaimed(Action<int> onClaimed)
        {
            return _rxMessageCount.Subscribe(onClaimed);
        }
    }

    [Serializable]
    public class Message
    {
        public string id;
        public string from;
        public string type;
        public TextType title;
        public int expiration;
        public BodyType body;
        public string gacha;

        /// <summary>
        /// This hides object.GetType for calls made through a Message reference. It converts the
        /// type string with ToEnum, passing MessageType.NONE.
        /// </summary>
        public MessageType GetType()
        {
            return type.ToEnum(MessageType.NONE);
        }

        public enum MessageType
        {
            NONE,
            MESSAGE,
            REWARDS,
            GACHA,
            FRIEND_REQUEST,
            MESSAGE_FROM
        }
    }

    [Serializable]
    public class TextType
    {
        public bool translate;
        public string key;
        public Dictionary<string, string> translations = new Dictionary<string, string>();

        public string GetText()
        {
            if (translate)
            {
                // An empty or null key is logged and yields an empty string instead of a lookup.
                if (string.IsNullOrEmpty(key))
                {
                    Debug.Log("#InBox# The translation key of the title is empty or null, but the 'translate' field is set to true.");
                    return "";
                }
                else
                {
                    // A key of the form group/name picks its own group, and any other key uses
                    // MESSAGES. SHOP/TITLE becomes Language.Get("TITLE", "SHOP"), while A/B/C uses
                    // only group A and name B.
                    string group = "MESSAGES";
                    string message = key;
                    var splits = key.Split('/');

                    if (splits.Length > 1)
                    {
                        group = splits[0];
                        message = splits[1];
                    }

                    return Language.Get(message, group);
                }
            }
            else
            {
                // A missing entry for the current language gives an empty string.
                string text;
                return translations.TryGetValue(Language.CurrentLanguage().ToString(), out text) ? text : "";
            }
        }
    }
}
