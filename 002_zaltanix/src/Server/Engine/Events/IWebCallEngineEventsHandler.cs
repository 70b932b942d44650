namespace Zaltanix.Server.Engine.Events
{
    /// <summary>
    /// Handles the call events that the web call engine notifies on the global bus.
    /// </summary>
    public interface IWebCallEngineEventsHandler
    {
        void OnCallStarted(CallStartedEvent callEvent);
        void OnCallSuccess(CallSuccessEvent callEvent);
        void OnCallServerError(CallServerErrorEvent errorEvent);
        void OnCallClientError(CallClientErrorEvent errorEvent);
    }
}
