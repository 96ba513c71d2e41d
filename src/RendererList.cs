/*
 * Holds a public, serialized list of Renderer references; no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class RendererList : MonoBehaviour
{
    public List<Renderer> Renderes;
}
