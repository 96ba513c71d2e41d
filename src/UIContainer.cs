/*
 * Manages a scrollable list of pooled UI items inside a "Viewport/Content" hierarchy, and handles
 * item selection, keyboard/gamepad navigation and smooth scrolling to the selected item.
 * Initialize wires the view once and hooks OnUpdate to a per-frame component.
 * RecycleAndCreateItemS then fills the list, reusing pooled items before instantiating new ones.
 * Each item's button reports select and click back to the container, which raises its own events
 * and asks the subclass's SlideContainer for a new content target. OnUpdate eases the content
 * toward that target until it is within 0.2 units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract partial class UIContainer<T> where T : UIContainer<T>.UIGridItem, new()
{
  protected RectTransform m_rTransRoot;
  /// <summary>
  /// Every item ever created, in creation order; it only grows, and items beyond the requested
  /// count are hidden rather than destroyed.
  /// </summary>
  protected List<T> m_GridItemS = new List<T>();
  /// <summary>
  /// The items in use after the last RecycleAndCreateItemS; always a prefix of m_GridItemS, so an
  /// item's itemIndex equals its position here.
  /// </summary>
  protected List<T> m_ValidItemS = new List<T>();
  private T m_SelectItem;
  private Transform m_Transform;
  protected UIContainerInitializeVo.InitializeVo initializeVo;
  protected bool m_bInitialize;
  private Button m_InValidButton;
  protected RectTransform m_rTransMask;
  protected RectMask2D _maskComponent;
  protected RectTransform m_rTransCont;
  protected RectTransform _scrollTransform;
  /// <summary>
  /// Where OnUpdate is easing the content to; null means no slide is in progress.
  /// </summary>
  protected Vector3? m_SlideTargetPoint;
  /// <summary>
  /// Rest position of the content, read once at initialization; scroll targets are offsets from it
  /// and ResetContainer snaps back to it.
  /// </summary>
  protected Vector3 m_LastContentPoint = Vector3.zero;
  /// <summary>
  /// 1-based index of the first row shown in the viewport, moved by subclasses in SlideContainer.
  /// </summary>
  protected int m_TopRow = 1;
  protected int m_LeftColumn = 1;
  /// <summary>
  /// Multiplied by unscaled frame time to give the lerp fraction, so 20 at 60 fps moves about a
  /// third of the remaining distance each frame.
  /// </summary>
  private float m_SlideSpeed = 20f;

  private event UIContainer<T>.SelectItemHandler ClickItemEvent;

  private event UIContainer<T>.SelectItemHandler SelectItemEvent;

  private event UIContainer<T>.SelectItemHandler UpdateSelectEvent;

  public List<T> GridItemS
  {
    get
    {
      return this.m_ValidItemS;
    }
  }

  public T SelectItem
  {
    get
    {
      return this.m_SelectItem;
    }
  }

  /// <summary>
  /// Removing before adding means registering the same delegate twice still leaves a single
  /// subscription; the other two Add methods do the same.
  /// </summary>
  public void AddClickItemAct(UIContainer<T>.SelectItemHandler act)
  {
    this.ClickItemEvent -= act;
    this.ClickItemEvent += act;
  }

  public void AddSelectItemAct(UIContainer<T>.SelectItemHandler act)
  {
    this.SelectItemEvent -= act;
    this.SelectItemEvent += act;
  }

  public void AddUpdateItemAct(UIContainer<T>.SelectItemHandler act)
  {
    this.UpdateSelectEvent -= act;
    this.UpdateSelectEvent += act;
  }

  /// <summary>
  /// Creates a hidden button, scaled to zero and parented under the container, on first use, then
  /// selects it so no list item keeps the selection.
  /// </summary>
  public void DisenableSelecte()
  {
    if ((Object) this.m_InValidButton == (Object) null)
    {
      this.m_InValidButton = new GameObject().AddComponent<Button>();
      this.m_InValidButton.transform.parent = this.m_Transform;
      this.m_InValidButton.transform.localScale = Vector3.zero;
    }
    if (!((Object) this.m_InValidButton != (Object) null))
      return;
    ((Selectable) this.m_InValidButton).Select();
  }

  protected abstract void FindLayoutComponent(Transform transform);

  /// <summary>
  /// The UIGridContainerUpdate component added here drives OnUpdate every frame; the
  /// remove-then-add keeps one subscription on it.
  /// </summary>
  protected void Initialize(Transform selfTransform, UIContainerInitializeVo.InitializeVo initVo)
  {
    this.m_Transform = selfTransform;
    this.initializeVo = initVo;
    TransformExtend.ResetLocalPropertyS(this.m_Transform);
    this.InitializeView();
    UIGridContainerUpdate gridContainerUpdate = ((Component) this.m_Transform).gameObject.AddComponent<UIGridContainerUpdate>();
    gridContainerUpdate.OnUpdate -= new System.Action(this.OnUpdate);
    gridContainerUpdate.OnUpdate += new System.Action(this.OnUpdate);
  }

  private void InitializeView()
  {
    // InitializeView runs at most once; the flag is set before the subclass hooks run because each
    // override returns early while it is false.
    if (this.m_bInitialize)
      return;
    this.m_bInitialize = true;
    this.m_rTransRoot = ((Component) this.m_Transform).GetComponent<RectTransform>();
    this.InitializeSlideView();
    this.InitializeSlideData();
    this.RebuildSlideArea();
    this.CaculateViewParameterS();
  }

  public RectTransform TransformMask
  {
    get
    {
      return this.m_rTransMask;
    }
  }

  public RectTransform TransformContent
  {
    get
    {
      return this.m_rTransCont;
    }
  }

  private void InitializeSlideView()
  {
    this.m_rTransMask = TransformExtend.FindComponentAtPath<RectTransform>(this.m_Transform, "Viewport");
    this.m_rTransCont = TransformExtend.FindComponentAtPath<RectTransform>(this.m_Transform, "Viewport/Content");
    this._maskComponent = TransformExtend.FindComponentAtPath<RectMask2D>(this.m_Transform, "Viewport");
    this.FindLayoutComponent(this.m_Transform);
  }

  protected abstract void RebuildSlideArea();

  /// <summary>
  /// The content's starting local position becomes both the rest point and the first slide target.
  /// </summary>
  private void InitializeSlideData()
  {
    this.m_LastContentPoint = this.m_rTransCont.localPosition;
    this.m_SlideTargetPoint = new Vector3?(this.m_LastContentPoint);
  }

  protected abstract void CaculateViewParameterS();

  public void SetScrollRect(RectTransform rectTransform)
  {
    this._scrollTransform = rectTransform;
  }

  public void SetActiveMask(bool enable)
  {
    if (!((Object) this._maskComponent != (Object) null))
      return;
    ((Behaviour) this._maskComponent).enabled = enable;
  }

  /// <summary>
  /// Only scrolls so the item would be in view; it does not select the item, and indexes at or
  /// beyond the item count are ignored.
  /// </summary>
  public void ForceSelecte(int itemIndex)
  {
    if (this.m_ValidItemS.Count <= itemIndex)
      return;
    this.SlideContainer(itemIndex);
  }

  /// <summary>
  /// Like ForceSelecte but jumps the content straight to the target instead of easing; if
  /// SlideContainer left no target, nothing moves.
  /// </summary>
  public void FlashSelect(int itemIndex)
  {
    if (this.m_ValidItemS.Count <= itemIndex)
      return;
    this.SlideContainer(itemIndex);
    Vector3? slideTargetPoint = this.m_SlideTargetPoint;
    if (!slideTargetPoint.HasValue)
      return;
    this.m_rTransCont.localPosition = this.m_SlideTargetPoint.Value;
  }

  /// <summary>
  /// Scrolls as if relativeIndex were selected, jumps there, then selects targetIndex; if no slide
  /// target exists it returns before selecting anything.
  /// </summary>
  public void RelativeSelect(int relativeIndex, int targetIndex)
  {
    this.SlideContainer(relativeIndex);
    Vector3? slideTargetPoint = this.m_SlideTargetPoint;
    if (!slideTargetPoint.HasValue)
      return;
    this.m_rTransCont.localPosition = this.m_SlideTargetPoint.Value;
    if (this.m_ValidItemS.Count <= targetIndex)
      return;
    this.m_ValidItemS[targetIndex].Select();
  }

  /// <summary>
  /// Order matters: the container is reset, items are gathered, layout values are recomputed from
  /// the new count, and only then is navigation built. Passing autoNavigation true skips the
  /// explicit navigation.
  /// </summary>
  public List<T> RecycleAndCreateItemS(GameObject itemObj, int Count, bool autoNavigation = false)
  {
    this.ResetContainer();
    this.GetValidItemS(itemObj, Count);
    this.ResetLayoutParameterS();
    if (!autoNavigation)
      this.ReBulidNavigation(this.m_ValidItemS);
    return this.m_ValidItemS;
  }

  protected abstract void ResetLayoutParameterS();

  /// <summary>
  /// Clears the selection and list and returns the scroll state to row 1 and the rest position, so
  /// a new list always starts at its top.
  /// </summary>
  private void ResetContainer()
  {
    this.m_SelectItem = default (T);
    this.m_ValidItemS.Clear();
    this.m_TopRow = this.m_LeftColumn = 1;
    this.m_rTransCont.localPosition = this.m_LastContentPoint;
    Vector3? nullable = new Vector3?(this.m_LastContentPoint);
    this.m_SlideTargetPoint = nullable;
  }

  /// <summary>
  /// Example: pool of 5 and Count 3 shows items 0–2 and recycles 3–4; pool of 2 and Count 5 shows
  /// both and then instantiates 3 more.
  /// </summary>
  private void GetValidItemS(GameObject itemObj, int Count)
  {
    for (int index = 0; index < this.m_GridItemS.Count; ++index)
    {
      if (this.m_ValidItemS.Count < Count)
      {
        this.m_GridItemS[index].Show();
        this.m_ValidItemS.Add(this.m_GridItemS[index]);
      }
      else
        this.m_GridItemS[index].Recycle();
    }
    for (int index = Count - this.m_ValidItemS.Count; index > 0; --index)
      this.m_ValidItemS.Add(this.AddGridItem(itemObj));
  }

  private T AddGridItem(GameObject itemObj)
  {
    GameObject gameObject = Object.Instantiate<GameObject>(itemObj);
    T gridItem = new T();
    // The pool size before appending is the new item's index, matching its position in both lists.
    gridItem.Initialize(gameObject.transform, this.m_GridItemS.Count);
    this.AppendChild(gameObject.transform, gridItem);
    return gridItem;
  }

  private void AppendChild(Transform childTrans, T gridItem)
  {
    if ((Object) this.m_rTransCont != (Object) null)
    {
      childTrans.SetParent((Transform) this.m_rTransCont);
      TransformExtend.ResetLocalPropertyS(childTrans);
    }
    if (gridItem == null)
      return;
    gridItem.Show();
    this.m_GridItemS.Add(gridItem);
    // Removing first prevents double callbacks if the same item were appended again.
    gridItem.onSelectCall -= new System.Action<UIContainer<T>.UIGridItem>(this.OnSelectItem);
    gridItem.onSelectCall += new System.Action<UIContainer<T>.UIGridItem>(this.OnSelectItem);
    gridItem.onClickCall -= new System.Action<UIContainer<T>.UIGridItem>(this.OnClickItem);
    gridItem.onClickCall += new System.Action<UIContainer<T>.UIGridItem>(this.OnClickItem);
  }

  private void OnClickItem(UIContainer<T>.UIGridItem clickItem)
  {
    if (this.ClickItemEvent == null)
      return;
    this.ClickItemEvent((T) clickItem);
  }

  /// <summary>
  /// Selection is stored before listeners run so they see it through SelectItem; the container then
  /// scrolls to keep the item visible.
  /// </summary>
  private void OnSelectItem(UIContainer<T>.UIGridItem selectItem)
  {
    this.m_SelectItem = (T) selectItem;
    if (this.SelectItemEvent != null)
      this.SelectItemEvent(this.m_SelectItem);
    this.SlideContainer(selectItem.itemIndex);
  }

  protected abstract void ReBulidNavigation(List<T> m_ValidItemS);

  protected abstract void SlideContainer(int itemIndex);

  /// <summary>
  /// Eases the content toward the slide target each frame using unscaled time, so the scroll still
  /// moves when the game's time scale is zero.
  /// </summary>
  public void OnUpdate()
  {
    if ((Object) this.m_rTransCont != (Object) null)
    {
      Vector3? slideTargetPoint = this.m_SlideTargetPoint;
      if (slideTargetPoint.HasValue)
      {
        this.m_rTransCont.localPosition = Vector3.Lerp(this.m_rTransCont.localPosition, this.m_SlideTargetPoint.Value, Time.unscaledDeltaTime * this.m_SlideSpeed);
        // The target is dropped once both x and y are within 0.2 units; the content is left there
        // rather than snapped exactly.
        if ((double) Mathf.Abs((this.m_SlideTargetPoint.Value - this.m_rTransCont.localPosition).y) < 0.200000002980232)
        {
          if ((double) Mathf.Abs((this.m_SlideTargetPoint.Value - this.m_rTransCont.localPosition).x) < 0.200000002980232)
            this.m_SlideTargetPoint = new Vector3?();
        }
      }
    }
    // While an item is selected, UpdateSelectEvent is raised every frame, not only when the
    // selection changes.
    if (this.m_SelectItem == null || this.UpdateSelectEvent == null)
      return;
    this.UpdateSelectEvent(this.m_SelectItem);
  }

  /// <summary>
  /// Wraps one instantiated item and its XButton, turns button select and click into onSelectCall
  /// and onClickCall, and tracks whether the item is in use.
  /// </summary>
  public class UIGridItem
  {
    public System.Action<UIContainer<T>.UIGridItem> onSelectCall;
    public System.Action<UIContainer<T>.UIGridItem> onClickCall;
    protected bool m_bUsed;

    public XButton ItemButton { get; private set; }

    public Transform m_Transform { get; private set; }

    public int itemIndex { get; private set; }

    public void Initialize(Transform itemTrans, int index)
    {
      this.m_bUsed = true;
      this.itemIndex = index;
      this.m_Transform = itemTrans;
      this.ItemButton = ((Component) this.m_Transform).GetComponent<XButton>();
      if ((Object) this.ItemButton != (Object) null)
      {
        this.ItemButton.AddOnSelectAct(new System.Action(this.SelecteCall));
        this.ItemButton.AddOnDeselectAct(new System.Action(this.OnDeseletectButton));
        ((UnityEvent) this.ItemButton.onClick).AddListener(new UnityAction(this.ClickButton));
      }
      ((Object) this.m_Transform).name += index;
      this.OnInitialize(this.m_Transform);
    }

    /// <summary>
    /// Explicit navigation; a null neighbour leaves that direction with no target.
    /// </summary>
    public void SetNavigation(UIContainer<T>.UIGridItem top, UIContainer<T>.UIGridItem bottom, UIContainer<T>.UIGridItem left, UIContainer<T>.UIGridItem right)
    {
      if (!((Object) this.ItemButton != (Object) null))
        return;
      ((Selectable) this.ItemButton).navigation = new Navigation()
      {
        mode = Navigation.Mode.Explicit,
        selectOnUp = (top != null ? (Selectable) top.ItemButton : (Selectable) null),
        selectOnDown = (bottom != null ? (Selectable) bottom.ItemButton : (Selectable) null),
        selectOnLeft = (left != null ? (Selectable) left.ItemButton : (Selectable) null),
        selectOnRight = (right != null ? (Selectable) right.ItemButton : (Selectable) null)
      };
    }

    private void ClickButton()
    {
      this.OnClickButton();
      if (this.onClickCall == null)
        return;
      this.onClickCall(this);
    }

    protected virtual void OnClickButton()
    {
    }

    protected virtual void OnDeseletectButton()
    {
    }

    protected virtual void OnSelecteButton()
    {
    }

    private void SelecteCall()
    {
      this.OnSelecteButton();
      if (this.onSelectCall == null)
        return;
      this.onSelectCall(this);
    }

    protected virtual void OnInitialize(Transform itemTrans)
    {
    }

    public virtual void Recycle()
    {
      this.m_bUsed = false;
      this.Hide();
    }

    /// <summary>
    /// Fails on recycled items or items without a button; otherwise it selects and highlights the
    /// button and runs the select callbacks directly.
    /// </summary>
    public bool Select()
    {
      if (!((Object) this.ItemButton != (Object) null) || !this.m_bUsed)
        return false;
      ((Selectable) this.ItemButton).Select();
      this.ItemButton.ForceHighlight();
      this.SelecteCall();
      return true;
    }

    private void Hide()
    {
      if (!((Object) this.m_Transform != (Object) null))
        return;
      ((Component) this.m_Transform).gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks the item as used only when it has a transform, which keeps Select working after a
    /// Recycle.
    /// </summary>
    public void Show()
    {
      if (!((Object) this.m_Transform != (Object) null))
        return;
      this.m_bUsed = true;
      ((Component) this.m_Transform).gameObject.SetActive(true);
    }
  }

  public delegate void SelectItemHandler(T item);
}
