/*
 * Gives a scene object a port number, limited in the Inspector to 1 through 32.
 */
using System;
using UnityEngine;

public class TransferPort : MonoBehaviour
{
    [Range(1, 32)] public int PortId = 1;
}
