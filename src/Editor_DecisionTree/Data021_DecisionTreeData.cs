/*
 * Defines the serializable data of an editable decision tree: a blackboard of named, typed
 * parameters and a recursive node type whose child lists form the tree. Parameters live in a list
 * searched by name, so every typed getter and setter goes through GetParam. Each one succeeds only
 * when the stored ParamType matches the requested type. Int and float values share one float
 * field, while bool values use their own field. The implicit bool operators let null checks read
 * as plain conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Editor_DecisionTree
{
    [Serializable]
    public class BlackBoardParam : JsonDataItem
    {
        public string ParamName;
        public EParamType ParamType;
        public float ValueParam;
        public bool BoolParam;
        public Vector2 Vector2Param;

        /// <summary>
        /// Converts to true for any non-null instance. This is what lets the blackboard write
        /// if(bbParam) and return a found parameter directly as a bool.
        /// </summary>
        public static implicit operator bool(BlackBoardParam v)
        {
            return v != null;
        }
    }

    [Serializable]
    public class BlackBoard : JsonDataItem
    {
        [SerializeField]
        string[] _paramNames;
        /// <summary>
        /// Filled on the first read only when the field is null. A non-null array is returned
        /// unchanged, whatever it holds.
        /// </summary>
        public string[] ParamNames
        {
            get
            {
                if(_paramNames == null)
                {
                    RefreshParamNameArray();
                }
                return _paramNames;
            }
        }

        [SerializeField]
        public List<BlackBoardParam> Parameters = new List<BlackBoardParam>();

        /// <summary>
        /// Replaces the array with a fixed set of 14 names and discards any earlier contents. The
        /// names do not depend on Parameters.
        /// </summary>
        public void RefreshParamNameArray()
        {
            _paramNames = new string[14];
            _paramNames[0] = "HasTarget";
            _paramNames[1] = "ForbidenDecision";
            _paramNames[2] = "position";
            _paramNames[3] = "HP";
            _paramNames[4] = "HPPercent";
            _paramNames[5] = "skillCooled01";
            _paramNames[6] = "skillCooled02";
            _paramNames[7] = "skillCooled03";
            _paramNames[8] = "underAttacking";
            _paramNames[9] = "targetPosition";
            _paramNames[10] = "targetHP";
            _paramNames[11] = "targetHPPercent";
            _paramNames[12] = "shieldValid";
            _paramNames[13] = "HoriPos";
        }

        /// <summary>
        /// Adds a parameter only when no parameter of that name exists, so names stay unique and
        /// GetParam's first match is the only match. The new parameter's value fields start at
        /// their defaults.
        /// </summary>
        public void AddParam(string paramName, EParamType paramType, bool refreshParamNameArray = true)
        {
            if(!HasParam(paramName))
            {
                BlackBoardParam bbParam = new BlackBoardParam();
                bbParam.ParamName = paramName;
                bbParam.ParamType = paramType;
                Parameters.Add(bbParam);
            }
        }

        /// <summary>
        /// Returns true when a parameter of that name was found and removed, and false otherwise.
        /// </summary>
        public bool RemoveParam(string paramName, bool refreshParamNameArray = true)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if(bbParam)
            {
                Parameters.Remove(bbParam);
            }

            return bbParam;
        }

        /// <summary>
        /// The int is stored in the shared float field. A parameter whose type is not Int is left
        /// untouched, and the call reports false.
        /// </summary>
        public bool SetInt(string paramName, int value)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if( bbParam && bbParam.ParamType == EParamType.Int)
            {
                bbParam.ValueParam = value;

                return true;
            }
            return false;
        }

        public bool SetFloat(string paramName, float value)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if (bbParam && bbParam.ParamType == EParamType.Float)
            {
                bbParam.ValueParam = value;
                return true;
            }
            return false;
        }

        public bool SetBool(string paramName, bool value)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if (bbParam && bbParam.ParamType == EParamType.Bool)
            {
                bbParam.BoolParam = value;
                return true;
            }
            return false;
        }

        public bool HasParam(string paramName)
        {
            return GetParam(paramName);
        }

        /// <summary>
        /// List.Find returns the first parameter whose name matches, or null when none does, so
        /// every caller checks the result before using it.
        /// </summary>
        public BlackBoardParam GetParam(string paramName)
        {
            return Parameters.Find((BlackBoardParam a) => { return a.ParamName == paramName; });
        }

        /// <summary>
        /// Returns null both for an unknown name and for a type mismatch. The cast truncates toward
        /// zero, so a stored 7.9 comes back as 7, while values written through SetInt come back
        /// exactly.
        /// </summary>
        public int? GetInt(string paramName)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if ( bbParam && bbParam.ParamType == EParamType.Int)
            {
                return (int)bbParam.ValueParam;
            }
            return null;
        }

        public float? GetFloat(string paramName)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if (bbParam && bbParam.ParamType == EParamType.Float)
            {
                return bbParam.ValueParam;
            }
            else
            {
                return null;
            }
        }

        public bool? GetBool(string paramName)
        {
            BlackBoardParam bbParam = GetParam(paramName);
            if (bbParam && bbParam.ParamType == EParamType.Bool)
            {
                return bbParam.BoolParam;
            }
            else
            {
                return null;
            }
        }
    }

    // 节点数据
    [Serializable]
    public class DTNodeData : JsonDataItem
    {
        /// <summary>
        /// The comments below show which fields serve action nodes and which serve condition nodes.
        /// Children are held in ChildrenNodes, so a whole tree serializes through its root node.
        /// </summary>
        public ENodeType NodeType;

        // Action
        public EDecisionCode DecisionCode;

        // Condition
        public EConditionType ConditionType;
        public EDecorateType DecorateType;
        public EProbeType ProbeType;

        public int CheckParamIndex;

        public float ValueParam;

        public bool BoolParam;

        public ECompMode CompareMode;

        public bool Enable = true;

        [SerializeField]
        public List<DTNodeData> ChildrenNodes = new List<DTNodeData>();

        public string Descrition = string.Empty;
        public string TextParam = string.Empty;

        public float Chance = 1.0f;

        public static implicit operator bool(DTNodeData v)
        {
            return v != null;
        }

        public void AddChild(DTNodeData node)
        {
            ChildrenNodes.Add(node);
        }

        public void RemoveChild(DTNodeData node)
        {
            ChildrenNodes.Remove(node);
        }

        /// <summary>
        /// RemoveAt throws ArgumentOutOfRangeException for an index outside 0..Count-1. The
        /// overload taking a node does nothing when the node is absent.
        /// </summary>
        public void RemoveChild(int index)
        {
            ChildrenNodes.RemoveAt(index);
        }
    }
}
