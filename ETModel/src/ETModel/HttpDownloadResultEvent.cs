/*
 * Handles the HttpDownloadResult event. Each result is first reported as a custom event named
 * update_http_result to two analytics managers with the same fields, and the numeric code then
 * picks a failure handler. Bundle, lobby-game, code-bundle and config failures show an error
 * dialog whose button either quits the application or restarts the resource download. An app
 * package failure records a burying point and then either asks the user to retry or retries on its
 * own. Codes not listed in the switch are only reported.
 */
using System.Collections.Generic;
namespace ETModel
{
    [Event("HttpDownloadResult")]
    public class HttpDownloadResultEvent : AEvent<HttpDownloadResultInfo, int>
    {
        /// <summary>
        /// err joins the code, the error code and the status code, plus the request error when
        /// there is one; for example, code 210000, ErrCode 3 and StatusCode 404 give
        /// HttpDResult210000_3_404, followed by the error text if any.
        /// </summary>
        public override void Run(HttpDownloadResultInfo info,int code)
        {
            //------------------------------TalkingData的上报--------------------------
            string err = "HttpDResult" + code + "_" + info.ErrCode + "_" + info.StatusCode;
            //UnityWebRequest Error
            if (!string.IsNullOrEmpty(info.Response.error))
            {
                err += "_" + info.Response.error;
            }

            // Device brand/model and OS version, shared by both reports.
            string device = UserInfo.DeviceBrandModel + "_" + UserInfo.DeviceSysVer;

            Dictionary<string, object> buryingData = new Dictionary<string, object>();
            buryingData.Add("code", code.ToString());
            buryingData.Add("errCode", info.ErrCode.ToString());
            buryingData.Add("err", err);
            buryingData.Add("mac", UserInfo.MachineNumber);
            buryingData.Add("statusCode", info.StatusCode.ToString());
            buryingData.Add("result", info.Result.ToString());
            buryingData.Add("des", info.Info);
            buryingData.Add("device", device);

            // The same fields go to a second manager below, there with string values instead of
            // object values; Dictionary.Add throws on a repeated key, so each key is added once
            // per dictionary.
            Eldeto.Singleton<TalkingDataManager>.Instance.OnCustomEvent("update_http_result", buryingData);

            //------------------------------BuryPointAccount的上报--------------------------

            Dictionary<string, string> buryingData2 = new Dictionary<string, string>();
            buryingData2.Add("mac", UserInfo.MachineNumber);
            buryingData2.Add("code", code.ToString());
            buryingData2.Add("errCode", info.ErrCode.ToString());
            buryingData2.Add("err", err);
            buryingData2.Add("statusCode", info.StatusCode.ToString());
            buryingData2.Add("result", info.Result.ToString());
            buryingData2.Add("des", info.Info);
            buryingData2.Add("device", device);

            Eldeto.Singleton<BRDataManager>.Instance.OnCustomEvent("update_http_result", buryingData2);

            //=====================================================================
            switch (code)
            {
                // 210000 and 211001 go to the bundle handler, 211002 to the app package handler,
                // 210007 to lobby game, 210006 to code bundle and 210005 to config; any other code
                // is only reported.
                case 210000:
                {
                    DownloadBundleFail(info);
                }
                    break;
                case 211001:
                {
                    DownloadBundleFail(info);
                }
                    break;
                case 211002:
                {
                    DownloadAppFail(info);
                }
                    break;
                case 210007:
                {
                    DownloadLobbyGameFail(info);
                }
                    break;
                case 210006:
                {
                    DownloadCodeABFail(info);
                }
                    break;
                case 210005:
                {
                    DownloadBundleConfigFail(info);
                }
                    break;
            }
        }

        // 下载配置文件失败
        private void DownloadBundleConfigFail(HttpDownloadResultInfo result)
        {
            // A config failure offers only a confirm button, and that button quits the
            // application.
            CommonManager.ShowHttpError(result, true, HelperPlatform.ApplicationQuit, "确定");
        }

        /// <summary>
        /// Shows the same quit-only dialog as a config failure.
        /// </summary>
        private void DownloadCodeABFail(HttpDownloadResultInfo result)
        {
            CommonManager.ShowHttpError(result, true, HelperPlatform.ApplicationQuit, "确定");
        }

        private void DownloadLobbyGameFail(HttpDownloadResultInfo result)
        {
            CommonManager.ShowHttpError(result, true, HelperPlatform.ApplicationQuit, "确定");
        }

        private void DownloadAppFail(HttpDownloadResultInfo result)
        {
            // The failure reason is recorded as a burying point before the retry path is chosen.
            CommonManager.EventBuryingPoint<HttpDownloadResult>(BuryingID.EM_ModuleId.HOTFIX,
                BuryingID.EM_ViewId.NONE,
                BuryingID.EM_EventId.HOTFIX_DOWNLOAD_APK_FAIL,
                BuryingID.EM_ViewId.NONE,
                "扩展参数：下载全量包apk失败原因：" + result.Result.ToString(),result.Result);
            switch (result.Result)
            {
                // With no network the user must confirm first; the button logs the click and
                // starts the app update again with the remote app version.
                case HttpDownloadResult.NoNetwork:
                    CommonManager.ShowHttpError(result, true, () =>
                    {
                        CommonManager.ButtonBuryingClickAccount(BuryingID.EM_ModuleId.HOTFIX, BuryingID.EM_ViewId.TIP, BuryingID.EM_ButtonId.TIP_retry_update_apk_because_no_net_click_ok, "没有网络导致下载失败：重新下载");
                        AppDownloadHelper.UpdateApp(Eldeto.Singleton<VersionManager>.Instance.RemoteVersionInfo.AppVersion);
                    }, "确定");
                    break;
                // These results retry without a dialog, passing the response code and the numeric
                // result joined by an underscore; for example, response code 404 and result value
                // 5 give 404_5.
                case HttpDownloadResult.NotStartHttp:
                case HttpDownloadResult.TimeOut:
                case HttpDownloadResult.Exception:
                case HttpDownloadResult.MD5Fail:
                case HttpDownloadResult.WebException:
                case HttpDownloadResult.WebNotFound:
                    Log.Info($"DownloadAppFail:{result}");
                    AppDownloadHelper.DownloadApkFailRetry(result.Response.code + "_" + (int)result.Result);
                    break;
                // ConnectionTimeOut and Success do nothing here, whereas DownloadBundleFail offers
                // a retry for ConnectionTimeOut.
                case HttpDownloadResult.ConnectionTimeOut:
                case HttpDownloadResult.Success:
                default:
                    break;
            }
        }

        private void DownloadBundleFail(HttpDownloadResultInfo result)
        {
            // Transient failures, including connection timeouts and MD5 mismatches, offer a
            // confirm button that reruns the resource download and init. Not-found and web
            // exceptions offer only quit, with the button label read from config.
            switch (result.Result)
            {
                case HttpDownloadResult.NoNetwork:
                case HttpDownloadResult.NotStartHttp:
                case HttpDownloadResult.TimeOut:
                case HttpDownloadResult.Exception:
                case HttpDownloadResult.MD5Fail:
                case HttpDownloadResult.ConnectionTimeOut:
                    CommonManager.ShowHttpError(result, true, Init.Instance.DownloadResAndInit, "确定");
                    break;
                case HttpDownloadResult.WebNotFound:
                case HttpDownloadResult.WebException:
                    CommonManager.ShowHttpError(result, true, HelperPlatform.ApplicationQuit, HelperConfig.Get("btn_quit"));
                    break;

                case HttpDownloadResult.Success:
                default:
                    break;
            }
        }
    }
}
