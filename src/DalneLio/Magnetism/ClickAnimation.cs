/*
 * Makes a Button animate when clicked. Awake loads a shared animator controller from Resources;
 * Start assigns it and switches the button to animation transitions. Both components are required
 * on the object, so the GetComponent calls find them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Button))]
    public class ClickAnimation : MonoBehaviour
    {
        private const string animatorControllerPath = "Animation/ItemScale";
        private Button btn;
        private Animator ani;
        private RuntimeAnimatorController animatorController;

        void Awake()
        {
            btn = gameObject.GetComponent<Button>();
            ani = gameObject.GetComponent<Animator>();
            animatorController = Resources.Load<RuntimeAnimatorController>(animatorControllerPath);
        }

        void Start()
        {
            ani.runtimeAnimatorController = animatorController;
            btn.transition = Selectable.Transition.Animation;
        }
    }
}
