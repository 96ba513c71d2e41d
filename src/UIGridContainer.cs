/*
 * Lays out container items in a GridLayoutGroup and scrolls row by row. RebuildSlideArea fixes
 * either the row count or the column count from the configuration, and CaculateViewParameterS
 * sizes the viewport to the visible cells. ResetLayoutParameterS derives the column count that
 * SlideContainer uses to map an item index to a row. Navigation between cells wraps: top and
 * bottom to the same column, and left and right along list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGridContainer<T> : UIContainer<T> where T : UIContainer<T>.UIGridItem, new()
{
  private GridLayoutGroup m_GridLayout;
  private int m_ColumnCount;

  /// <summary>
  /// Returns null when no prefab is given; otherwise the instance is parented under appendRoot and
  /// initialized at once.
  /// </summary>
  public static UIGridContainer<T> CreateGridContainer(GameObject prefabContainer, Transform appendRoot, UIContainerInitializeVo.GridContainerVo initVo)
  {
    UIGridContainer<T> uiGridContainer = (UIGridContainer<T>) null;
    if ((Object) prefabContainer != (Object) null)
    {
      GameObject gameObject = Object.Instantiate<GameObject>(prefabContainer);
      gameObject.transform.SetParent(appendRoot);
      uiGridContainer = new UIGridContainer<T>();
      uiGridContainer.Initialize(gameObject.transform, (UIContainerInitializeVo.InitializeVo) initVo);
    }
    return uiGridContainer;
  }

  /// <summary>
  /// Uses the GridLayoutGroup already on Content, or adds one.
  /// </summary>
  protected override void FindLayoutComponent(Transform transform)
  {
    this.m_GridLayout = TransformExtend.FindComponentAtPath<GridLayoutGroup>(transform, "Viewport/Content");
    if (!((Object) this.m_GridLayout == (Object) null))
      return;
    this.m_GridLayout = ((Component) transform.Find("Viewport/Content")).gameObject.AddComponent<GridLayoutGroup>();
  }

  protected override void RebuildSlideArea()
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    this.m_GridLayout.cellSize = initializeVo.CellSize;
    this.m_GridLayout.spacing = initializeVo.Space;
    // A horizontally extending grid keeps VisibleRow rows and grows in columns; a vertical one
    // keeps VisibleColumn columns and grows in rows.
    switch (initializeVo.DirectionExtend)
    {
      case GridLayoutGroup.Axis.Horizontal:
        this.m_GridLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        this.m_GridLayout.constraintCount = initializeVo.VisibleRow;
        break;
      case GridLayoutGroup.Axis.Vertical:
        this.m_GridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        this.m_GridLayout.constraintCount = initializeVo.VisibleColumn;
        break;
    }
  }

  protected override void CaculateViewParameterS()
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    // Viewport size is cells plus the gaps between them; for example, cell 100×50, 3 columns, 4
    // rows and space 10×5 give 300+20 by 200+15, or 320×215.
    Vector2 vector2_1 = new Vector2(initializeVo.CellSize.x * (float) initializeVo.VisibleColumn, initializeVo.CellSize.y * (float) initializeVo.VisibleRow);
    Vector2 vector2_2 = new Vector2((float) ((double) (initializeVo.VisibleColumn - 1) * (double) initializeVo.Space.x), (float) ((double) (initializeVo.VisibleRow - 1) * (double) initializeVo.Space.y));
    this.m_rTransMask.sizeDelta = vector2_1 + vector2_2;
    this.m_rTransRoot.sizeDelta = vector2_1 + vector2_2;
    Vector3 vector3 = Vector3.zero;
    this.m_rTransMask.anchoredPosition3D = vector3;
    this.m_rTransRoot.anchoredPosition3D = vector3;
  }

  protected override void ReBulidNavigation(List<T> createItemS)
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    // In a horizontal grid the column count follows the item count: 7 items in 3 rows gives 3
    // columns.
    int columnCount = initializeVo.DirectionExtend == GridLayoutGroup.Axis.Horizontal ? Mathf.CeilToInt((float) createItemS.Count / (float) initializeVo.VisibleRow) : initializeVo.VisibleColumn;
    for (int index1 = 0; index1 < createItemS.Count; ++index1)
    {
      int index2 = index1 - columnCount;
      // Same column in the last full-grid row: with 7 items and 3 columns, rows round up to 9
      // slots, so item 0 gets 9−3+0=6; items 1 and 2 get 7 and 8, which are past the end and fall
      // back to the last item.
      int index3 = Mathf.CeilToInt((float) createItemS.Count / (float) columnCount) * columnCount - (columnCount - index1);
      T top = index2 >= 0 ? createItemS[index2] : (index3 >= createItemS.Count || index3 < 0 ? createItemS[createItemS.Count - 1] : createItemS[index3]);
      int index4 = index1 + columnCount;
      int index5 = index1 % columnCount;
      // Moving down past the last row wraps to the same column in the first row: with 7 items and
      // 3 columns, item 5 goes to 5%3=2.
      T bottom = index4 < createItemS.Count ? createItemS[index4] : (index5 >= createItemS.Count || index5 < 0 ? default (T) : createItemS[index5]);
      // Left and right use the previous and next list index passed through XMath.RepeatScalar over
      // 0 to Count, then bounds-checked.
      int index6 = (int) XMath.RepeatScalar((float) (index1 - 1), 0.0f, (float) createItemS.Count);
      T left = index6 >= 0 ? createItemS[index6] : default (T);
      int index7 = (int) XMath.RepeatScalar((float) (index1 + 1), 0.0f, (float) createItemS.Count);
      T right = index7 < createItemS.Count ? createItemS[index7] : default (T);
      createItemS[index1].SetNavigation((UIContainer<T>.UIGridItem) top, (UIContainer<T>.UIGridItem) bottom, (UIContainer<T>.UIGridItem) left, (UIContainer<T>.UIGridItem) right);
    }
  }

  protected override void ResetLayoutParameterS()
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    switch (initializeVo.DirectionExtend)
    {
      case GridLayoutGroup.Axis.Horizontal:
        // A ceiling division: 7 items over 3 visible rows gives 2 plus 1 for the remainder, so 3
        // columns.
        this.m_ColumnCount = Mathf.FloorToInt((float) (this.m_ValidItemS.Count / initializeVo.VisibleRow)) + (this.m_ValidItemS.Count % initializeVo.VisibleRow > 0 ? 1 : 0);
        break;
      case GridLayoutGroup.Axis.Vertical:
        this.m_ColumnCount = initializeVo.VisibleColumn;
        break;
    }
  }

  /// <summary>
  /// Skipped while the mouse cursor is visible, so only non-pointer selection scrolls the grid.
  /// </summary>
  protected override void SlideContainer(int itemIndex)
  {
    if (Cursor.visible)
      return;
    // Gives the 1-based row: index 0 gives 0+1=1, index 2 of 3 columns gives 1+0=1, and index 3
    // gives 1+1=2.
    int row = Mathf.CeilToInt((float) itemIndex / (float) this.m_ColumnCount) + (itemIndex % this.m_ColumnCount != 0 ? 0 : 1);
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    SlideVerticalDirection slideVertical = SlideVerticalDirection.None;
    int num1 = Mathf.CeilToInt((float) this.m_ValidItemS.Count / (float) this.m_ColumnCount);
    int num2 = num1 - (this.m_TopRow + initializeVo.VisibleRow - 1);
    // Selecting at or above the top visible row moves the top to one row above it, clamped at row
    // 1, so a row of context stays visible.
    if (row < this.m_TopRow + 1)
    {
      this.m_TopRow = Mathf.Max(1, --row);
      slideVertical = SlideVerticalDirection.Up;
    }
    else if (row > this.m_TopRow + initializeVo.VisibleRow - 2 && num2 > 0)
    {
      // Reaching the second-to-last visible row scrolls down while rows remain hidden below. For
      // example, with 4 visible rows, top 1 and 10 rows in all, selecting row 4 gives min(7, 2)=2.
      this.m_TopRow = Mathf.Min(num1 - initializeVo.VisibleRow + 1, row - (initializeVo.VisibleRow - 2));
      slideVertical = SlideVerticalDirection.Down;
    }
    this.SlideFollowDirection(slideVertical, SlideHorizontalDirection.None);
  }

  /// <summary>
  /// With neither direction set the target is left as it is. The scroll rect's height, when one is
  /// set, is taken off the content height to cap how far down the target may go.
  /// </summary>
  private void SlideFollowDirection(SlideVerticalDirection slideVertical, SlideHorizontalDirection slideHorizontal)
  {
    float maxHeight = this.m_rTransCont.sizeDelta.y;
    if ((bool) ((Object) this._scrollTransform))
      maxHeight = Mathf.Max(0.0f, maxHeight - this._scrollTransform.sizeDelta.y);
    UIContainerInitializeVo.GridContainerVo initializeVo = (UIContainerInitializeVo.GridContainerVo) this.initializeVo;
    if (slideVertical == SlideVerticalDirection.Up || slideVertical == SlideVerticalDirection.Down)
    {
      // Example: top row 3, cell height 50 and spacing 5 give an offset of 2×55=110 above the rest
      // point, capped at maxHeight.
      Vector3? target = new Vector3?(this.m_LastContentPoint + Vector3.up * (float) (((double) this.m_TopRow - 1.0) * ((double) initializeVo.CellSize.y + (double) initializeVo.Space.y)));
      target = new Vector3?(new Vector3(target.Value.x, Mathf.Min(target.Value.y, maxHeight), target.Value.z));
      this.m_SlideTargetPoint = target;
    }
    else
    {
      if (slideHorizontal != SlideHorizontalDirection.Left && slideHorizontal != SlideHorizontalDirection.Right)
        return;
      Vector3? target = new Vector3?(this.m_LastContentPoint + Vector3.left * (float) (((double) this.m_LeftColumn - 1.0) * ((double) initializeVo.CellSize.x + (double) initializeVo.Space.x)));
      target = new Vector3?(new Vector3(target.Value.x, Mathf.Min(target.Value.y, maxHeight), target.Value.z));
      this.m_SlideTargetPoint = target;
    }
  }
}
