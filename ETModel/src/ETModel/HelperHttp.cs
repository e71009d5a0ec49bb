/*
 * Wraps a UnityWebRequest GET in a Task. DownloadAsync creates the completion source, escapes
 * spaces and sends the request, and the update system then polls it by calling Update every frame.
 * Update completes the task with a WebRequestResponse that carries success, the HTTP response code
 * and any error text, or with a failed response once isCancel is set. WWWAsync is the same
 * component under another type, with its own update system so it is polled too. DownloadAsync has
 * to run before the first Update, since Update reads Request and tcs.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;


namespace ETModel
{
    /// <summary>
    /// The result the download task completes with; success is false for a cancel or for any
    /// request error.
    /// </summary>
    public struct WebRequestResponse
    {
        public bool success;
        public long code;
        public string error;

        //用于二次请求情况下的拓展字段
        public string extendError;  
        public long extendCode;
        public WebRequestResponse(bool success, long code = 0, string error = "")
        {
            this.success = success;
            this.code = code;
            this.error = error;
            this.extendCode = 0;
            this.extendError = "";
        }

        /// <summary>
        /// Leaves out the extend fields, so logs show only the first request's result.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(success)}: {success}, {nameof(code)}: {code}, {nameof(error)}: {error}";
        }
    }

    [ObjectSystem]
    public class UnityWebRequestUpdateSystem : UpdateSystem<UnityWebRequestAsync>
    {
        public override void Update(UnityWebRequestAsync self)
        {
            self.Update();
        }
    }

    public class UnityWebRequestAsync : Component
    {
        public UnityWebRequest Request;

        public bool isCancel;
        public TaskCompletionSource<WebRequestResponse> tcs;

        /// <summary>
        /// Disposing releases the UnityWebRequest and clears the cancel flag; a second call returns
        /// at once.
        /// </summary>
        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            this.Request?.Dispose();
            this.Request = null;
            this.isCancel = false;
        }

        /// <summary>
        /// The fraction of the body received, 0 to 1 as reported by UnityWebRequest, or 0 before a
        /// request exists.
        /// </summary>
        public float Progress
        {
            get
            {
                if (this.Request == null)
                {
                    return 0;
                }
                return this.Request.downloadProgress;
            }
        }

        public ulong ByteDownloaded
        {
            get
            {
                if (this.Request == null)
                {
                    return 0;
                }
                return this.Request.downloadedBytes;
            }
        }

        /// <summary>
        /// Cancel is checked first, so it wins over a finished request. Otherwise nothing happens
        /// until isDone, and a non-empty error string then decides failure; for example, a 404
        /// reply completes with success false and code 404.
        /// </summary>
        public void Update()
        {
            if (this.isCancel)
            {
                tcs.SetResult(new WebRequestResponse(false, Request.responseCode));
                return;
            }
            
            if (!this.Request.isDone)
            {
                return;
            }
            
            if (!string.IsNullOrEmpty(this.Request.error))
            {
                Log.Error($"UnityWebRequestAsync:{Request.error}, responseCode = {Request.responseCode},{Request.url}, isHttpError = {Request.isHttpError},isNetworkError = {Request.isNetworkError}");
                tcs.SetResult(new WebRequestResponse(false, Request.responseCode, this.Request.error));
                return;
            }

            tcs.SetResult(new WebRequestResponse(true, Request.responseCode, ""));
        }

        public Task<WebRequestResponse> DownloadAsync(string url)
        {
            this.tcs = new TaskCompletionSource<WebRequestResponse>();
            // Only spaces are percent-encoded; other characters in the url pass through unchanged.
            url = url.Replace(" ", "%20");
            Log.Info("DownloadAsync: "+ url);
            this.Request = UnityWebRequest.Get(url);
            // The request is only started here; completion is found later by polling in Update,
            // not by awaiting the send operation.
            this.Request.SendWebRequest();
            return tcs.Task;
        }
    }

    /// <summary>
    /// UnityWebRequestAsync under its old name.
    /// </summary>
    public class WWWAsync : UnityWebRequestAsync
    {
    }

    [ObjectSystem]
    public class WwwAsyncUpdateSystem : UpdateSystem<WWWAsync>
    {
        public override void Update(WWWAsync self)
        {
            self.Update();
        }
    }
}
