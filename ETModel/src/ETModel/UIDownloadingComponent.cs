/*
 * Shows resource-download progress in a panel that exists only while a download runs. The
 * DownloadingBegin event creates it through UIDownloadingFactory, and DownloadingFinish removes
 * it. After creation, the start system polls BundleDownloaderComponent every 50 ms and passes the
 * byte counts and percentage to SetProgress. SetProgress builds size and speed text and updates
 * the slider. The speed is an average since the last Reset, and its text changes at most about
 * once per second. OnDownloadingFinish fills the bar to its full size before the timing state
 * resets.
 */
using System;
using ETModel;
using Eldeto.Util;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{

    [ObjectSystemAttribute]
    public class UIDownloadingComponentAwakeSystem : AwakeSystem<UIDownloadingComponent>
    {
        public override void Awake(UIDownloadingComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystemAttribute]
    public class UIDownloadingComponentStartSystem : StartSystem<UIDownloadingComponent> 
    {
        /// <summary>
        /// Polls until the component is disposed. The captured InstanceId stops the loop if this
        /// object has been disposed and reused as a new instance, so it never drives someone else's
        /// panel. Without a BundleDownloaderComponent, the loop just waits.
        /// </summary>
        public async override void Start(UIDownloadingComponent self)
        {
            var timerComponent = Game.Scene.GetComponent<TimerComponent>(); 
            var instanceId = self.InstanceId;
            while (!self.IsDisposed)
            {
                await timerComponent.WaitAsync(50);
                if (self.InstanceId != instanceId)
                {
                    return;
                }
                
                BundleDownloaderComponent downloaderComponent = Game.Scene.GetComponent<BundleDownloaderComponent>();
                if (downloaderComponent != null)

                {
                    long download = 0;
                    long total = 0;
                    // GetProgress returns the percentage and fills in the downloaded and total
                    // byte counts.
                    int progress = downloaderComponent.GetProgress(out download, out total);
                    self.SetProgress(download, total, progress);
                    Log.Info($"UIDownloadingComponent|{download},{total},{progress}");
                }
            }
        }
    }

    public class UIDownloadingComponent : Component
    {
        /// <summary>
        /// Smoothing factor passed to UIExtention.SmoothValue for the slider animation.
        /// </summary>
        float mSmooth = 100;
        Slider mProgress;
        Text mTipText;
        Text mDownloadText;
        Text mSpeedText;
        Text mProgressText;
        Animation mTextAnim;
        GameObject mDownload;
        GameObject mCheckTip;

        /// <summary>
        /// Last total from SetProgress. Done reuses it to show the completed size.
        /// </summary>
        double mTotal = 0; //下载总的字节数
        /// <summary>
        /// Time gathered since the speed text last changed. Once it reaches 1000 ms, a new speed is
        /// shown and the counter returns to 0.
        /// </summary>
        double mSpeedIntervalTotalMilliseconds = 0; //间隔时间总计(毫秒)
        DateTime mLastDownloadDateTime;
        DateTime mStarttDownloadDateTime;
        
        /// <summary>
        /// Binds the text, slider and animation references, starts the timing clock, and clears the
        /// displayed text.
        /// </summary>
        public void Awake()
        {
            ReferenceCollector rc = GetParent<UI>().GameObject.GetComponent<ReferenceCollector>();
            mDownloadText = rc.Get<GameObject>("Text_down").GetComponent<Text>();
            mProgressText = rc.Get<GameObject>("Text_progress").GetComponent<Text>();
            mSpeedText = rc.Get<GameObject>("Text_speed").GetComponent<Text>();
            mProgress = rc.Get<GameObject>("Slider_Progress").GetComponent<Slider>();
            mTipText = rc.Get<GameObject>("Text_Tip").GetComponent<Text>();
            mTextAnim = rc.Get<GameObject>("Text_Tip").GetComponent<Animation>();
            Reset();
            UpdateProgress(0,"","","");
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            base.Dispose();
        }

        /// <summary>
        /// Done must run before Reset, because Reset zeroes mTotal, which Done uses for the final
        /// size.
        /// </summary>
        public void OnDownloadingFinish()
        {
            Done();
            Reset();
        }

        /// <summary>
        /// Restarts the speed average from now and clears the accumulated interval.
        /// </summary>
        void Reset()
        {
            mStarttDownloadDateTime = DateTime.Now;
            mLastDownloadDateTime = DateTime.Now;
            mTotal = 0;
            mSpeedIntervalTotalMilliseconds = 0;
        }

        public void SetProgress(double download, double total, int progress)
        {
            mTotal = total;

            string downloadStr;
            string speedStr;
            string progressStr;
            GetDownloadingProgress(download, total, out downloadStr, out speedStr, out progressStr);
            UpdateProgress(progress, downloadStr, speedStr, progressStr);
        }

        /// <summary>
        /// Above 1024*1000 bytes, sizes are shown in megabytes with two decimals. For example,
        /// 5242880 gives "5.00M". Smaller sizes are shown as whole kilobytes: 512000 gives "500KB".
        /// With the "####" format, a zero prints as an empty string.
        /// </summary>
        void GetDownloadingProgress(double download, double total, out string downloadStr, out string speedStr, out string progressStr)
        {
            
            var totalStr = ""; //转换过后的字符串
            var downloadComStr = ""; //转换过后的字符串(已下载)

            if (total >= 1024 * 1000)
            {
                totalStr = (total / 1024d / 1024d).ToString("F2") + "M";
                downloadComStr = (download / 1024d / 1024d).ToString("F2") + "M";
            }
            else
            {
                totalStr = (total / 1024d).ToString("####") + "KB";
                downloadComStr = (download / 1024d).ToString("####") + "KB";
            }
            
            // A default DateTime has year 1. Reset sets a real time, so this branch applies only
            // if no Reset has run yet.
            if (mStarttDownloadDateTime.Year < 2000)
            {
                //刚开始尚没有主动下载的记录
                speedStr = "0KB/s";
                speedStr = HelperConfig.Get("hotfix_res_progress_download2", speedStr);
            }
            else
            {
                TimeSpan span = DateTime.Now - mStarttDownloadDateTime;
                mSpeedIntervalTotalMilliseconds += (DateTime.Now - mLastDownloadDateTime).TotalMilliseconds;
                // Under one second of gathered time, speedStr stays empty, and UpdateProgress then
                // keeps the speed text already on screen.
                if (mSpeedIntervalTotalMilliseconds < 1000)
                {
                    speedStr = "";
                }
                else
                {
                    mSpeedIntervalTotalMilliseconds = 0;
                    // Average speed since Reset, not a per-interval rate. For example, 2048000
                    // bytes after 4000 ms gives 512000 B/s, shown as "500KB/s".
                    double bytesPerSecond = download / span.TotalMilliseconds * 1000;
                    if (bytesPerSecond >= 1024 * 1000)
                    {
                        speedStr = (bytesPerSecond / 1024d / 1024d).ToString("F2") + "M/s";
                    }
                    else
                    {
                        speedStr = (bytesPerSecond / 1024d).ToString("####") + "KB/s";
                    }

                    Log.Debug($"speedStr={speedStr},download={download}, span.TotalMilliseconds={span.TotalMilliseconds},mStarttDownloadDateTime={mStarttDownloadDateTime},DateTime.Now={DateTime.Now}");
                    speedStr = HelperConfig.Get("hotfix_res_progress_download2", speedStr);
                }
            }

            // Each call marks the time, so the next call adds only the gap since this one.
            mLastDownloadDateTime = DateTime.Now;

            downloadStr = HelperConfig.Get("hotfix_res_progress_download1", downloadComStr, totalStr);
            progressStr = HelperConfig.Get("hotfix_res_progress_download3");
        }

        /// <summary>
        /// Any exception while updating is logged and swallowed, so a broken reference cannot stop
        /// the polling loop.
        /// </summary>
        void UpdateProgress(float progress, string download, string speed, string progressperc)
        {
            try
            {
                SetTipText("");
                mTextAnim.enabled = false;
            
                mDownloadText.text = string.IsNullOrEmpty(download) ? "" : download;
                // An empty speed leaves the previous value on screen, so the speed text does not
                // flicker between its once-per-second updates.
                mSpeedText.text = string.IsNullOrEmpty(speed) ? mSpeedText.text : speed;
                UIExtention.SmoothValue(mProgress, progress, mSmooth, mProgressText, progressperc);
            }
            catch (Exception e)
            {
                Log.Exp($"UpdateProgress exp:", e);
            }

        }

        /// <summary>
        /// The tip animation plays only when there is text to show.
        /// </summary>
        void SetTipText(string content)
        {
            mTipText.gameObject.SetActive(true);
            mTipText.text = string.IsNullOrEmpty(content) ? "" : content;
            mTextAnim.enabled = !string.IsNullOrEmpty(content);
        }

        void Done()
        {
            mTextAnim.enabled = false;
            string downloadStr;
            string speedStr;
            string progressStr;
            // Passing mTotal as the downloaded amount displays "total of total". The speed text
            // from this call is discarded, and the speed label is cleared.
            GetDownloadingProgress(mTotal, mTotal, out downloadStr, out speedStr, out progressStr);
            mDownloadText.text = downloadStr;
            mSpeedText.text = "";
            // Sets the slider straight to 1 with no smoothing, so the bar appears full at once.
            mProgress.value = 1;
        }
    }
    
    [Event("DownloadingFinish")]
    public class DownloadingFinishEvent_RemoveDownloadingUI : AEvent
    {
        public override void Run()
        {
            // Removes the panel by the same name that UIDownloadingFactory is registered under,
            // then changes the loading tip text.
            Game.Scene.GetComponent<UIComponent>().Remove("Panel_Downloading");

            Init.Instance.SetCheckTipContent("正在加载资源...");
        }
    }
    
    [Event("DownloadingBegin")]
    public class DownoadingBeginEvent_CreateDownloadingUI : AEvent
    {
        public override void Run()
        {
            Log.Info("DownloadingBeginEvent_CreateDownloadingUI");
            Init.Instance.SetCheckTipContent("正在更新资源...");
            // UIComponent.Create with "Panel_Downloading" goes through the factory registered for
            // that name below.
            Game.Scene.GetComponent<UIComponent>().Create("Panel_Downloading");
        }
    }
    
    /// <summary>
    /// Builds the downloading panel from its prefab, stretched to the panel root and placed on top,
    /// and attaches UIDownloadingComponent. It returns null after logging if any step throws.
    /// </summary>
    [UIFactory("Panel_Downloading")]
    public  class UIDownloadingFactory : IUIFactory
    {
        public  UI Create(Scene scene, string type, GameObject gameObject)
        {

            try
            {
                GameObject prefab = Game.Scene.GetComponent<ResourcesComponent>().GetAsset<GameObject>("Panel_Downloading", "Prefabs/UIPanel/");
                GameObject go = UnityEngine.Object.Instantiate(prefab);
                go.name = prefab.name;
                go.transform.SetParent(UIViewManager.Instance.GetPanelRoot());
                go.transform.SetAsLastSibling();
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                RectTransform tran = go.GetComponent<RectTransform>();

                tran.sizeDelta = UIViewManager.Instance.GetPanelRoot().sizeDelta;
                
                UI ui = ComponentFactory.Create<UI, GameObject>(go);
                
                ui.AddComponent<UIDownloadingComponent>();
                return ui;
            }
            catch (Exception e)
            {
                Log.Exp($"UIDownloadingFactory create exp:", e);
                return null;
            }
        }
        
        public  void Remove(string type)
        {
        }
    }
    
}
