/*
 * Horizontal scrolling list built on the generic UIContainer. A factory clones a container prefab
 * under a root and initializes it with horizontal settings. The overrides size the mask and root
 * to the visible columns and ensure a HorizontalLayoutGroup on Viewport/Content. They also link
 * each item's navigation to its neighbours and compute a scroll target when focus moves past the
 * inner visible columns. Every override casts initializeVo to HorizontalContainerVo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 横向容器
/// </summary>
/// <typeparam name="T"></typeparam>
public class UIHorizontalContainer<T> : UIContainer<T> where T : UIContainer<T>.UIGridItem, new()
{
	#region Export
	/// <summary>
	/// Returns null when no prefab is given. Otherwise the cloned GameObject is parented to
	/// appendRoot, and the container itself is a plain object created with new, initialized on the
	/// clone's transform.
	/// </summary>
	public static UIHorizontalContainer<T> CreateGridContainer(GameObject prefabContainer, Transform appendRoot, UIContainerInitializeVo.HorizontalContainerVo initVo)
	{
		UIHorizontalContainer<T> target = null;
		if (prefabContainer != null)
		{
			GameObject goContainer = UnityEngine.Object.Instantiate<GameObject>(prefabContainer);
			goContainer.transform.SetParent(appendRoot);
			//实例化滑动列表
			target = new UIHorizontalContainer<T>();
			target.Initialize(goContainer.transform, initVo);
		}
		return target;
	}
	#endregion

	/// <summary>
	/// 水平布局组件;
	/// </summary>
	private HorizontalLayoutGroup _horizontalLayout;

	#region Override

	protected override void CaculateViewParameterS()
	{
		if (m_bInitialize == true)
		{
			UIContainerInitializeVo.HorizontalContainerVo para = (UIContainerInitializeVo.HorizontalContainerVo)initializeVo;
			// For example, CellSize (100, 50), VisibleColumn 4 and Space 10 give (400, 50) plus an
			// offset of (30, 0), so both the mask and the root become (430, 50).
			var maskSize_Origin = new Vector2(para.CellSize.x * para.VisibleColumn, para.CellSize.y);
			// The spacing offset is applied along Vector2.right, so it is added to the width.
			var offset = (para.VisibleColumn - 1) * para.Space * Vector2.right;
			m_rTransMask.sizeDelta = maskSize_Origin + offset;
			m_rTransRoot.sizeDelta = maskSize_Origin + offset;
			m_rTransMask.anchoredPosition3D = m_rTransRoot.anchoredPosition3D = Vector3.zero;
		}
	}

	protected override void FindLayoutComponent(Transform transform)
	{
		// When the content object has no HorizontalLayoutGroup, one is added, so _horizontalLayout
		// is set after this as long as Viewport/Content exists.
		_horizontalLayout = transform.FindComponentAtPath<HorizontalLayoutGroup>("Viewport/Content");
		if (_horizontalLayout == null)
		{
			_horizontalLayout = transform.Find("Viewport/Content").gameObject.AddComponent<HorizontalLayoutGroup>();
		}
	}

    protected override void RebuildSlideArea()
	{
		if (m_bInitialize == true)
		{
			UIContainerInitializeVo.HorizontalContainerVo para = (UIContainerInitializeVo.HorizontalContainerVo)initializeVo;
			// With child control off, the group positions the cells at the configured spacing but
			// leaves their sizes as they are.
			_horizontalLayout.spacing = para.Space;
			_horizontalLayout.childControlWidth = _horizontalLayout.childControlHeight = false;
		}
	}

	#endregion;

	#region Navigation

	protected override void ReBulidNavigation(List<T> m_ValidItemS)
	{
		if (m_bInitialize == true)
		{
			// Left and top both use the index computed from i - 1, and right and bottom both use
			// the one from i + 1, so vertical moves behave like horizontal ones. A direction is
			// null only when its index comes back below 0 or at or above Count.
			int index = 0;
			for (int i = 0; i < m_ValidItemS.Count; ++i)
			{
				//左边
				index = (int)XMath.RepeatScalar(i - 1, 0, m_ValidItemS.Count);
				var left = index < 0 ? null : m_ValidItemS[index];
				//右边
				index = (int)XMath.RepeatScalar(i + 1, 0, m_ValidItemS.Count);
				var right = index >= m_ValidItemS.Count ? null : m_ValidItemS[index];
				//上边
				index = (int)XMath.RepeatScalar(i - 1, 0, m_ValidItemS.Count);
				var top = index < 0 ? null : m_ValidItemS[index];
				//下边
				index = (int)XMath.RepeatScalar(i + 1, 0, m_ValidItemS.Count);
				var bottom = index >= m_ValidItemS.Count ? null : m_ValidItemS[index];

				m_ValidItemS[i].SetNavigation(left, right, top, bottom);
			}
		}
	}
	#endregion;

	#region Layout

	protected override void ResetLayoutParameterS()
	{
		// Gives the scroll transform the root's size, when a scroll transform is present.
		if (_scrollTransform)
			_scrollTransform.sizeDelta = m_rTransRoot.sizeDelta;
	}

	#endregion;

	#region GridSlide

	protected override void SlideContainer(int itemIndex)
	{
		// Sliding follows focus only while the hardware cursor is hidden.
		if (Cursor.visible == true)
			return;

		// cellIndex is 1-based. With VisibleColumn 5 and m_LeftColumn 1, the right branch fires
		// once cellIndex exceeds 4. For cellIndex 5 it sets m_LeftColumn to 5 - 3 = 2. Focusing
		// cellIndex 2 afterwards satisfies 2 < 3, which sets m_LeftColumn to max(1, 1) = 1. When
		// neither branch fires, the direction stays None and no target is set.
		int cellIndex = itemIndex + 1;
		UIContainerInitializeVo.HorizontalContainerVo para = (UIContainerInitializeVo.HorizontalContainerVo)initializeVo;
		SlideHorizontalDirection direction = SlideHorizontalDirection.None;
		if (cellIndex < m_LeftColumn + 1)
		{//左移;
			m_LeftColumn = Mathf.Max(1, cellIndex -= 1);
			direction = SlideHorizontalDirection.Left;
		}
		else if (cellIndex > m_LeftColumn + para.VisibleColumn - 2)
		{//右移;
			// The left column follows the focused cell; the scroll distance is clamped when sliding.
			m_LeftColumn = cellIndex - (para.VisibleColumn - 2);
			direction = SlideHorizontalDirection.Right;
		}
		//跟随模式;
		SlideFollowDirection(SlideVerticalDirection.None, direction);
	}

	/// <summary>
	/// Only sets m_SlideTargetPoint, a nullable point; nothing here moves the content. The vertical
	/// direction is not used.
	/// </summary>
	private void SlideFollowDirection(SlideVerticalDirection slideVertical, SlideHorizontalDirection slideHorizontal)
	{
		//计算最大移动距离;
		float contentMaskDiffH = m_rTransCont.sizeDelta.x;
        // Without a scroll transform, the limit is the full content width.
        if (_scrollTransform)
		    contentMaskDiffH = Mathf.Max(0, contentMaskDiffH - _scrollTransform.sizeDelta.x);

		UIContainerInitializeVo.HorizontalContainerVo para = (UIContainerInitializeVo.HorizontalContainerVo)initializeVo;
		if (slideHorizontal == SlideHorizontalDirection.Left || slideHorizontal == SlideHorizontalDirection.Right)
		{
			// For example, cell width 100, Space 10 and m_LeftColumn 3 give an offset of 220. With
			// content width 1000 and scroll width 430, the target x is the last x minus 220, but
			// never below -570.
			float lefOffset = (m_LeftColumn - 1) * (para.CellSize.x + para.Space);
			m_SlideTargetPoint = m_LastContentPoint + Vector3.left * lefOffset;
			m_SlideTargetPoint = new Vector3(Mathf.Max(m_SlideTargetPoint.Value.x, -contentMaskDiffH),
				m_SlideTargetPoint.Value.y,
				m_SlideTargetPoint.Value.z);
		}
	}
	#endregion;
}
