/*
 * Animates a Text from one number to another. SetChangeText stores both values and starts a
 * coroutine on a TaskRunner, which waits DelayTime, writes intermediate values and then the exact
 * target. mChangeStart keeps a second coroutine from starting while one runs, so a call during a
 * run only replaces the two values the running loop reads. The runner is stopped on destroy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
    [RequireComponent(typeof(Text))]
    public class UGUITextChangeEffect : MonoBehaviour
    {
        public Text NumText;

        private long mNewCount;
        private long mOldCount;
        private float addValue = 0;
        private bool mChangeStart = false;
        private TaskRunner mRunner = new TaskRunner();
        private float ChangeTime = 1.0f;
        public float DelayTime = 0.2f;

        public void SetChangeText(long oldNum, long newNum)
        {
            // Equal values skip the animation: SetNum then finds them equal and writes the number
            // at once, unless a run is in progress.
            if (newNum == oldNum)
            {
                SetStartNum(newNum);
            }
            SetNum(oldNum, newNum);
        }

        void SetNum(long oldNum, long newNum)
        {
            mOldCount = oldNum;
            mNewCount = newNum;
           
            // For whole numbers this test holds only when the two are equal.
            if (Math.Abs(oldNum - newNum) < 0.000001f && !mChangeStart)
            {
                OnChangeOver();
                return;
            }
            if (!mChangeStart)
            {
                addValue = Time.deltaTime / ChangeTime;
                Debug.Log("addValue = " + addValue+"  Time.deltaTime =  "+Time.deltaTime);
                mRunner.Run(OnSmoothChange(), null);
            }
        }

        void SetStartNum(long now)
        {
            mNewCount = now;
        }

        /// <summary>
        /// Waits DelayTime, then steps the shown value from mOldCount toward mNewCount, pausing
        /// three frame ends between steps. t is the time since startTime. The
        /// loop ends once t reaches 95% of ChangeTime, and the exact target is then written.
        /// </summary>
        IEnumerator OnSmoothChange()
        {
            mChangeStart = true;
            yield return new WaitForSeconds(DelayTime);
            float a = 0;
            float t = 0;
            float limit = 0.95f * ChangeTime;
            float startTime = Time.time;
            float curTime = startTime;
            while (limit > t)
            {
                curTime = Time.time;
                // a is computed from the previous pass's t, so the first step shows mOldCount.
                // Mathf.Lerp clamps t to 0..1, so with ChangeTime 1 the value follows the seconds
                // elapsed; for example, 100 to 200 shows 150 after 0.5 s.
                a = Mathf.Lerp(mOldCount, mNewCount, t);
                t = curTime - startTime;
                if (a < 0)
                {
                    a = 0;
                }
                // CeilToInt rounds up, so 150.2 shows as 151.
                NumText.text = Mathf.CeilToInt(a).ToString();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
            OnChangeOver();
            // The flag is cleared only after the final write, so a later call starts a new run.
            mChangeStart = false;
            yield return null;
        }

        void OnChangeOver()
        {
            NumText.text = mNewCount.ToString();
        }

        void Awake()
        {
            // Falls back to the Text on the same object when none is assigned.
            if (NumText == null)
            {
                NumText = this.GetComponent<Text>();
            }
        }

        void Disable()
        {
            mRunner.Stop();
        }

        void OnDestroy()
        {
            mRunner.Stop();
        }

        [ContextMenu("TestNumSmooth")]
        void TestNumSmooth()
        {
            if (NumText == null)
            {
                NumText = this.GetComponent<Text>();
            }
            SetChangeText(176521, 219867);
        }
    }
}
