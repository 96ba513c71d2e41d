/*
 * Stacks container items in a VerticalLayoutGroup, one item per row, and scrolls to keep the
 * selected item in view. Navigation in every direction goes to the previous or next item.
 * SlideContainer treats an item's index plus one as its row, then sets a content target that
 * OnUpdate in the base class eases toward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIVerticalContainer<T> : UIContainer<T> where T : UIContainer<T>.UIGridItem, new()
{
  private VerticalLayoutGroup m_VerticalLayout;

  /// <summary>
  /// Returns null when no prefab is given; otherwise it instantiates the prefab, parents it under
  /// appendRoot and initializes it.
  /// </summary>
  public static UIVerticalContainer<T> CreateGridContainer(GameObject prefabContainer, Transform appendRoot, UIContainerInitializeVo.VeriticalContainerVo initVo)
  {
    UIVerticalContainer<T> uiVerticalContainer = (UIVerticalContainer<T>) null;
    if ((Object) prefabContainer != (Object) null)
    {
      GameObject gameObject = Object.Instantiate<GameObject>(prefabContainer);
      gameObject.transform.SetParent(appendRoot);
      uiVerticalContainer = new UIVerticalContainer<T>();
      uiVerticalContainer.Initialize(gameObject.transform, (UIContainerInitializeVo.InitializeVo) initVo);
    }
    return uiVerticalContainer;
  }

  protected override void CaculateViewParameterS()
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.VeriticalContainerVo initializeVo = (UIContainerInitializeVo.VeriticalContainerVo) this.initializeVo;
    // The width is one cell; the height is the visible rows plus the gaps. For example, cell
    // 200×40, 5 rows and spacing 4 give 200 by 200+16, or 200×216.
    Vector2 vector2_1 = new Vector2(initializeVo.CellSize.x, initializeVo.CellSize.y * (float) initializeVo.VisibleRow);
    Vector2 vector2_2 = Vector2.up * (float) ((double) (initializeVo.VisibleRow - 1) * (double) initializeVo.Space);
    this.m_rTransMask.sizeDelta = vector2_1 + vector2_2;
    this.m_rTransRoot.sizeDelta = vector2_1 + vector2_2;
    Vector3 vector3 = Vector3.zero;
    this.m_rTransMask.anchoredPosition3D = vector3;
    this.m_rTransRoot.anchoredPosition3D = vector3;
  }

  protected override void FindLayoutComponent(Transform transform)
  {
    this.m_VerticalLayout = TransformExtend.FindComponentAtPath<VerticalLayoutGroup>(transform, "Viewport/Content");
    if (!((Object) this.m_VerticalLayout == (Object) null))
      return;
    this.m_VerticalLayout = ((Component) transform.Find("Viewport/Content")).gameObject.AddComponent<VerticalLayoutGroup>();
  }

  protected override void RebuildSlideArea()
  {
    if (!this.m_bInitialize)
      return;
    UIContainerInitializeVo.VeriticalContainerVo initializeVo = (UIContainerInitializeVo.VeriticalContainerVo) this.initializeVo;
    this.m_VerticalLayout.spacing = initializeVo.Space;
    // Turning off child size control lets each item keep its own prefab size.
    this.m_VerticalLayout.childControlWidth = this.m_VerticalLayout.childControlHeight = false;
  }

  /// <summary>
  /// Up and left both point to the previous item, down and right to the next, each index passed
  /// through XMath.RepeatScalar over 0 to Count.
  /// </summary>
  protected override void ReBulidNavigation(List<T> m_ValidItemS)
  {
    if (!this.m_bInitialize)
      return;
    int num = 0;
    for (int index = 0; index < m_ValidItemS.Count; ++index)
    {
      num = (int) XMath.RepeatScalar((float) (index - 1), 0.0f, (float) m_ValidItemS.Count);
      T top = num >= 0 ? m_ValidItemS[num] : default (T);
      num = (int) XMath.RepeatScalar((float) (index + 1), 0.0f, (float) m_ValidItemS.Count);
      T bottom = num < m_ValidItemS.Count ? m_ValidItemS[num] : default (T);
      num = (int) XMath.RepeatScalar((float) (index - 1), 0.0f, (float) m_ValidItemS.Count);
      T left = num >= 0 ? m_ValidItemS[num] : default (T);
      num = (int) XMath.RepeatScalar((float) (index + 1), 0.0f, (float) m_ValidItemS.Count);
      T right = num < m_ValidItemS.Count ? m_ValidItemS[num] : default (T);
      m_ValidItemS[index].SetNavigation((UIContainer<T>.UIGridItem) top, (UIContainer<T>.UIGridItem) bottom, (UIContainer<T>.UIGridItem) left, (UIContainer<T>.UIGridItem) right);
    }
  }

  /// <summary>
  /// Nothing to recompute, since each item is its own row.
  /// </summary>
  protected override void ResetLayoutParameterS()
  {
  }

  protected override void SlideContainer(int itemIndex)
  {
    if (Cursor.visible)
      return;
    // The 1-based row is the item index plus one, and the total row count is the item count.
    int num1 = itemIndex + 1;
    UIContainerInitializeVo.VeriticalContainerVo initializeVo = (UIContainerInitializeVo.VeriticalContainerVo) this.initializeVo;
    SlideVerticalDirection slideVertical = SlideVerticalDirection.None;
    int num2 = this.m_ValidItemS.Count;
    int num3 = num2 - (this.m_TopRow + initializeVo.VisibleRow - 1);
    // Selecting at or above the top visible row moves the top up to leave one row above it, never
    // below row 1.
    if (num1 < this.m_TopRow + 1)
    {
      this.m_TopRow = Mathf.Max(1, --num1);
      slideVertical = SlideVerticalDirection.Up;
    }
    else if (num1 > this.m_TopRow + initializeVo.VisibleRow - 2 && num3 > 0)
    {
      // Example: 5 visible rows, top 1 and 12 items; selecting item 3 (row 4) gives 4 > 4 false,
      // so no scroll, while row 5 gives min(8, 2)=2.
      this.m_TopRow = Mathf.Min(num2 - initializeVo.VisibleRow + 1, num1 - (initializeVo.VisibleRow - 2));
      slideVertical = SlideVerticalDirection.Down;
    }
    this.SlideFollowDirection(slideVertical, SlideHorizontalDirection.None);
  }

  private void SlideFollowDirection(SlideVerticalDirection slideVertical, SlideHorizontalDirection slideHorizontal)
  {
    float maxHeight = this.m_rTransCont.sizeDelta.y;
    if ((bool) ((Object) this._scrollTransform))
      maxHeight = Mathf.Max(0.0f, maxHeight - this._scrollTransform.sizeDelta.y);
    UIContainerInitializeVo.VeriticalContainerVo initializeVo = (UIContainerInitializeVo.VeriticalContainerVo) this.initializeVo;
    // Only a vertical slide changes the target; with None, any slide already in progress
    // continues.
    if (slideVertical != SlideVerticalDirection.Up && slideVertical != SlideVerticalDirection.Down)
      return;
    Vector3? target = new Vector3?(this.m_LastContentPoint + Vector3.up * (float) (((double) this.m_TopRow - 1.0) * ((double) initializeVo.CellSize.y + (double) initializeVo.Space)));
    target = new Vector3?(new Vector3(target.Value.x, Mathf.Min(target.Value.y, maxHeight), target.Value.z));
    this.m_SlideTargetPoint = target;
  }
}
