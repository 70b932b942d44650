/*
 * Fetches a URL as text on a Unity coroutine and retries failed requests up to a given count.
 * DownloadText starts the coroutine. On success, onOk receives the body; once retries run out,
 * onFail receives the last response code. StopEngine cancels any download still running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace zaltanix.coreserver.downloader {
	public class GenericDownloader: MonoBehaviour, IGenericDownloader {
		public void DownloadText(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail) {
			StartCoroutine(Download(url, retries, seconds, onOk, onFail));
		}
		private IEnumerator Download(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail) {
			UnityWebRequest web;
			while (true) {
				// Each failure lowers the count. With 3, the third failure calls onFail and the
				// next pass ends here. A starting count of zero or less ends here with no callback
				// at all.
				if(retries>0){
					web = UnityWebRequest.Get(url);
					yield return web.Send();
					if (!web.isNetworkError && !web.isHttpError) {
						break;
					} else {
						Debug.LogError("ERROR DOWNLOADING " + url + " Pending retries: " + retries);
						retries--;
						if(retries == 0){
							if (onFail != null) {
								onFail.Invoke( (int)web.responseCode );
							}
						}   
					}
				}else{
					yield break;
				}
			}

			if (onOk != null) {
				onOk.Invoke(web.downloadHandler.text);
			}
		}

		public void InitEngine() {
		}

		public void StopEngine() {
			StopAllCoroutines();
		}
	}
}
