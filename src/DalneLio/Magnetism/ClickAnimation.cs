using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Button))]
    public class ClickAnimation : MonoBehaviour
    {
        private const string aniParPath = "Animation/ItemScale";
        private Button btn;
        private Animator ani;
        private RuntimeAnimatorController aniPar;

        void Awake()
        {
            btn = gameObject.GetComponent<Button>();
            ani = gameObject.GetComponent<Animator>();
            aniPar = Resources.Load<RuntimeAnimatorController>(aniParPath);
        }

        void Start()
        {
            ani.runtimeAnimatorController = aniPar;
            btn.transition = Selectable.Transition.Animation;
        }
    }
}
