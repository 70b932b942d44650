/*
 * Sends inbox refresh, delete and claim requests as server calls built by CallFactory. Messages
 * are read from the inbox of the injected local-player dynamic model. The call methods only wrap
 * the callbacks: they cast the finished call back to its concrete type and skip callbacks that are
 * null. The read methods return an empty list, zero or null when the model or its message map is
 * missing.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inbox;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zenject;
using UnityEngine;


namespace Zaltanix.Core.Game.Base.Systems
{
    public class CoreInBoxSystem : IInBoxSystem
    {
        /// <summary>
        /// Field injection picks the binding with the "localplayer" id. Zenject fills these fields
        /// after construction, and every method needs them set.
        /// </summary>
        [Inject(Id = "localplayer")]
        IGameDynamicModel _gameDynamicModel;

        [Inject]
        CallFactory _callFactory;

        /// <summary>
        /// Re-read from the dynamic model on every access, so an inbox that has been replaced is
        /// seen at once.
        /// </summary>
        public InBoxModel model { get { return _gameDynamicModel.GetInbox(); } }

        public void Refresh(Action<CallInBoxRefresh> onOk, Action<CallInBoxRefresh> onFail)
        {
            _callFactory
                .Create<CallInBoxRefresh>()
                .Call((call) =>
                    {
                        if (onOk != null) {
                            onOk((CallInBoxRefresh)call);
                        }
                    },
                    (call) =>
                    {
                        if (onFail != null) {
                            onFail((CallInBoxRefresh)call);
                        }
                    });
        }


        public void Delete(string messageId, Action<CallInBoxDelete> onOk, Action<CallInBoxDelete> onFail)
        {
            var call = _callFactory.Create<CallInBoxDelete>();
            // Set before Call so that the request carries the id.
            call.MessageId = messageId;

            call.Call((callremote) =>
            {
                if (onOk != null)
                {
                    onOk((CallInBoxDelete)callremote);
                }
            },
            (callremote) =>
            {
                if (onFail != null)
                {
                    onFail((CallInBoxDelete)callremote);
                }
            });
        }

        public void Claim(string messageId, Action<CallInBoxClaim> onOk, Action<CallInBoxClaim> onFail)
        {
            var call = _callFactory.Create<CallInBoxClaim>();
            call.MessageId = messageId;

            call.Call((callremote) =>
            {
                if (onOk != null)
                {
                    onOk((CallInBoxClaim)callremote);
                }
            },
            (callremote) =>
            {
                if (onFail != null)
                {
                    onFail((CallInBoxClaim)callremote);
                }
            });
        }

        public void SubscribeToMessageCount(Action subscription)
        {
        }

        public List<string> GetMessagesIds()
        {
            if (model == null || model.messages == null)
            {
                return new List<string>();
            }

            // The order is the dictionary's enumeration order; GetSortedMessagesIds gives
            // expiration order.
            return new List<string>(model.messages.Keys);
        }

        public List<string> GetSortedMessagesIds()
        {
            if (model == null || model.messages == null)
            {
                return new List<string>();
            }

            var toBeReturned = new List<string>(model.messages.Keys);

            // Sorts by ascending expiration, so the soonest-expiring message comes first. Messages
            // expiring at 300, 100 and 200 come out in the order 100, 200, 300.
            toBeReturned.Sort((_a, _b) =>
            {
                var valueA = model.messages[_a].expiration;
                var valueB = model.messages[_b].expiration;
                return valueA.CompareTo(valueB);
            });

            return toBeReturned;
        }

        public int GetMessageCount()
        {
            if (model == null)
            {
                return 0;
            }

            // Reads the model's stored message_count as it is; it is not counted from the messages
            // map here.
            return model.message_count;
        }

        public Message GetMessage(string messageId)
        {
            if (model == null || model.messages == null)
            {
                return null;
            }

            if (model.messages.ContainsKey(messageId))
            {
                return model.messages[messageId];
            }

            // A missing id is logged as an error and gives null instead of throwing.
            Debug.LogError("#InBox# The InBoxModel does not contains a message with key: " + messageId);
            return null;
        }
    }
}
