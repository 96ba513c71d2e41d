/*
 * Instance execution kinds: None (0), Revert (1) or Dodge (2).
 */
using UnityEngine;

public enum EInstanceExeType 
{ 
    None,
    Revert,
    Dodge
}
