/*
 * Fetches text from a URL with retries, failing with a response code.
 */
using System;

namespace zaltanix.coreserver.downloader {
	public interface IGenericDownloader {
		void DownloadText(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail);
		void InitEngine();
		void StopEngine();
	}
}
