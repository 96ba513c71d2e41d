/*
 * A single tab button. On first init it wires its button and hides itself, and it stays hidden
 * until Refresh assigns a TabId and index and shows it. Pressing the button reports TabIndex
 * through the tab-index action. Select applies the highlighted style and passes this tab to the
 * select action.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialsTabItem : MonoBehaviour
{
	private XTextMeshUGUI _xTxtMesh;

	private Image _imageSelect;

	private System.Action<TutorialsTabItem> _selectAct;

	private System.Action<int> _selectTab;

	private XButton _btnSelf;

	private bool _bInitialize;

	public int TabId
	{
		get;
		private set;
	}

	public int TabIndex
	{
		get;
		private set;
	}

	private void Awake()
	{
		InitView();
	}

	private void InitView()
	{
		if (!_bInitialize)
		{
			_bInitialize = true;
			_imageSelect = base.transform.FindComponentAtPath<Image>("Select");
			_xTxtMesh = base.transform.FindComponentAtPath<XTextMeshUGUI>("Text");
			_btnSelf = base.transform.FindComponentAtPath<XButton>("Button");
			_btnSelf.AddOnSelectAct(OnSelectItem);
			base.gameObject.SetActive(value: false);
		}
	}

	private void OnSelectItem()
	{
		_selectTab(TabIndex);
	}

	public void Refresh(int typeMLId, int index)
	{
		// Refresh can run before Awake on an inactive object, so InitView is called here first.
		InitView();
		TabId = typeMLId;
		TabIndex = index;
		base.gameObject.SetActive(value: true);
		_xTxtMesh.SetMultipleLText(typeMLId);
	}

	public void AddSelectTabAct(System.Action<int> action)
	{
		// Removing before adding keeps at most one subscription of the same delegate.
		_selectTab -= action;
		_selectTab += action;
	}

	public void AddSelectAct(System.Action<TutorialsTabItem> action)
	{
		_selectAct -= action;
		_selectAct += action;
	}

	public void Select()
	{
		// Selected tabs use size 22, white text and the select image. Deselect restores 18, gray
		// and no image.
		_xTxtMesh.SetFontSize(22f);
		_xTxtMesh.color = Color.white;
		_imageSelect.enabled = true;
		_selectAct?.Invoke(this);
	}

	public void Deselect()
	{
		_xTxtMesh.SetFontSize(18f);
		_xTxtMesh.color = StaticColor.CustomGray;
		_imageSelect.enabled = false;
	}
}
