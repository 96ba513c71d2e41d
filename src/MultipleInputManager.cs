/*
 * Turns on multiple input support when the manager singleton's initialisation runs.
 */
using UnityEngine;

public class MultipleInputManager : ManagerSingleton<MultipleInputManager>
{
    public bool SupportMultipleInput;

    protected override bool InitExecute()
    {
        SupportMultipleInput = true;

        return true;
    }
}
