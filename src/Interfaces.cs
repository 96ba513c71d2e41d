/*
 * Small contracts for id and name access, configuration lookup, interactive objects,
 * multi-language registration, typed parameters and skill holders.
 */
using System;
using UnityEngine;

public interface IConfigureObj
{
    /// <summary>
    /// Two lookups, one by int id and one by string name, both returning a Configure.
    /// </summary>
    Configure Select(int id);
    Configure Select(string name);
}

public interface IHasId
{
    int Id { get; set; }
}

public interface IIdentified
{
    int GetId();
    void SetId(int newId);
}

public interface INamed
{
    string GetName();
    void SetName(string newName);
}

public interface IInteractive
{
    Vector3 InteractHintPosition { get; }
    Vector3 CenterPosition { get; }
    bool HidingHUD { get; }
    int GetHintDescriptionLId();
    bool CouldActive();
    void RegistInteraction();
    void UnregistInteraction();
    void StreightActive();
    void InitInteraction(Action onFinish);
    void Active();
    void HandleInputCommand(InputCommandState inCmdState);
    void ForceFinish();
}

public interface IMultipleLanguage
{
    void RegisterMultipleLanguage();
    void RemoveMultipleLanguage();
}

/// <summary>
/// GetValue&lt;T&gt; accepts only value types and returns a nullable T. SetValue takes another
/// IParameter and reports its outcome as a bool.
/// </summary>
public interface IParameter
{
    T? GetValue<T>() where T : struct;
    bool SetValue(IParameter param);
    bool IsParamType<T>();
    Type GetValueType();
}

public interface ISkillContainer
{
    Skill CurrentSkill { get; }
    string IconName { get; }
}
