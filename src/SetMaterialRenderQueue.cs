/*
 * Sets renderQueue on every shared material of this object's Renderers when enabled, including in
 * edit mode. It repeats every frame if IsRunUpdate is set; a value of zero or less leaves the
 * queues untouched.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Renderer)), ExecuteInEditMode]
public class SetMaterialRenderQueue : MonoBehaviour {
    public int RenderQueueValue;
    public bool IsRunUpdate;

    void OnEnable()
    {
        SetRenderQueue();
    }

    void SetRenderQueue()
    {
        if (RenderQueueValue > 0)
        {
            // These are shared materials, so the change affects every object using them.
            Array.ForEach(GetComponents<Renderer>(), renderer => {
                Array.ForEach(renderer.sharedMaterials, material => {
                    if (material != null)
                        material.renderQueue = RenderQueueValue;
                });
            });
        }
    }

    void Update()
    {
        if (IsRunUpdate)
            SetRenderQueue();
    }
}
