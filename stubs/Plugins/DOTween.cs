// Stand-in for the DOTween tweening plug-in: only its start-up call, which records that the
// engine was initialised (no tweens are run by the callers).
namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>True once Init has run.</summary>
        public static bool Initialized { get; private set; }

        public static void Init()
        {
            if (Initialized)
            {
                return;
            }
            Initialized = true;
            UnityEngine.Debug.Log("[DOTween] initialised");
        }
    }
}
