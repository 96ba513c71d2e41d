/*
 * Collects the TrailRenderer and LineRenderer components under a transform hierarchy and can wipe
 * their drawn points all at once. SearchRendererComp first prunes list entries whose components
 * compare equal to null, then walks the hierarchy depth first. During the walk it adds only
 * components not already listed, so repeated searches do not duplicate entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Render层上用于显示拖尾的组件
[Serializable]
public class RenderTailComponent
{
    public List<TrailRenderer> RendererTrail = new List<TrailRenderer>();
    public List<LineRenderer> RendererLine = new List<LineRenderer>();

    public RenderTailComponent()
    {

    }

    public void SearchRendererComp(Transform root)
    {
        ClearNullComponent();
        SearchComponent(root);
    }

    void RemoveComp(TrailRenderer compTrail, LineRenderer compLine)
    {
        if (RendererTrail.Contains(compTrail))
        {
            RendererTrail.Remove(compTrail);
        }

        if(RendererLine.Contains(compLine))
        {
            RendererLine.Remove(compLine);
        }
    }

    void AddComp(TrailRenderer compTrail, LineRenderer compLine)
    {
        if( compTrail != null && !RendererTrail.Contains(compTrail))
        {
            RendererTrail.Add(compTrail);
        }

        if( compLine != null && !RendererLine.Contains(compLine))
        {
            RendererLine.Add(compLine);
        }
    }

    void ClearNullComponent()
    {
        for (int i = 0; i < RendererTrail.Count; ++i)
        {
            if( RendererTrail[i] == null)
            {
                RemoveComp(RendererTrail[i], null);
                // A removal shifts later entries left, so the index steps back to recheck the same
                // slot.
                --i;
            }
        }

        for (int i = 0; i < RendererLine.Count; ++i)
        {
            if (RendererLine[i] == null)
            {
                RemoveComp(null, RendererLine[i]);
                --i;
            }
        }
    }

    public void Clear()
    {
        for (int i = 0; i < RendererTrail.Count; ++i)
        {
            if (RendererTrail[i] != null)
            {
                // TrailRenderer.Clear drops the trail's existing points. Line renderers are
                // emptied by setting positionCount to 0.
                RendererTrail[i].Clear();
            }
        }

        for (int i = 0; i < RendererLine.Count; ++i)
        {
            if (RendererLine[i] != null)
            {
                RendererLine[i].positionCount = 0;
            }
        }
    }

    /// <summary>
    /// A null transform is ignored, and the root itself is examined before its children.
    /// </summary>
    void SearchComponent(Transform transform)
    {
        if( transform == null)
        {
            return;
        }
        FindTailComponent(transform);
        
        foreach (Transform child in transform)
        {
            SearchComponent(child);
        }
    }

    /// <summary>
    /// A transform holding a TrailRenderer is checked for nothing else. A LineRenderer on the same
    /// object is collected only when no trail renderer is present.
    /// </summary>
    void FindTailComponent(Transform transform)
    {
        TrailRenderer compTrail = transform.GetComponent<TrailRenderer>();
        if (compTrail)
        {
            AddComp(compTrail, null);
        }
        else
        {
            LineRenderer compLine = transform.GetComponent<LineRenderer>();
            if( compLine)
            {
                AddComp(null, compLine);
            }
        }
    }
}
