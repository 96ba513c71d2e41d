/*
 * A tip window that adds nothing to the CustomTipWindow it extends.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntercationTipWindow :CustomTipWindow
{
}
