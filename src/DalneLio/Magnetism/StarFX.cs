/*
 * Plays a star flip. The root moves back on Z, turns by ChangeRotation, swaps the dark star for
 * the light one, turns back and returns, then shows FX and calls the optional callback.
 */
using DalneLio.Magnetism;
using DG.Tweening;
using System;
using UnityEngine;

namespace DalneLio.Magnetism
{
public class StarFX : MonoBehaviour
{
    public Transform StarRoot;
    public GameObject DarkStar;
    public GameObject LightStar;
    public GameObject FX;
    public Vector3 ChangeRotation;

    public void StartFX(Action finishCallback)
    {
        var seq = DOTween.Sequence();

        seq.Append(StarRoot.DOLocalMoveZ(-150, 0.25F));
        // LocalAxisAdd rotates relative to the current pose, so the later negated turn restores
        // the starting orientation.
        seq.Append(StarRoot.DOLocalRotate(ChangeRotation, 0.1F, RotateMode.LocalAxisAdd));
        seq.AppendCallback(() =>
        {
            LightStar.SetActive(true);
            DarkStar.SetActive(false);
        });
        seq.Append(StarRoot.DOLocalRotate(-ChangeRotation, 0.1F, RotateMode.LocalAxisAdd));
        seq.Append(StarRoot.DOLocalMoveZ(0, 0.08F));
        seq.AppendCallback(() =>
        {
            FX.SetActive(true);
            if (finishCallback != null)
                finishCallback();
        });
    }
}
}
