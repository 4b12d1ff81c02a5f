/*
 * Finger-touch particle effect. In battle scenes with a blue hero it adds a tiny circle collider
 * to itself, and InitFingerFX scales the particles from a radius.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class FingerFX : MonoBehaviour
    {

        public ParticleSystem Particle;
        public ParticleSystemRenderer Renderer;

        private float originRadius;

        private void Awake()
        {
            if (GameSceneManager.Instance.CurrentScene == GameScene.Battle || GameSceneManager.Instance.CurrentScene == GameScene.EndlessBattle)
            {
                if (Battle.BattleController.Instance.HasBlueHero)
                {
                    CircleCollider2D collider = this.gameObject.AddComponent<CircleCollider2D>();
                    collider.radius = 0.01f;
                }
            }
        }

        public GameObject InitFingerFX(float radius)
        {
            // Half the renderer width divided by 1.5 is the base radius. With extents.x 0.75 the
            // base is 0.5, so a radius of 2 sets startSize to 4.
            originRadius = Renderer.bounds.extents.x / 1.5f;
            Particle.startSize = radius / originRadius;

            return this.gameObject;
        }
    }
}
