/*
 * Server-backed inbox operations each take a success and a failure callback, and both receive the
 * matching call object (CallInBoxRefresh, CallInBoxDelete or CallInBoxClaim). Message lookups work
 * by message id, and SubscribeToMessageCount registers a parameterless Action.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls.inbox;
using Zaltanix.Core.Game.Base.Model.Inbox;

namespace Zaltanix.Core.Game.Base.Systems
{
    /// <summary>
    /// The player's inbox: refreshed, claimed and deleted through the server.
    /// </summary>
    public interface IInBoxSystem
    {
        InBoxModel model { get; }
        void Refresh(Action<CallInBoxRefresh> onOk, Action<CallInBoxRefresh> onFail);
        void Delete(string messageId, Action<CallInBoxDelete> onOk, Action<CallInBoxDelete> onFail);
        void Claim(string messageId, Action<CallInBoxClaim> onOk, Action<CallInBoxClaim> onFail);
        void SubscribeToMessageCount(Action subscription);
        List<string> GetMessagesIds();
        List<string> GetSortedMessagesIds();
        int GetMessageCount();
        Message GetMessage(string messageId);
    }
}
