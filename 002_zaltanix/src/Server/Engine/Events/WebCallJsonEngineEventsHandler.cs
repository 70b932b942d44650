/*
 * Turns server call lifecycle messages from the global message bus into analytics events.
 * Initialize subscribes four private handlers; each type-checks the incoming message and routes it
 * to a public method that builds one or two events and sends them through the analytics provider.
 * Dispose removes the same four subscriptions. Most design event names come from the call's
 * command by replacing slashes with underscores, upper-casing and dropping one leading underscore.
 * Server errors are split into connection errors and other codes, and client errors into empty,
 * HTML and other replies.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Kernel;
using zaltanix;
using zaltanix.json;
using Zenject;

namespace Zaltanix.Server.Engine.Events
{
    public class WebCallJsonEngineEventsHandler : IWebCallEngineEventsHandler, IInitializable, IDisposable
    {
        /// <summary>
        /// This is the source of the four call events; subscriptions made in Initialize must be
        /// undone in Dispose with the same handlers.
        /// </summary>
        private readonly IMessageBusGlobalSubscriber _messageBus;
        private readonly IAnalyticsProvider _analyticsProvider;
        /// <summary>
        /// Used only to serialize the parameters of a started call into the event payload.
        /// </summary>
        private readonly IJsonSystem _jsonSystem;
        /// <summary>
        /// Receives the error message for server error codes outside the skipped set in
        /// OnCallServerError.
        /// </summary>
        private readonly IAssertionSystem _assertion;

        public WebCallJsonEngineEventsHandler(IMessageBusGlobalSubscriber messageBus, IAnalyticsProvider analyticsProvider, IJsonSystem jsonSystem, IAssertionSystem assertionSystem)
        {
            _messageBus = messageBus;
            _analyticsProvider = analyticsProvider;
            _jsonSystem = jsonSystem;
            _assertion = assertionSystem;
        }

        public void Initialize()
        {
            // Handlers are added here rather than in the constructor, so no call events reach this
            // object until Initialize has run.
            _messageBus.SubscribeToGlobalBus<CallStartedEvent>(OnCallStatedEvent);
            _messageBus.SubscribeToGlobalBus<CallSuccessEvent>(OnCallSuccessEvent);
            _messageBus.SubscribeToGlobalBus<CallServerErrorEvent>(OnServerErrorEvent);
            _messageBus.SubscribeToGlobalBus<CallClientErrorEvent>(OnClientErrorEvent);
        }

        public void Dispose()
        {
            // Each line mirrors one subscription in Initialize; adding a new event type means
            // adding it in both places.
            _messageBus.UnSubscribeFromGlobalBus<CallStartedEvent>(OnCallStatedEvent);
            _messageBus.UnSubscribeFromGlobalBus<CallSuccessEvent>(OnCallSuccessEvent);
            _messageBus.UnSubscribeFromGlobalBus<CallServerErrorEvent>(OnServerErrorEvent);
            _messageBus.UnSubscribeFromGlobalBus<CallClientErrorEvent>(OnClientErrorEvent);
        }

        public void OnCallStarted(CallStartedEvent callEvent)
        {
            // The call parameters are sent as JSON text under the Sent key.
            string serializedDataSent = _jsonSystem.SerializeObject(callEvent.Call.callParameters);
         
            string[] designEventTags = { "Server", "Calls", "Started" };

            // A command such as /user/login becomes _USER_LOGIN and then USER_LOGIN; the
            // first-character check requires a non-empty command.
            string eventName = callEvent.Call.command.Replace("/", "_").ToUpper();
            if (eventName[0] == '_')
                eventName = eventName.Substring(1);

            DesignEvent designEvent = new DesignEvent(
                eventName,
                new Dictionary<string, string>
                {
                    { "Sent", serializedDataSent }
                },
                designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        public void OnCallSuccess(CallSuccessEvent callEvent)
        {
            // The raw reply string is attached unchanged under Received.
            string[] designEventTags = { "Server", "Calls", "Success" };

            string eventName = callEvent.Call.command.Replace("/", "_").ToUpper();
            if (eventName[0] == '_')
                eventName = eventName.Substring(1);

            DesignEvent designEvent = new DesignEvent(eventName,
                new Dictionary<string, string>
                {
                    { "Received", callEvent.Reply }
                },
                designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        public void OnCallClientError(CallClientErrorEvent errorEvent)
        {
            // The critical error carries the exception message, its stack trace and the reply that
            // could not be processed.
            string message =
                $"Client failed to process reply for call {errorEvent.Call.command}.\n" +
                $"Exception:{errorEvent.Exception.Message}\n" +
                $"Stack Trace:\n{errorEvent.Exception.StackTrace}\n" +
                $"Reply:\n{errorEvent.Reply}";
            
            // Unlike the design event name, this error name keeps the command exactly as sent,
            // slashes included.
            ErrorEvent criticalClientError = new ErrorEvent(
                $"CLIENT_ERROR_{errorEvent.Call.command}",
                ErrorEvent.ESeverity.Critical,
                message);
                
            _analyticsProvider.SendEvent(criticalClientError);
            
            string[] designEventTags = { "Server", "Calls", "Client Critical Failure" };

            string eventName = errorEvent.Call.command.Replace("/", "_").ToUpper();
            if (eventName[0] == '_')
                eventName = eventName.Substring(1);

            DesignEvent designEvent = new DesignEvent(eventName,
                new Dictionary<string, string>
                {
                    { "Received", errorEvent.Reply }
                },
                designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        public void OnCallClientEmptyResponse(CallClientErrorEvent clientErrorEvent)
        {
            // Reached only when the reply is null or empty, so the Received value in the design
            // event below is null or empty too.
            string message =
                $"Client failed to process reply for call {clientErrorEvent.Call.command}. Empty reply received.";

            // Logged at Debug severity, where a failed reply parse is Critical.
            ErrorEvent folks = new ErrorEvent(
                $"CLIENT_EMPTY_REPLY_ERROR_{clientErrorEvent.Call.command}",
                ErrorEvent.ESeverity.Debug,
                message);
                
            _analyticsProvider.SendEvent(folks);
            
            string[] designEventTags = { "Server", "Calls", "Client Empty Reply" };

            // Here the name is upper-cased but any leading underscore left by a leading slash is
            // kept.
            DesignEvent designEvent = new DesignEvent(clientErrorEvent.Call.command.Replace("/", "_").ToUpper(),
                new Dictionary<string, string>
                {
                    { "Received", clientErrorEvent.Reply }
                },
                designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        public void OnCallClientProxyError(CallClientErrorEvent errorEvent)
        {
            // Chosen when the reply contains an HTML opening tag instead of the expected payload.
            string message = "Client failed to connect with server to send a call due to a proxy.";
            
            ErrorEvent proxyError = new ErrorEvent(
                $"CLIENT_PROXY_ERROR_{errorEvent.Call.command}",
                ErrorEvent.ESeverity.Debug,
                message);
                
            _analyticsProvider.SendEvent(proxyError);
            
            string[] designEventTags = { "Server", "Calls", "Client Proxy Failure" };

            string eventName = errorEvent.Call.command.Replace("/", "_").ToUpper();
            if (eventName[0] == '_')
                eventName = eventName.Substring(1);

            DesignEvent designEvent = new DesignEvent(eventName,
                new Dictionary<string, string>
                {
                    { "Received", errorEvent.Reply }
                },
                designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        public void OnCallServerError(CallServerErrorEvent errorEvent)
        {
            // Codes in the listed set produce nothing: no assertion and no analytics event. Any
            // other code reaches the default branch.
            switch (errorEvent.ErrorCode)
            {
                case 99:
                case 200:
                case 300:
                case 355:
                case 500:
                case 600:
                case 1600:
                case 1700:
                case 1900:
                case 1901:
                case 1902:
                case 20000:
                case 20100:
                case 20200:
                case 20300:
                case 20400:
                case 30100:
                    break;
                default:
                    string errorMessage = $"Server call {errorEvent.Call.command} failed with error {errorEvent.ErrorId}.";
                    
                    string callCommand = errorEvent.Call.command.Replace("/", "_").ToUpper();
                    if (callCommand[0] == '_')
                        callCommand = callCommand.Substring(1);

                    // The comparison with zero fails for any nonzero code, and the message is
                    // handed to the assertion system in OnFalse mode.
                    _assertion.IsEqual(0, errorEvent.ErrorCode, errorMessage, EErrorMode.OnFalse);
                    
                    // The normalized command goes into the tags here, because the event name is
                    // taken from the error code through ErrorCodesInverse, with "Unknown" as the
                    // other argument.
                    string[] designEventTags = { "Server", "Calls", "Server Failure", callCommand };
                    
                    DesignEvent designEvent = new DesignEvent(ErrorCodesInverse.GetStringFromCode(errorEvent.ErrorCode, "Unknown"),
                        new Dictionary<string, string>
                        {
                            { "Received", errorEvent.Reply }
                        },
                        designEventTags);
            
                    _analyticsProvider.SendEvent(designEvent);
                    
                    break;
            }
        }

        private void OnServerErrorEvent(Zaltanix.Messaging.IMessageBusEvent messageBusEvent)
        {
            if (messageBusEvent is CallServerErrorEvent errorEvent)
            {
                // Connection failures are separated first, so they never reach the code switch in
                // OnCallServerError.
                if (errorEvent.ErrorCode == ErrorCodes.ConnectionError)
                {
                    OnConnectionError(errorEvent);
                }
                else
                {
                    OnCallServerError(errorEvent);
                }
            }
        }

        private void OnConnectionError(CallServerErrorEvent serverErrorEvent)
        {
            // Only slashes are replaced: this name is neither upper-cased nor trimmed, so
            // /user/login gives _user_login.
            string callCommand = serverErrorEvent.Call.command.Replace("/", "_");
            
            string message = $"Failed to send call {serverErrorEvent.Call.command} to the server due to connection problems.";

            ErrorEvent connectionError = new ErrorEvent($"CONNECTION_ERROR_{callCommand}", ErrorEvent.ESeverity.Debug, message);
            
            _analyticsProvider.SendEvent(connectionError);
            
            string[] designEventTags = { "Server", "Calls", "Connection Error" };
            
            // The design event is sent with null in place of a payload dictionary.
            DesignEvent designEvent = new DesignEvent(callCommand, null, designEventTags);
            
            _analyticsProvider.SendEvent(designEvent);
        }

        private void OnClientErrorEvent(Zaltanix.Messaging.IMessageBusEvent messageBusEvent)
        {
            if (messageBusEvent is CallClientErrorEvent clientErrorEvent)
            {
                // The HTML check is case-sensitive and matches only the two spellings shown; a
                // reply containing only <Html falls through to the generic client error.
                bool isProxyError = !string.IsNullOrEmpty(clientErrorEvent.Reply)
                                    && (clientErrorEvent.Reply.Contains("<html")
                                        || clientErrorEvent.Reply.Contains("<HTML"));

                // Matching on true with guarded cases: C# tries the when clauses in order and uses
                // default only when none match, wherever default is written. A null or empty reply
                // goes to the empty-reply handler, an HTML reply to the proxy handler, and
                // anything else to the generic client error.
                switch (true)
                {
                    default:
                        OnCallClientError(clientErrorEvent);

                        break;
                    case var _ when string.IsNullOrEmpty(clientErrorEvent.Reply):
                        OnCallClientEmptyResponse(clientErrorEvent);
                        break;
                    case var _ when isProxyError:
                        OnCallClientProxyError(clientErrorEvent);
                        break;
                }
            }
        }

        /// <summary>
        /// Messages of any other type are ignored; this and the other dispatchers forward only
        /// matching events.
        /// </summary>
        private void OnCallStatedEvent(Zaltanix.Messaging.IMessageBusEvent messageBusEvent)
        {
            if (messageBusEvent is CallStartedEvent callStartedEvent)
            {
                OnCallStarted(callStartedEvent);
            }
        }

        private void OnCallSuccessEvent(Zaltanix.Messaging.IMessageBusEvent messageBusEvent)
        {
            if (messageBusEvent is CallSuccessEvent callSuccessEvent)
            {
                OnCallSuccess(callSuccessEvent);
            }
        }
    }
}
