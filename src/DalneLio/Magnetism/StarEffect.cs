/*
 * Animates a star once from Start. It moves to z 5, rotates to MiddleY degrees on y, swaps its
 * sprite for one built from HightStar, rotates back, then returns to z 0. Each step takes 0.5s, so
 * the whole run lasts 2s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalneLio.Magnetism
{
    public class StarEffect : MonoBehaviour
    {
        public float MiddleY = 90f;
        float MoveTime = 0.5f;
        float RotateTime = 0.5f;
        Image StarImage;
        Sequence MySequence;
        public Texture2D HightStar;
        void Start()
        {
            StarImage = GetComponent<Image>();
            StarSequence();
        }

        void StarSequence()
        {
            MySequence = DOTween.Sequence();

            MySequence.Append(transform.DOMoveZ(5, MoveTime));

            // The sprite swap happens at the mid-turn angle, MiddleY, which defaults to 90
            // degrees.
            MySequence.Append(transform.DORotate(new Vector3(0, MiddleY, 0), RotateTime).OnComplete(delegate ()
            {
                // The new sprite covers the whole texture, with its pivot at the centre.
                StarImage.sprite = Sprite.Create(HightStar, new Rect(0, 0, HightStar.width, HightStar.height), new Vector2(0.5f, 0.5f));
            }));

            MySequence.Append(transform.DORotate(Vector3.zero, RotateTime));

            MySequence.Append(transform.DOMoveZ(0, MoveTime).OnComplete(delegate ()
            {
                return;
            }));
        }
    }
}
