/*
 * Applies one-off physics and collider tweaks to particular sections, chosen by section ID in
 * InitSpecialElement. Some branches change components at once and then destroy this controller.
 * Others store parameters in fields such as targetSize, targetOffset, objName, _angularDrag, _mass
 * and appendBlock, and subscribe a handler to BattleController.GameStartEvent. That handler
 * applies the tweak and then calls DoneAndClear. OnDestroy removes every handler, so a deferred
 * tweak runs at most once: on the first game start while the controller still exists.
 * AddGuideSpine is subscribed on first play alongside any branch, and it only runs if the event
 * fires before the controller is destroyed.
 */
using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class SpecialElementController : MonoBehaviour
    {
        const string lightningName = "Common/Lightning";
        const string endStoneBlueFXName = "Common/FX_endlight_blue";
        const string endStoneRedFXName = "Common/FX_endlight_red";

        /// <summary>
        /// Filled by ResetEndState and read by ResetOtherPosition through appendBlock, so
        /// appendBlock must run only after this array is set.
        /// </summary>
        EndCollision[] endStone;

        GameObject LightningPref;

        /// <summary>
        /// Must be called before the game starts. Otherwise the handlers subscribed here miss
        /// GameStartEvent.
        /// </summary>
        public void InitSpecialElement(int sectionID)
        {
            currentSectionID = sectionID;
            if (BattleManager.Instance.CurrentPlayMode == PlayMode.FirstPlay)
            {
                BattleController.Instance.GameStartEvent += AddGuideSpine;
            }
            // Sizes here are per-axis multipliers, not absolute sizes. For example, a 1 by 1
            // end-stone trigger with targetSize (1.5, 3) becomes 1.5 by 3, and its offset moves up
            // by 0.5.
            if (sectionID == 407)
            {
                //reset move obj size
                targetSize = new Vector2(1.5f, 3);
                targetOffset = new Vector2(0, 0.5f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 502)
            {
                // GameObject.Find only returns an active object with this exact name, and nothing
                // changes if none exists. Unlike the multiplier branches, this sets an absolute
                // size.
                GameObject _zeroIronBar = GameObject.Find("ZeroIronBar(Clone)");
                if (_zeroIronBar != null)
                {
                    _zeroIronBar.GetComponent<BoxCollider2D>().size = new Vector2(1.61f, 0.1f);
                }
                DoneAndClear();
            }
            else if (sectionID == 305)
            {
                //reset move obj size
                targetSize = new Vector2(2, 1);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 406)
            {
                //reset move obj size
                targetSize = new Vector2(0.8f, 1);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 207)
            {
                //reset move obj size
                targetSize = new Vector2(1, 2.5f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 411)
            {
                NegativeIron _nIron = transform.GetComponentInChildren<NegativeIron>();
                if (_nIron != null)
                {
                    // Assumes the NegativeIron object also has a Rigidbody2D. Only the
                    // NegativeIron lookup itself is null-checked.
                    Rigidbody2D _rbNIron = _nIron.GetComponent<Rigidbody2D>();
                    _rbNIron.mass = 1;
                }
                DoneAndClear();
            }
            else if (sectionID == 105)
            {
                //reset move obj size
                targetSize = new Vector2(1.9f, 2.9f);
                targetOffset = new Vector2(0, 0.5f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 704)
            {
                //reset move obj size
                targetSize = new Vector2(1, 4);
                targetOffset = new Vector2(0, 0.6f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 203)
            {
                //reset move obj size
                targetSize = new Vector2(1, 2);
                targetOffset = new Vector2(0, 0.4f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 204)
            {
                targetSize = new Vector2(2, 1.1f);
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 306)
            {
                //reset move obj size
                targetSize = new Vector2(1.5f, 1);
                // Chained so the iron pieces are moved inside ResetEndState, after endStone has
                // been filled.
                appendBlock += ResetOtherPosition;
                BattleController.Instance.GameStartEvent += ResetEndState;
            }
            else if (sectionID == 501)
            {
                // objName is read later by FreezeRotation when the game starts.
                objName = "FourIronBar(Clone)";
                BattleController.Instance.GameStartEvent += FreezeRotation;
            }
            else if (sectionID == 801)
            {
                targetSize = new Vector2(1f, 0.9f);
                objName = "SevenIronBar(Clone)";
                // ResetOtherObjState scales the named bar's collider by targetSize and then
                // freezes it through FreezeRotation.
                BattleController.Instance.GameStartEvent += ResetOtherObjState;
            }
            else if (sectionID == 607)
            {
                objName = "ElementRoot";
                _angularDrag = 3.5f;
                _mass = 3.0f;
                // AddAngDrag only looks at direct children of this transform whose name matches
                // objName.
                BattleController.Instance.GameStartEvent += AddAngDrag;
            }
            else if (sectionID == 810)
            {
                objName = "ElementRoot";
                _angularDrag = 3f;
                _mass = 1f;
                // AddAngDragRootChild looks for an objName child under each direct child named
                // AxleWood(Clone), one level deeper than section 607.
                BattleController.Instance.GameStartEvent += AddAngDragRootChild;
            }
            else if (sectionID == 609 || sectionID == 214)
            {
                BattleController.Instance.GameStartEvent += KillNeedHorizontal;
            }
            else if (sectionID == 600)
            {
                // Takes the first hinge found in children and limits it to 0 through 180 degrees.
                // There is no null check here.
                HingeJoint2D _hj2d = transform.GetComponentInChildren<HingeJoint2D>();
                _hj2d.useLimits = true;
			    JointAngleLimits2D _tempLimits = new JointAngleLimits2D();
                _tempLimits.min = 0;
                _tempLimits.max = 180;
                _hj2d.limits = _tempLimits;
                DoneAndClear();
            }
            else if (sectionID == 701)
            {
                // The indices refer to the order GetComponentsInChildren returns the hinges.
                // Reordering the hierarchy changes which joints swing negative.
                HingeJoint2D[] _hj2d = transform.GetComponentsInChildren<HingeJoint2D>();
                int[] _rotateMinus90To0 = new int[] { 0, 1, 5 };
                SetRotateLimits(_hj2d, _rotateMinus90To0);
                DoneAndClear();
            }
            else if (sectionID == 709)
            {
                HingeJoint2D[] _hj2d = transform.GetComponentsInChildren<HingeJoint2D>();
                int[] _rotateMinus90To0 = new int[] { 1, 2, 4 };
                SetRotateLimits(_hj2d, _rotateMinus90To0);
                DoneAndClear();
            }
            else if(sectionID == 109)
            {
                // Runs immediately rather than on game start, and CannotRotate109 destroys the
                // controller itself.
                CannotRotate109();
            }
            else
            {
                // Sections with no special case remove the controller right away.
                DoneAndClear();
            }
        }

        void AddGuideSpine()
        {
            // The path is the prefix joined to the section ID; section 407, for example, loads
            // Guide/Guide407. When no prefab exists, no guide is added.
            GameObject guidePref = Resources.Load<GameObject>(guidePrefix + currentSectionID);
            if (guidePref != null)
            {
                GameObject guideGo = Instantiate<GameObject>(guidePref);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // this object.
                guideGo.transform.SetParent(transform, false);
            }
        }

        void ResetEndState()
        {
            endStone = transform.GetComponentsInChildren<EndCollision>();
            for (int i = 0; i < endStone.Length; i++)
            {
                //reset end stone trigger size
                BoxCollider2D _endBc = endStone[i].GetComponent<BoxCollider2D>();
                // Scaling multiplies the current size, so this must run only once. Destroying the
                // controller at the end prevents it from compounding.
                _endBc.size = new Vector2(_endBc.size.x * targetSize.x, _endBc.size.y * targetSize.y);
                _endBc.offset += targetOffset;
            }

            if (appendBlock != null)
            {
                appendBlock();
            }

            DoneAndClear();
        }

        void ResetOtherObjState()
        {
            // Find returns null when objName is missing, and the next line would then throw.
            GameObject _obj = GameObject.Find(objName);

            // reset size 
            BoxCollider2D _objBc = _obj.GetComponent<BoxCollider2D>();
            _objBc.size = new Vector2(_objBc.size.x * targetSize.x, _objBc.size.y * targetSize.y);
            _objBc.offset += targetOffset;

            FreezeRotation();
            DoneAndClear();
        }

        void FreezeRotation()
        {
            Rigidbody2D _obj = GameObject.Find(objName).GetComponent<Rigidbody2D>();
            // Moves the body to layer 0. The constraint assignment replaces any earlier flags,
            // leaving only X movement free.
            _obj.gameObject.layer = 0;
            _obj.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            DoneAndClear();
        }

        void AddAngDrag()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform _child = transform.GetChild(i);
                // Every matching child is updated, not just the first one found.
                if (_child.name.Equals(objName))
                {
                    Rigidbody2D _body = _child.GetComponent<Rigidbody2D>();
                    _body.angularDrag = _angularDrag;
                    _body.mass = _mass;
                }
            }
            DoneAndClear();
        }

        void AddAngDragRootChild()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform _child = transform.GetChild(i);
                if (_child.name.Equals("AxleWood(Clone)"))
                {
                    // Looks up the objName child of each axle. That child must have a Rigidbody2D.
                    Rigidbody2D _body = _child.FindChild(objName).GetComponent<Rigidbody2D>();
                    _body.angularDrag = _angularDrag;
                    _body.mass = _mass;
                }
            }
            DoneAndClear();
        }

        float _angularDrag;
        float _mass;
        int currentSectionID;
        string objName;
        string guidePrefix = "Guide/Guide";

        Action appendBlock;

        GameObject endStoneBlueFXPref;
        GameObject endStoneRedFXPref;

        SectionHero[] sectionHeros;
        SectionEnd[] sectionEnds;

        /// <summary>
        /// The defaults Vector2.one and Vector2.zero leave colliders unchanged when a section sets
        /// only one of size or offset, as 204 sets only size.
        /// </summary>
        Vector2 targetSize = Vector2.one;

        Vector2 targetOffset = Vector2.zero;

        void ResetOtherPosition()
        {
            for (int i = 0; i < endStone.Length; i++)
            {
                // Takes the sibling at index 1 under each end stone's parent and lowers it by 0.23
                // local units. This assumes every end stone has such a sibling.
                Transform _ironT = endStone[i].transform.parent.GetChild(1);
                _ironT.localPosition -= new Vector3(0, 0.23f, 0);
            }
        }

        void KillNeedHorizontal()
        {
            //kill NeedHorizontal
            EndCollision _end = transform.GetComponentInChildren<EndCollision>();
            // Turning off NeedHorizontal and enabling the trigger lets the end accept entry
            // without the horizontal check. Only the first EndCollision found is changed.
            _end.NeedHorizontal = false;
            BoxCollider2D _bc = _end.GetComponent<BoxCollider2D>();
            _bc.enabled = true;
            DoneAndClear();
        }

        void CannotRotate109()
        {
            GameObject axle = GameObject.Find ("AxleWood(Clone)");
            // Takes the first child of the first axle found and lightens it to mass 0.5.
            Rigidbody2D _rigItem = axle.transform.GetChild (0).GetComponent<Rigidbody2D> ();
            _rigItem.mass = 0.5f;
            DoneAndClear ();
        }

        void SetRotateLimits(HingeJoint2D[] hj2d, int[] rotate_minus90to0)
        {
            for (int i = 0; i < hj2d.Length; i++)
            {
                hj2d[i].useLimits = true;
                JointAngleLimits2D _temp = new JointAngleLimits2D();
                // With indices {0, 1, 5}, joints 0, 1 and 5 get the range -90 to 0 and every other
                // joint gets 0 to 90. All joints have limits switched on.
                _temp.min = Array.Exists<int>(rotate_minus90to0, index => index == i) ? -90 : 0;
                _temp.max = Array.Exists<int>(rotate_minus90to0, index => index == i) ? 0 : 90;
                hj2d[i].limits = _temp;
            }
        }

        void DoneAndClear()
        {
            // Removes only this component, not its game object. Unity applies the destruction at
            // the end of the frame, which then triggers OnDestroy.
            Destroy(this);
        }

        void OnDestroy()
        {
            // Removing a handler that was never added has no effect, so every handler is removed
            // whichever branch ran.
            BattleController.Instance.GameStartEvent -= AddGuideSpine;
            BattleController.Instance.GameStartEvent -= ResetEndState;
            BattleController.Instance.GameStartEvent -= FreezeRotation;
            BattleController.Instance.GameStartEvent -= AddAngDrag;
            BattleController.Instance.GameStartEvent -= AddAngDragRootChild;
            BattleController.Instance.GameStartEvent -= ResetOtherObjState;
            BattleController.Instance.GameStartEvent -= KillNeedHorizontal;
        }
    }
}
