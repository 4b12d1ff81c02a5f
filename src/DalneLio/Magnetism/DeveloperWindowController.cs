/*
 * Waits 1.1 seconds after start, then slides rt up to local Y 350 over 15 seconds with DOTween,
 * and kills that tween when disabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class DeveloperWindowController : MonoBehaviour
    {
        public RectTransform rt;
        private Tweener _tweener;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1.1f);

            _tweener = rt.DOLocalMoveY(350f, 15f);
        }

        private void OnDisable()
        {
            if (_tweener != null)
                _tweener.Kill();
        }
    }
}
