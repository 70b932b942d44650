/*
 * Sends server calls as signed form posts and reports each outcome on the message bus. AddNewCall
 * gives a call three tries and either runs it at once or hands it to the injected scheduler. The
 * SendCalls loop takes scheduled calls one at a time and waits for each to finish. ProcessCall
 * posts the JSON parameters with their signature, fills the call from the reply and raises a
 * success, server-error or client-error event.
 */
using System;
using System.Collections;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls;
using zaltanix.json;
using UnityEngine;
using UnityEngine.Networking;

using Zenject;

namespace zaltanix.coreserver.engine{
	public class WebCallJsonEngine : MonoBehaviour, IWebCallEngine {

		[HideInInspector][Inject] public IWebCallScheduler _scheduler;
		[HideInInspector][Inject] public zaltanix.security.ISecuritySigner signer;

		[HideInInspector][Inject] public CoreServerSettings settings;

		[HideInInspector][Inject] public IJsonSystem json;
		
		[Inject] private IMessageBusGlobalSubscriber _messageBus;

		[HideInInspector][Inject] public IAnalyticsProvider _analyticsProvider;

		[InjectOptional] private WebCallJsonEngineSettings _settings;
		
		Coroutine _sendCallsCoroutine;

		void Start() {
			InitEngine();
		}

		public void AddNewCall(CallBase newCall) {
            newCall.leftTries = 3;
            DoProcessCall(newCall);
        }

        private void DoProcessCall(CallBase call) {
            // PRIORITY_NOW skips the queue and runs alongside the loop, so it is not serialized
            // with scheduled calls.
            if (call.priority == CallBase.ePriority.PRIORITY_NOW) {
                StartCoroutine(ProcessCall(call));
            } else {
                _scheduler.AddRequest(call);
            }
        }

        public void InitEngine() {
            // Stopping the old loop first keeps a single SendCalls running if InitEngine is called
            // again.
            if (_sendCallsCoroutine != null) {
                StopCoroutine(_sendCallsCoroutine);
            }
	
            _sendCallsCoroutine = StartCoroutine(SendCalls());
        }

		public void Stop() {
			_scheduler.Clear();
			StopAllCoroutines();
			// Nulling the handle keeps InitEngine from stopping a coroutine that StopAllCoroutines
			// already ended. Calls in flight are dropped without ProcessResult.
			_sendCallsCoroutine = null;
			InitEngine();
		}

		private IEnumerator SendCalls() {
			while (true) {
				yield return null;

				CallBase call = _scheduler.GetNextCallToProcess();
				if (call != null) {
					yield return StartCoroutine(ProcessCall(call));
				}
			}
		}

		private IEnumerator ProcessCall(CallBase call) {
			WWWForm form = new WWWForm();
			 string data = json.SerializeObject(call.callParameters);
			 var sign = signer.Sign(data);
			form.AddField("data", data);
			form.AddField("data2", sign );
			 var callName = call.command;
			// The leading slash is removed, so for command "/x" the URL is serverURL + "x".
			if(callName.StartsWith("/")){
				callName = callName.Substring(1);
			}
			string sendUrl = settings.serverURL + callName;
				UnityEngine.Debug.LogError(sendUrl);

			var webCall = UnityWebRequest.Post(sendUrl, form);
			_messageBus.Notify(new global::Zaltanix.Server.Engine.Events.CallStartedEvent(call));
			yield return webCall.SendWebRequest();
			
			Debug.Log(webCall.downloadHandler.text);
			
			// Only network errors are retried; HTTP error replies fall through to parsing.
			if ( webCall.isNetworkError) {
				call.leftTries--;
				// With three tries, failures one and two send the call back through DoProcessCall,
				// to the back of its queue. The third failure leaves 0 and reports
				// ConnectionError.
				if (call.leftTries > 0) {
					DoProcessCall(call);
				} else {
					call.result = 0;
					call.errorCode = ErrorCodes.ConnectionError;
					call.ProcessResult();
					_messageBus.Notify(new global::Zaltanix.Server.Engine.Events.CallServerErrorEvent(call, call.errorCode, webCall.downloadHandler.text));
				}
				
			} else {
				try {
					// Reply fields are written onto the call, so IsServerReplyError sees what the
					// server returned.
					this.json.PopulateObject(webCall.downloadHandler.text,call);
					call.ProcessResult();
					
					if (IsServerReplyError(call)) {
						_messageBus.Notify(new global::Zaltanix.Server.Engine.Events.CallServerErrorEvent(call, call.errorCode, webCall.downloadHandler.text));
					} else {
						_messageBus.Notify(new global::Zaltanix.Server.Engine.Events.CallSuccessEvent(call, webCall.downloadHandler.text));
					}

				} catch (Exception e) {
					_messageBus.Notify(new global::Zaltanix.Server.Engine.Events.CallClientErrorEvent(call, e, webCall.downloadHandler.text));
					call.result = 0;
					call.ProcessResult();
				}
			}
		}

		private static bool IsServerReplyError(CallBase call) {
			// A result of 1 means success. Otherwise the listed codes still count as success:
			// result 0 with code 355 raises CallSuccessEvent, while code 42 raises
			// CallServerErrorEvent.
			if (call.result == 1) {
				return false;
			}
				
			switch (call.errorCode) {
				case 99:
				case 200:
				case 300:
				case 355:
				case 500:
				case 600:
				case 1600:
				case 1700:
				case 20000:
				case 20100:
				case 20200:
				case 20300:
				case 20400:
				case 30100:
					return false;
				default:
					return true;
			}
		}
		
	}
}
