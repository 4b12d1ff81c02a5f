/*
 * Draws a five-point jagged line between two positions with a LineRenderer, coloured by hero type.
 * InitLightning hooks it to the parent hero: it sets sorting orders around the hero's sprites,
 * hands itself to the hero's NegativeIron or PositiveIron component, hides the line, and
 * subscribes Hide to EasyTouch touch-up. Show and Hide only change the vertex count, and
 * SetVertexNewPos fills the points with fresh jitter on every call.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism
{
    [RequireComponent(typeof(LineRenderer))]
    public class LightningScript : MonoBehaviour
    {
        public Color positiveRedColor = Color.red;
        public Color negativeBlueColor = Color.blue;

        /// <summary>
        /// Mirrors the last vertex count set, and IsShowed reads it.
        /// </summary>
        private int _vertexNumFlag = 0;

        /// <summary>
        /// Two fixed endpoints plus three jittered interior points.
        /// </summary>
        private int vertexNum = 5;

        /// <summary>
        /// Radius of the random XY offset added to interior points.
        /// </summary>
        private float randomScope = 0.2f;

        private Vector3 startPos;
        private Vector3 endPos;

        private float startWidth = 0.18f;

        private float endWidth = 0.18f;

        private LineRenderer _lineRenderer;

        private Transform heroRoot;

        private SpriteRenderer[] _heroRender;

        private Vector3 directPos;

        private Vector3 randomFixPos;

        public void InitLightning(SectionHeroType type)
        {
            this._lineRenderer = this.gameObject.GetComponent<LineRenderer>();

            this.heroRoot = this.transform.parent;
            this._heroRender = this.heroRoot.GetComponentsInChildren<SpriteRenderer>();
            if (_heroRender != null && _heroRender.Length > 0)
            {
                this._lineRenderer.sortingLayerID = _heroRender[0].sortingLayerID;
                this._heroRender[0].sortingOrder = 10;
                if (_heroRender.Length > 1)
                {
                    this._heroRender[1].sortingOrder = 12;
                }
                this._lineRenderer.sortingOrder = this._heroRender[0].sortingOrder - 1;
            }

            SkeletonAnimation sa = this.heroRoot.GetComponentInChildren<SkeletonAnimation>();
            if (sa)
            {
                sa.GetComponent<Renderer>().sortingOrder = 11;
            }

            NegativeIron nIron = heroRoot.GetComponent<NegativeIron>();
            if (nIron)
            {
                nIron.Lightning = this;
            }

            PositiveIron pIron = heroRoot.GetComponent<PositiveIron>();
            if (pIron)
            {
                pIron.Lightning = this;
            }

            _lineRenderer.SetWidth(startWidth, endWidth);

            // The line starts hidden until Show is called.
            this.Hide();

            switch (type)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.BlueCircle:
                    _lineRenderer.SetColors(negativeBlueColor, negativeBlueColor);
                    break;
                case SectionHeroType.RedCube:
                case SectionHeroType.RedCircle:
                    _lineRenderer.SetColors(positiveRedColor, positiveRedColor);
                    break;
                default:
                    break;
            }
            // Any touch release hides the line.
            EasyTouch.On_TouchUp += this.Hide;
        }

        /// <summary>
        /// With start (0,0,0) and end (4,0,0), t = i/4 gives x = 0, 1, 2, 3, 4, and points 1 to 3
        /// are shifted by up to 0.2 in XY. Show must have set the vertex count first, because Hide
        /// sets it to zero.
        /// </summary>
        public void SetVertexNewPos(Vector3 startPos, Vector3 endPos)
        {
            for (int i = 0; i < this.vertexNum; i++)
            {
                directPos = Vector3.Lerp(startPos, endPos, (float)i / (this.vertexNum - 1));
                if (i != 0 && i != this.vertexNum - 1)
                {
                    //中间补增随机偏移量
                    randomFixPos = directPos + (Vector3)Random.insideUnitCircle * this.randomScope;
                }
                else
                {
                    randomFixPos = directPos;
                }

                _lineRenderer.SetPosition(i, randomFixPos);
            }
        }

        private void SetVertexNum(int num = 0)
        {
            this._vertexNumFlag = num;
            _lineRenderer.SetVertexCount(num);
        }

        public bool IsShowed()
        {
            if (this._vertexNumFlag == 0) return false;
            return true;
        }

        /// <summary>
        /// The Gesture parameter lets this method match the On_TouchUp event and is ignored.
        /// </summary>
        public void Hide(Gesture gest = null)
        {
            SetVertexNum(0);
        }

        public void Show()
        {
            SetVertexNum(this.vertexNum);
        }

        void OnDestroy()
        {
            // Unsubscribes so the static EasyTouch event stops calling Hide on a destroyed
            // component.
            EasyTouch.On_TouchUp -= this.Hide;
        }
    }
}
