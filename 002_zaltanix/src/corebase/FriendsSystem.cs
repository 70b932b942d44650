/*
 * Entry points for friend actions on the server. Each method gets a call object from the injected
 * CallFactory, sets its parameters, and runs it with a success callback and a failure callback. No
 * result data reaches the caller: success carries nothing, and failure passes the call's integer
 * errorCode. Both callbacks may be null because they are invoked with null-conditional calls.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.friends;
using zaltanix.coreserver.controllers;
using Zaltanix.Messaging;
using System;
using Zenject;

namespace zaltanix.corebase
{
    public class FriendsSystem
    {
        [Inject]
        private IMessageBus messageBus;
        [Inject]
        private ServerTimeController serverTime;

        [Inject]
        private CallFactory _callFactory;

        public void InviteFriend(string fullNick, Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallInvite>();
            call.FullNick = fullNick;
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                // The failed call object supplies its errorCode, which is passed on unchanged.
                onFailure?.Invoke(callObject.errorCode);
            });
        }

        /// <summary>
        /// Accept and cancel both name the request by nick plus messageId; only the call type
        /// differs.
        /// </summary>
        public void AcceptFriend(string fullNick, string messageId, Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallAccept>();
            call.FullNick = fullNick;
            call.MessageId = messageId;
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                onFailure?.Invoke(callObject.errorCode);
            });
        }

        public void CancelFriend(string fullNick, string messageId, Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallCancel>();
            call.FullNick = fullNick;
            call.MessageId = messageId;
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                onFailure?.Invoke(callObject.errorCode);
            });
        }

        /// <summary>
        /// All nicknames go in one call, so success or failure covers the whole batch rather than
        /// each friend separately.
        /// </summary>
        public void DeleteFriends(string[] friendsFullNicks, Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallRemove>();
            call.FriendsNicks = friendsFullNicks;
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                onFailure?.Invoke(callObject.errorCode);
            });
        }

        /// <summary>
        /// Takes no parameters. Callers learn only whether the call completed or which error code
        /// it returned.
        /// </summary>
        public void RefreshFriends(Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallRefresh>();
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                onFailure?.Invoke(callObject.errorCode);
            });
        }

        /// <summary>
        /// Follows the same create, fill and call pattern, with the recipient given by fullNick.
        /// </summary>
        public void SendGift(string fullNick, Action onSuccess, Action<int> onFailure)
        {
            var call = _callFactory.Create<CallSendGift>();
            call.FullNick = fullNick;
            call.Call(callObject =>
            {
                onSuccess?.Invoke();
            },
            callObject =>
            {
                onFailure?.Invoke(callObject.errorCode);
            });
        }
    }
}
