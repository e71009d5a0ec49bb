/*
 * Shows the modal confirm dialog and turns app-update and hot-update events into dialogs that
 * retry, update, continue or quit. UIConfirmComponent binds the panel's buttons once in Awake.
 * Each use then stores left and right handlers through SetView, with an optional timeout that
 * falls back to the left handler. ListenToggle can add a checkbox. Hiding the panel comes before
 * any handler runs. The event classes log analytics first and then open dialogs through DialogMgr.
 * The alternative-update path saves a "don't remind again" flag and version in ObscuredPrefs, and
 * the next AppFullAlterUpdate event reads them to decide whether to skip the prompt.
 * UIConfirmFactory builds the panel from its prefab and attaches the component.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Eldeto.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// Forwards the framework's awake call to UIConfirmComponent.Awake, which binds the buttons
    /// once per component instance.
    /// </summary>
    [ObjectSystemAttribute]
    public class UIConfirmComponentAwakeSystem : AwakeSystem<UIConfirmComponent>
    {
        public override void Awake(UIConfirmComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// Keeps the handlers and the timer for the dialog that is currently shown. SetView overwrites
    /// them on each use, so only one left/right pair is live at a time.
    /// </summary>
    public class UIConfirmComponent: Component
    {
        /// <summary>
        /// Copied from the right button's CloseViewBeforeHandler in SetView. When true, a right
        /// click hides the panel before running the handler. When false, the panel stays open.
        /// </summary>
        private bool mAutoClose = true;
        private Button mLeftBtn;
        private Button mRightBtn;
        private FlexibleUIButton mFlexibleLeftBtn;
        private FlexibleUIButton mFlexibleRightBtn;
        private Text mContent;
        private RectTransform mContentTrans;
        private Toggle mToggle;
        
        private ViewType mViewType;
        
        private Action mOnRightAction;
        private Action mOnLeftAction;
        /// <summary>
        /// Stored so that OnActive can remove exactly this listener. Without it, callbacks from
        /// earlier dialogs would keep firing on the shared toggle.
        /// </summary>
        private UnityAction<bool> mToggleOnValueChanged;
        
        /// <summary>
        /// Handle from HelperTimer.Wait. It is killed before each new timeout and on a right click,
        /// so a stale timeout cannot close a newer dialog.
        /// </summary>
        private uint mTimer;
        
        public void Awake()
        
        {
            // Every name looked up here must exist in the prefab's ReferenceCollector.
            // "Button_Left" and "Button_Right" each supply both a Button, for clicks, and a
            // FlexibleUIButton, for style and label.
            ReferenceCollector rc = GetParent<UI>().GameObject.GetComponent<ReferenceCollector>();
            mLeftBtn = rc.Get<GameObject>("Button_Left").GetComponent<Button>();
            mRightBtn = rc.Get<GameObject>("Button_Right").GetComponent<Button>();
            
            mToggle = rc.Get<GameObject>("Toggle").GetComponent<Toggle>();
            mContent = rc.Get<GameObject>("Content_Text").GetComponent<Text>();
            mContentTrans = this.mContent.GetComponent<RectTransform>();
            mFlexibleLeftBtn = rc.Get<GameObject>("Button_Left").GetComponent<FlexibleUIButton>();
            mFlexibleRightBtn = rc.Get<GameObject>("Button_Right").GetComponent<FlexibleUIButton>();

            // Hides the panel first, then clears the left handler and runs it once, so a second
            // click before the next SetView does nothing, and a handler that shows this dialog
            // again keeps the new one.
            ActionHelper.Add(mLeftBtn.onClick, () => { 
                CommonManager.ButtonBuryingClickAccount(BuryingID.EM_ModuleId.TIP,BuryingID.EM_ViewId.CONFIRMVIEW,
                    BuryingID.EM_ButtonId.CONFIRMVIEW_click_left); 
                Show(false, () =>
                {
                    if (mOnLeftAction != null)
                    {
                        Action leftAction = mOnLeftAction;
                        mOnLeftAction = null;
                        leftAction();
                    }
                });
            });

            // The right handler is not cleared after it runs. With auto-close off, every click
            // invokes it again. A right click ends the timeout, which would choose left.
            ActionHelper.Add(mRightBtn.onClick, () =>
            {
                Log.Info($"ConfirmView|ClickBtnRight| mOnRightAction == null ? {mOnRightAction == null}");
                HelperTimer.Kill(mTimer);
                CommonManager.ButtonBuryingClickAccount(BuryingID.EM_ModuleId.TIP,BuryingID.EM_ViewId.CONFIRMVIEW,
                   BuryingID.EM_ButtonId.CONFIRMVIEW_click_right);
                // mAutoClose reflects the right button of the latest SetView. The left button's
                // CloseViewBeforeHandler is never read, so left clicks always hide first.
                if (mAutoClose)
                {
                    Show(false, () =>
                    {
                        mOnRightAction?.Invoke();
                    });
                }
                else
                {
                    mOnRightAction?.Invoke();
                }
            });
        }

        /// <summary>
        /// Called with false when the panel is hidden and true when it is shown. Both paths detach
        /// the toggle callback and hide the toggle, so a checkbox appears only after ListenToggle
        /// is called again.
        /// </summary>
        public void OnActive(bool v)
        {
            if (v == false)
            {
                if (this.mToggleOnValueChanged != null)
                {
                    this.mToggle.onValueChanged.RemoveListener(this.mToggleOnValueChanged);
                }

                this.mToggle.gameObject.SetActive(false);

                return;
            }
            
            Log.Info($"ConfirmView OnActive");
            
            // Dropping the old handlers on show means a dialog reopened without a new SetView has
            // nothing to run when clicked.
            mOnRightAction = null;
            mOnLeftAction = null;
            
            if (this.mToggleOnValueChanged != null)
            {
                this.mToggle.onValueChanged.RemoveListener(this.mToggleOnValueChanged);
            }

            this.mToggle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the checkbox, attaches callBack and sets its state. It must come after SetView,
        /// because SetView resets the content height to 346 and would undo the shorter 250 set
        /// here.
        /// </summary>
        public void ListenToggle(bool isOn, UnityAction<bool> callBack)
        {
            Log.Info($"ConfirmView|ListenToggle");
            this.mToggle.gameObject.SetActive(true);
            this.mToggleOnValueChanged = callBack;
            this.mToggle.onValueChanged.AddListener(this.mToggleOnValueChanged);

            // Unity's Toggle raises onValueChanged when isOn actually changes. Because the
            // listener is already attached, callBack may run right away with the new value.
            mToggle.isOn = isOn;

            // Shrinks the text area from SetView's 346 to 250, which leaves room for the visible
            // toggle.
            float height = 250f;
            this.mContentTrans.sizeDelta = new Vector2(this.mContentTrans.sizeDelta.x, height);
        }

        /// <summary>
        /// Fills the dialog for one use: text and alignment, both handlers, the button layout and
        /// labels, and an optional timeout. For example, showTime 3 with a left handler means that,
        /// unless the right button is clicked first, the panel hides after that wait and the left
        /// handler runs.
        /// </summary>
        public void SetView(string content, ViewType viewType, FelxibleButtonInfo leftBtn, FelxibleButtonInfo rightBtn, string title = "", bool canResponseKey = true, TextAnchor anchor = TextAnchor.MiddleCenter, float showTime = 0)
        {
            mContent.alignment = anchor;
            float height = 346f;
            this.mContentTrans.sizeDelta = new Vector2(this.mContentTrans.sizeDelta.x, height);
            mContent.SetText(content);
            
            mViewType = viewType;
            
            mOnRightAction = rightBtn.Handler;
            mOnLeftAction = leftBtn.Handler;
            // A FelxibleButtonInfo left at its default, without Init, has CloseViewBeforeHandler
            // false. A right click then keeps the dialog open.
            mAutoClose = rightBtn.CloseViewBeforeHandler;

            // OneBtn hides the left button and shows only the right one. TwoBtn shows both. Any
            // other value leaves the buttons as the previous dialog left them.
            switch (viewType)
            {
                case ViewType.OneBtn:
                    UtilGameObject.SetActiveself(mFlexibleLeftBtn.gameObject, false);
                    UtilGameObject.SetActiveself(mFlexibleRightBtn.gameObject, true);
                    // Blank or null BtnDes falls back to the localized "btn_confirm" text. The
                    // left button falls back to "btn_cancle" in the same way.
                    string btnRightDes = !string.IsNullOrEmpty(rightBtn.BtnDes) ? rightBtn.BtnDes : HelperConfig.Get("btn_confirm");
                    mFlexibleRightBtn.SetButtonType(rightBtn.BtnType, btnRightDes);
                    break;
                case ViewType.TwoBtn:
                    UtilGameObject.SetActiveself(mFlexibleLeftBtn.gameObject, true);
                    UtilGameObject.SetActiveself(mFlexibleRightBtn.gameObject, true);
                    string btnLeftDes = !string.IsNullOrEmpty(leftBtn.BtnDes) ? leftBtn.BtnDes : HelperConfig.Get("btn_cancle");
                    mFlexibleLeftBtn.SetButtonType(leftBtn.BtnType, btnLeftDes);
                    btnRightDes = !string.IsNullOrEmpty(rightBtn.BtnDes) ? rightBtn.BtnDes : HelperConfig.Get("btn_confirm");
                    mFlexibleRightBtn.SetButtonType(rightBtn.BtnType, btnRightDes);
                    break;
            }
            
            // Any pending timeout from an earlier SetView is cancelled first. A showTime within
            // 0.001 of zero, such as the default 0, starts no new timer.
            HelperTimer.Kill(mTimer);
            if (Math.Abs(showTime) > 0.001f)
            {
                mTimer = HelperTimer.Wait(showTime, () => 
                {
                    Show(false);
                    mOnLeftAction?.Invoke();
                });
            }
        }

        /// <summary>
        /// Hides the parent UI's GameObject and only then runs hideCb. Handlers therefore run with
        /// the panel already inactive, and they can reopen it.
        /// </summary>
        private void Show(bool show, Action hideCb = null)
        {
            if (!show)
            {
                GetParent<UI>().GameObject.SetActive(false);
                if (null != hideCb)
                {
                    hideCb();
                }
            }
        }

        public enum ViewType
        {
            OneBtn = 0,
            TwoBtn = 1,
        }

        /// <summary>
        /// Describes one button: its label, its style, its click handler, and (for the right button
        /// only) whether to close the dialog before the handler.
        /// </summary>
        public struct FelxibleButtonInfo 
        {
            public string BtnDes;
            public FlexibleUIButton.ButtonType BtnType;
            public Action Handler;
            public bool CloseViewBeforeHandler;

            /// <summary>
            /// Sets the usual defaults: close before handling, the Confirm style and no handler.
            /// BtnDes is left as it was, so an empty label still falls back to the config text in
            /// SetView.
            /// </summary>
            public void Init() 
            {
                CloseViewBeforeHandler = true;
                BtnType = FlexibleUIButton.ButtonType.Confirm;
                Handler = null;
            }
        }
    }

    #region show confirm

    /// <summary>
    /// Each call first logs the event id to both analytics managers and then opens the dialog that
    /// matches it. Unknown ids log but show nothing.
    /// </summary>
    [Event("ShowConfirmView")]
    public class ShowConfirmViewEvent : AEvent<string>
    {
        /// <summary>
        /// 处理 安卓app更新相关,
        /// </summary>
        public override void Run(string eventId)
        {

            TalkingDataManager.Instance.OnCustomEvent("update_show_confirm",
                new System.Collections.Generic.Dictionary<string, object> {{"eventId", eventId}});
            BRDataManager.Instance.OnCustomEvent("update_show_confirm", new System.Collections.Generic.Dictionary<string, string> { { "eventId", eventId } });

            switch (eventId)
            {
                // Retry calls UpdateApp with the remote app version again. The other choice quits
                // the application.
                case "AppDownloadExp":
                    DialogMgr.ShowConfirmViewTwoBtn(string.Format("更新出现错误({0})，是否重试？", 211002),
                       () => AppDownloadHelper.UpdateApp(VersionManager.Instance.RemoteVersionInfo.AppVersion), 
                        HelperPlatform.ApplicationQuit);
                    break;
                case "AppFullForceUpdate":
                {
                    bool showDetail = false;
                    string appUpdateLogs = VersionManager.Instance.RemoteVersionInfo.UpdateAppLog;
                    string leftBtnDes = "";
                    string rightBtnDes = "";
                    string title = "";
                    string content = "";
                    // iOS and other platforms share the quit label and title. iOS uses the
                    // "btn_goto" label and a fixed fallback text, while other platforms use
                    // "btn_update" and a fallback that includes the download size.
                    if (Define.IsUnityIos)
                    {
                        title = HelperConfig.Get("title_updateTip");
                        leftBtnDes = HelperConfig.Get("btn_quit");
                        rightBtnDes = HelperConfig.Get("btn_goto");

                        if (!string.IsNullOrEmpty(appUpdateLogs))
                        {
                            // Update logs hold literal backslash-n sequences, and these become
                            // real line breaks.
                            content = appUpdateLogs.Replace("\\n", "\n");
                            showDetail = true;
                        }
                        else
                        {
                            content = HelperConfig.Get("hotfix_force_update_iso");
                        }
                    }
                    else
                    {
                        leftBtnDes = HelperConfig.Get("btn_quit");
                        rightBtnDes = HelperConfig.Get("btn_update");
                        title = HelperConfig.Get("title_updateTip");
                        if (!string.IsNullOrEmpty(appUpdateLogs))
                        {
                            content = appUpdateLogs.Replace("\\n", "\n");
                            showDetail = true;
                        }
                        else
                        {
                            // Bytes to MiB. For example, AppSize 52428800 / 1048576 = 50.0,
                            // formatted as "50.0" with one decimal.
                            float size = VersionManager.Instance.RemoteVersionInfo.AppSize / 1048576f;
                            content = HelperConfig.Get("hotfix_force_update", size.ToString("F1"));
                        }
                    }

                    // showDetail goes in as the leftAlign flag, so a text with update logs is
                    // left-aligned and the short fallback message stays centered.
                    ShowForceUpdateAppDialog(content, title, leftBtnDes, rightBtnDes, showDetail);
                }
                    break;
                case "AppFullAlterUpdate":
                {
                    int versionCache = ObscuredPrefs.GetInt("Key.NO_UPDATE_TIP_AGAIN_VERSION");
                    bool showTip = ObscuredPrefs.GetBool("Key.NO_UPDATE_TIP_AGAIN");
                    Log.Info($"AppFullAlterUpdate: versionCache={versionCache},showTip={showTip}");
                    // The prompt is skipped only when the flag is set and the cached version both
                    // meets the remote minimum and equals the installed app version. For example,
                    // a cache of 105, a minimum of 100 and a local version of 105 skip straight to
                    // resource download. A cache of 0, written when the box is unchecked, fails
                    // these checks unless the local version is 0.
                    if (showTip && versionCache >= VersionManager.Instance.RemoteVersionInfo.MinCapableVersion && versionCache == VersionManager.Instance.LocalVersionInfo.AppVersion)
                    {
                        BundleHelper.ContinueGameWhileAppFullForceUpdate = true;
                        Init.Instance.DownloadResAndInit();
                        return;
                    }

                    // If no BundleDownloaderComponent exists, no dialog is shown and the game does
                    // not continue. The log text and size here come from the downloader's own
                    // remoteVersionInfo, not from VersionManager.
                    BundleDownloaderComponent downloaderComponent = Game.Scene.GetComponent<BundleDownloaderComponent>();

                    if (downloaderComponent != null)
                    {
                        string leftBtnDes = HelperConfig.Get("btn_play_rightnow");
                        string rightBtnDes = HelperConfig.Get("btn_update_rightnow");
                        string title = HelperConfig.Get("title_updateTip"); 
                        string content = ""; 
                        bool leftAlign = false;
                        
                        if (!string.IsNullOrEmpty(downloaderComponent.remoteVersionInfo.UpdateAppLog))
                        {
                            content = downloaderComponent.remoteVersionInfo.UpdateAppLog.Replace("\\n", "\n");
                            leftAlign = true;
                        }
                        else
                        {
                            float size = downloaderComponent.remoteVersionInfo.AppSize / 1048576f;
                            content = HelperConfig.Get("hotfix_alternative_update" , size.ToString("F1"));
                        }
                    
                        ShowAlternativeUpdateAppDialog(content, title, leftBtnDes, rightBtnDes, leftAlign);
                    }
                }
                break;
                    
            }
        }

        /// <summary>
        /// The update action records the click and starts the app download. The quit action records
        /// the click and exits. Both are handed to DialogMgr, with the button labels supplied by
        /// the caller.
        /// </summary>
        void ShowForceUpdateAppDialog(string content, string title, string leftBtnDes, string rightBtnDes, bool leftAlign)
        {
            TalkingDataManager.Instance.OnCommonCustomEvent("force_update_view");
            BRDataManager.Instance.OnCommonCustomEvent("force_update_view");
            Action onUpdate = () =>
            {
                TalkingDataManager.Instance.OnCustomEvent(
                    "force_update_click_ok",
                    new System.Collections.Generic.Dictionary<string, object> {
                        {"mac", UserInfo.MachineNumber}, {"uuid", UserInfo.UUID},
                        {"version", VersionManager.Instance.ShowVersion}
                    });
                BRDataManager.Instance.OnCommonCustomEvent("force_update_click_ok");
                AppDownloadHelper.UpdateApp(VersionManager.Instance.RemoteVersionInfo.AppVersion);
            };
            
            Action onQuit = () =>
            {
                TalkingDataManager.Instance.OnCustomEvent(
                    "force_update_click_no",
                    new System.Collections.Generic.Dictionary<string, object> {
                        {"mac", UserInfo.MachineNumber}, {"uuid", UserInfo.UUID},
                        {"version", VersionManager.Instance.ShowVersion}
                    });
                BRDataManager.Instance.OnCommonCustomEvent("force_update_click_no");
                // On iOS the app quits at once. On other platforms, downloaded package files are
                // deleted from both apk folders first, so a later launch does not find a partial
                // or outdated package.
                if (Define.IsUnityIos)
                {
                    HelperPlatform.ApplicationQuit();
                    return;
                }
                    
                UtilFile.DeleteAllFilesOfDirectory(PathHelper.Path_apk);
                UtilFile.DeleteAllFilesOfDirectory(Path.Combine(Application.persistentDataPath, "apk/"));
                HelperPlatform.ApplicationQuit();
            };
            
            DialogMgr.ShowConfirmViewTwoBtn(content, onUpdate, onQuit, title, leftBtnDes, rightBtnDes, true, true, leftAlign ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter);
        }

        /// <summary>
        /// Lets the player update now or keep playing. The checkbox decides whether the next
        /// AppFullAlterUpdate event skips this prompt.
        /// </summary>
        void ShowAlternativeUpdateAppDialog(string content, string title, string leftBtnDes, string rightBtnDes, bool leftAlign)
        {
            
            TalkingDataManager.Instance.OnCommonCustomEvent("alter_update_view");
            BRDataManager.Instance.OnCommonCustomEvent("alter_update_view");
            // Both versions are read once, when the dialog opens. Later clicks use these captured
            // values even if VersionManager changes afterwards.
            int remoteVerison = VersionManager.Instance.RemoteVersionInfo.AppVersion;
            int localVerison = VersionManager.Instance.LocalVersionInfo.AppVersion;
            
            Action onUpdate = () =>
            {
                bool showTip = ObscuredPrefs.GetBool("Key.NO_UPDATE_TIP_AGAIN");
                TalkingDataManager.Instance.OnCustomEvent(
                    "alter_update_click_ok",
                    new System.Collections.Generic.Dictionary<string, object> {
                        {"mac", UserInfo.MachineNumber}, {"uuid", UserInfo.UUID},
                        {"version", VersionManager.Instance.ShowVersion},
                        {"noMoreTip" , showTip.ToString()}
                    });
                BRDataManager.Instance.OnCustomEvent("alter_update_click_ok", new System.Collections.Generic.Dictionary<string,string>
                {
                    {"noMoreTip" , showTip.ToString()}
                });
                AppDownloadHelper.UpdateApp(remoteVerison);
            };
                            
            // Sets the continue flag and starts resource download and init. This is the same path
            // taken when the prompt is skipped.
            Action onContinue = () =>
            {
                bool showTip = ObscuredPrefs.GetBool("Key.NO_UPDATE_TIP_AGAIN");
                TalkingDataManager.Instance.OnCustomEvent(
                    "alter_update_click_continue",
                    new System.Collections.Generic.Dictionary<string, object> {
                        {"mac", UserInfo.MachineNumber}, {"uuid", UserInfo.UUID},
                        {"version", VersionManager.Instance.ShowVersion},
                        {"noMoreTip" , showTip.ToString()}
                    });
                BRDataManager.Instance.OnCustomEvent("alter_update_click_continue", new System.Collections.Generic.Dictionary<string,string>
                {
                    {"noMoreTip" , showTip.ToString()}
                });
                
                BundleHelper.ContinueGameWhileAppFullForceUpdate = true;
                Init.Instance.DownloadResAndInit();
            };

            // The returned component is used right away for ListenToggle. This depends on
            // DialogMgr returning the live dialog.
            UIConfirmComponent uiConfirmComponentCache = DialogMgr.ShowConfirmViewTwoBtn(content, onUpdate, onContinue,
                title, leftBtnDes, rightBtnDes, true, true, leftAlign ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter);
            
            
            //--- 小黄条
            bool toggleOn = false;
            // Each time the dialog is shown, the stored state resets to unchecked with the current
            // local version. An earlier "don't remind" choice is cleared until the player checks
            // the box again.
            ObscuredPrefs.SetBool("Key.NO_UPDATE_TIP_AGAIN", toggleOn);
            ObscuredPrefs.SetInt("Key.NO_UPDATE_TIP_AGAIN_VERSION", localVerison);
            uiConfirmComponentCache.ListenToggle(toggleOn, (bool isOn) =>
                {
                    ObscuredPrefs.SetBool("Key.NO_UPDATE_TIP_AGAIN", isOn);
                    // When checked, the flag and the local version are saved, and the skip test in
                    // AppFullAlterUpdate then matches. When unchecked, the version is saved as 0
                    // so that the test fails.
                    ObscuredPrefs.SetInt("Key.NO_UPDATE_TIP_AGAIN_VERSION", isOn ? localVerison : 0);
                });
        }
        
    }
    
    /// <summary>
    /// Handles hot-update failures. It logs the id, the error text and the device brand/model with
    /// the OS version, then shows a dialog for the known ids.
    /// </summary>
    [Event("ShowConfirmView2")]
    public class ShowConfirmViewEvent2 : AEvent<string, string>
    {
        /// <summary>
        /// 处理 游戏热更的相关
        /// </summary>
        public override void Run(string eventId, string errStr)
        {

            var deviceInfo = UserInfo.DeviceBrandModel + "_" + UserInfo.DeviceSysVer;
            TalkingDataManager.Instance.OnCustomEvent("update_show_confirm2",
                new System.Collections.Generic.Dictionary<string, object> {{"eventId", eventId}, {"des", errStr}, {"device", deviceInfo}});
            BRDataManager.Instance.OnCustomEvent("update_show_confirm2", new System.Collections.Generic.Dictionary<string, string> {{"eventId", eventId}, {"des", errStr}, {"device", deviceInfo}});
            switch (eventId)
            {
                // Retry reruns DownloadResAndInit. The null-conditional call means nothing happens
                // if Init.Instance is gone. The other choice quits.
                case "DownloadResAndInitExp":
                    DialogMgr.ShowConfirmViewTwoBtn(string.Format("未知错误({0})，是否重试？", 210008),
                        () => Init.Instance?.DownloadResAndInit(), HelperPlatform.ApplicationQuit);
                    break;
                // This case and the next offer only a quit button. The error text is placed in the
                // message, so the player can quote it.
                case "LoadHotfixLuaExp":
                DialogMgr.ShowConfirmViewOneBtn(string.Format("未知错误({0},{1})，请联系客服：4001234567-1-4", 210010, errStr),
                    HelperPlatform.ApplicationQuit);
                    break;
                case "DownloadResAndCompressExp":
                DialogMgr.ShowConfirmViewOneBtn(string.Format("解压失败({0},{1})，请联系客服：4001234567-1-4", 210013, errStr),
                    HelperPlatform.ApplicationQuit);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Reports an HTTP download failure to analytics and then shows the HTTP error dialog, whose
    /// action quits the app.
    /// </summary>
    [Event("HttpError")]
    public class HttpErrorEvent : AEvent<HttpDownloadResultInfo>
    {
        /// <summary>
        /// 请求下载时，http相关错误
        /// </summary>
        /// <param name="info"></param>
        public override void Run(HttpDownloadResultInfo info)
        {
            // For example, ErrCode 3 with StatusCode 404 gives "HttpError_3_404", followed by "_"
            // and the response error when one exists. info.Response must be non-null, because its
            // error is read directly.
            string showErr = $"HttpError_{info.ErrCode}_{info.StatusCode}";
            if (!string.IsNullOrEmpty(info.Response.error))
            {
                showErr += "_" + info.Response.error;
            }
            string deviceInfo = UserInfo.DeviceBrandModel + "_" + UserInfo.DeviceSysVer;
            TalkingDataManager.Instance.OnCustomEvent("update_http_error",
                new System.Collections.Generic.Dictionary<string, object>
                {
                    { "errCode", info.ErrCode.ToString()}, 
                    { "err", showErr }, 
                    { "device", deviceInfo }, 
                    { "statusCode", info.StatusCode.ToString() }, 
                    { "result", info.Result.ToString() }, 
                    { "des", info.Info }
                });
            BRDataManager.Instance.OnCustomEvent("update_http_error",
                new System.Collections.Generic.Dictionary<string,string>
                {
                    { "errCode", info.ErrCode.ToString()}, 
                    { "err", showErr }, 
                    { "device", deviceInfo }, 
                    { "statusCode", info.StatusCode.ToString() }, 
                    { "result", info.Result.ToString() }, 
                    { "des", info.Info }
                });
            DialogMgr.ShowHttpError(info, true, HelperPlatform.ApplicationQuit);
        }
    }
    #endregion
    
    #region UIFactory
    /// <summary>
    /// Builds the confirm panel when UIComponent asks for "Panel_Confirm". It returns null after
    /// logging if any step throws.
    /// </summary>
    [UIFactory("Panel_Confirm")]
    public class UIConfirmFactory : IUIFactory
    {
        public UI Create(Scene scene, string type, GameObject gameObject)
        {

            try
            {
                // Loads the prefab from the "Prefabs/UIPanel/" location through
                // ResourcesComponent, then instantiates a fresh copy for this UI.
                GameObject prefab = Game.Scene.GetComponent<ResourcesComponent>().GetAsset<GameObject>("Panel_Confirm", "Prefabs/UIPanel/");
                GameObject go = UnityEngine.Object.Instantiate(prefab);
                go.name = prefab.name;
                go.transform.SetParent(UIViewManager.Instance.GetPanelRoot());
                // Making it the last child draws the dialog above the other panels under the same
                // root.
                go.transform.SetAsLastSibling();
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                RectTransform tran = go.GetComponent<RectTransform>();

                // Matching the root's size lets the panel cover the whole UI area.
                tran.sizeDelta = UIViewManager.Instance.GetPanelRoot().sizeDelta;
                
                UI ui = ComponentFactory.Create<UI, GameObject>(go);
                
                // Adding the component runs its awake system, which binds the buttons through the
                // prefab's ReferenceCollector.
                ui.AddComponent<UIConfirmComponent>();
                return ui;
            }
            catch (Exception e)
            {
                Log.Exp($"UIConfirmFactory create exp:", e);
                return null;
            }
        }
        
        /// <summary>
        /// Nothing is torn down here.
        /// </summary>
        public void Remove(string type)
        {
        }
    }
    #endregion
    
}
