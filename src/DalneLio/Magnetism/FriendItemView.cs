/*
 * An empty MonoBehaviour with only an explicit parameterless constructor and no state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalneLio.Magnetism
{
    public class FriendItemView : MonoBehaviour
    {

        public FriendItemView()
        {
        }

    }
}
