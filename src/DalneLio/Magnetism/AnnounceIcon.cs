/*
 * Turns a mouse click on the announcement icon into opening the announce OK window, unless the
 * pointer is over a UI element or a window is already shown.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class AnnounceIcon : MonoBehaviour
    {
        public Transform windowCanvas;
        public Transform defaultCanvas;
        public AnnounceController acScript;

        void Awake()
        {
            windowCanvas = GameObject.Find("WindowCanvas").transform;
            defaultCanvas = GameObject.Find("DefaultCanvas").transform;
        }

        void OnMouseDown()
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;
            // DefaultCanvas may hold one child, so only an extra child there, or any child of
            // WindowCanvas, counts as an open window.
            if (windowCanvas.childCount > 0 || defaultCanvas.childCount > 1)
                return;
            AudioManager.Instance.PlayClickSound();
            acScript.OpenAnnounceOkWindow();
        }
    }
}
