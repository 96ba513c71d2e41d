/*
 * Unity slider that calls optional select and deselect callbacks after the standard selection
 * handling. Registering removes a delegate before adding it, so each one is held once and fires
 * once per event.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class USlider : UnityEngine.UI.Slider
{
    private Action _onSelect;
    private Action _onDeselect;

    public void AddOnSelectAct(Action act)
    {
        _onSelect -= act;
        _onSelect += act;
    }
    public void RemoveOnSelectAct(Action act)
    {
        _onSelect -= act;
    }
    public void AddOnDeselectAct(Action act)
    {
        _onDeselect -= act;
        _onDeselect += act;
    }
    public void RemoveOnDeselectAct(Action act)
    {
        _onDeselect -= act;
    }
    public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        base.OnSelect(eventData);

        // The callback runs only after the base has updated the selection state.
        if (_onSelect != null)
            _onSelect();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        if (_onDeselect != null)
            _onDeselect();
    }
}
