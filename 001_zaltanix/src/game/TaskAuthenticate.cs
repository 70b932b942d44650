/*
 * Asks the injected authentication system to authenticate and completes the task on success and on
 * failure alike, so a failed authentication never holds up later tasks. On success it also
 * subscribes to LoginOkEvent, and that handler runs after the task has completed. When the login
 * event arrives and the user model is not linked, it asks the server whether the authenticated
 * social id has a link. If the server replies that no link exists, a second call links the user's
 * id to that social id and network name.
 */
using System;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace zaltanix.game
{
    using kernel;
    using coreserver;
    using coreserver.calls;
    using coreserver.calls.user;
    using corebase;
    using corebase.user;
    using core;
    using Zaltanix.Core.Game.Authentication;

    public class TaskAuthenticate : taskmanager.Task
    {
        [Inject]
        IAuthenticationSystem _authenticateSystem;

        [Inject]
        UserModel _userModel;

        [Inject]
        CallFactory _callFactory;

        [Inject]
        Zaltanix.Kernel.IMessageBusGlobalSubscriber _messageBus;

        [Inject]
        protected CoreServerSettings serverSettings;

        protected override void DoStart()
        {
            Debug.Log("TaskAuthenticate!");
            _authenticateSystem.Authenticate(OnAuthenticateSuccess, OnAuthenticateFailed);
        }

        void OnAuthenticateSuccess(string info)
        {
            // Subscribing only here means the link check runs only for sessions that authenticated
            // successfully.
            _messageBus.Subscribe<LoginOkEvent>(OnLoginOk);
            Complete();
        }

        void OnAuthenticateFailed(string info)
        {
            Complete();
        }

        void OnLoginOk(IMessageBusEvent message)
        {
            // Unsubscribing first makes the handler act on one login event only.
            _messageBus.UnSubscribe<LoginOkEvent>(OnLoginOk);

            //not linked linking
            if (!_userModel.IsUserModelLinked)
            {
                CallCheckLink call = _callFactory.Create<CallCheckLink>();
                if (_authenticateSystem.IsAuthenticated())
                {
                    call.id = _authenticateSystem.GetUserId();
                    call.Call(delegate (CallBase result) {

                    }, delegate (CallBase reply) {
                        // Only this error code leads to creating a link; any other error, and both
                        // results of the update call, are ignored.
                        if (reply.errorCode == ErrorCodes.SocialNetworkLinkDoesNotExist)
                        {
                            //connect to this social network
                            CallUpdateLink callLink = _callFactory.Create<CallUpdateLink>();
                            callLink.idUser = _userModel.id_user;
                            callLink.id = _authenticateSystem.GetUserId();
                            callLink.socialNetwork = _authenticateSystem.SocialNetworkName;

                            callLink.Call(delegate (CallBase result) {
                            }, delegate (CallBase reply2) {
                            });
                        }
                    });
                }
            }
        }
    }
}
