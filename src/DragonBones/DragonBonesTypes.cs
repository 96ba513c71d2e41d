/*
 * Shared DragonBones enums, a mesh-combining record, an animatable contract driven by passed time,
 * and a generic listener delegate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public enum ActionType
    {
        Play = 0,
        Frame = 10,
        Sound = 11
    }

    public enum AnimationFadeOutMode
    {
        None,
        SameLayer,
        SameGroup,
        SameLayerAndGroup,
        All,
        Single
    }

    /// <summary>
    /// None is -1, so a default-initialized value is Armature (0), not None. BoundingBoxType and
    /// DisplayType follow the same pattern.
    /// </summary>
    public enum ArmatureType
    {
        None = -1,
        Armature = 0,
        MovieClip = 1,
        Stage = 2
    }

    public enum BoundingBoxType
    {
        None = -1,
        Rectangle = 0,
        Ellipse = 1,
        Polygon = 2
    }

    public enum DisplayType
    {
        None = -1,
        Image = 0,
        Armature = 1,
        Mesh = 2,
        BoundingBox = 3,
        Path = 4
    }

    public enum OffsetMode
    {
        None,
        Additive,
        Override
    }

    /// <summary>
    /// Bit flags: each side owns its own bit, so codes combine with OR, e.g. Left | Top = 5, and
    /// InSide (0) means no bit is set.
    /// </summary>
    internal enum OutCode
    {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }

    public enum SortingMode
    {
        SortByZ,
        SortByOrder
    }

    internal enum TweenState
    {
        None,
        Once,
        Always
    }

    public enum TweenType
    {
        None,
        Line,
        Curve,
        QuadIn,
        QuadOut,
        QuadInOut
    }

    /// <summary>
    /// Being a struct, a default instance holds null lists until they are assigned.
    /// </summary>
    public struct CombineMeshInfo
    {
        public UnitySlot proxySlot;
        public List<CombineInstance> combines;
        public List<UnitySlot> slots;
    }

    public interface IAnimatable
    {
        void AdvanceTime(float passedTime);
        WorldClock clock { get; set; }
    }

    public delegate void ListenerDelegate<T>(string type, T eventObject);
}
