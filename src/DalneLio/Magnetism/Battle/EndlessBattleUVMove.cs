/*
 * Scrolls the material texture sideways each frame, scaling the endless battle's speed by this
 * object's speed and frame time, and wraps the offset back to zero near 1.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    public class EndlessBattleUVMove : MonoBehaviour
    {
        public float speed;
        private float materialV;

        private Renderer _render;
        private Vector2 offsetPos;

        private void Awake()
        {
            _render = this.gameObject.GetComponent<Renderer>();
        }

        // Update is called once per frame
        void Update()
        {
            offsetPos = new Vector2(EndlessBattleController.Instance.Speed * speed * Time.deltaTime, 0);

            _render.material.mainTextureOffset += offsetPos;

            // Resets the offset once x reaches 0.99, so the offset stays between 0 and about 1.
            if (_render.material.mainTextureOffset.x >= 0.99f)
            {
                _render.material.mainTextureOffset = Vector3.zero;
            }
        }
    }
}
