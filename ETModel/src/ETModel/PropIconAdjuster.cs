using UnityEngine;
using UnityEngine.UI;
using Lunity;


namespace ETModel
{
    [LuaCallCS]
    [RequireComponent(typeof(Image))]
    public class PropIconAdjuster : MonoBehaviour
    {
        Image mImage;

        public Vector2 LimitVect = new Vector2(150,150);

        void Awake()
        {
            mImage = GetComponent<Image>();
        }

        /// <summary>
        /// Icons that fit inside the limit keep their native size. Larger ones scale down by the
        /// larger of the two side-to-limit ratios, keeping the aspect ratio. For example, 300x150
        /// with a 150x150 limit gives rate 2 and a size of 150x75.
        /// </summary>
        public void AdjustWithLimitParam(Vector2 limitVe)
        {
            // Without a sprite there is nothing to measure, and the rect is left unchanged.
            if (mImage.sprite == null)
            {    
                return;
            }

            float w = mImage.sprite.rect.width / mImage.pixelsPerUnit;
            float h = mImage.sprite.rect.height / mImage.pixelsPerUnit;
            if ((w <= limitVe.x) && (h <= limitVe.y))
            {
                mImage.SetNativeSize();
                return;
            }

            float rate = w / limitVe.x;
            if (rate < h / limitVe.y)
            {
                rate = h / limitVe.y;
            }
            Vector2 newSize = new Vector2(w / rate, h / rate);
            mImage.rectTransform.SetSize(newSize);
        }

        [ContextMenu("Adjust")]
        public void Adjust()
        {
            AdjustWithLimitParam(LimitVect);
        }
    }
}
