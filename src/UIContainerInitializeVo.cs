/*
 * Groups serializable layout settings for grid, vertical and horizontal containers, all derived
 * from the empty InitializeVo base.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class UIContainerInitializeVo
{
    public class InitializeVo
    {
    }

    [System.Serializable]
    public class GridContainerVo : InitializeVo
    {
        public Vector2 CellSize;

        public int VisibleRow;

        public int VisibleColumn;

        public GridLayoutGroup.Axis DirectionExtend;

        public Vector2 Space;
    }

    [System.Serializable]
    public class VeriticalContainerVo : InitializeVo
    {
        /// <summary>
        /// Cell size defaults to zero and the visible count to one, so an unconfigured container
        /// lays out a single row or column.
        /// </summary>
        public Vector2 CellSize = Vector2.zero;

        public int VisibleRow = 1;

        public float Space;
    }

    [System.Serializable]
    public class HorizontalContainerVo : InitializeVo
    {
        public Vector2 CellSize = Vector2.zero;

        public int VisibleColumn = 1;

        public float Space;
    }
}
