/*
 * An empty MonoBehaviour component with no fields or methods.
 */
using Spine.Unity;
using UnityEngine;

public class SpineAnimUpdateLOD : MonoBehaviour
{
   
}
