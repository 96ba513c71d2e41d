/*
 * One option row on the video page. It finds its value text, arrow images and select effect among
 * its children. It turns selection or clicks of its own XButton and of the Left and Right child
 * buttons into callbacks that carry this row's VideoOption. The page registers those callbacks and
 * calls SelectItemOption on every row, so only the matching row shows arrows, the effect and
 * larger white text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class OptionVideoItem : MonoBehaviour
{
	public EVideoOption VideoOption;
	public XTextMeshUGUI TxtMesh { get; private set; }

	private Image _imgArrowL;
	private Image _imgArrowR;
	private Image _imgSelectFx;

	private XButton _btnSelf;
	private XButton _btnArrowL;
	private XButton _btnArrowR;

	private Action<EVideoOption> _clickAct ;
	private Action<EVideoOption> _selectAct ;
	private Action<EVideoOption> _leftAct ;
	private Action<EVideoOption> _rightAct;

	private bool _bInitUI;

	private void Awake()
	{
		InitUI();
	}

	private void InitUI()
	{
		if (!_bInitUI)
		{
			_bInitUI = true;

			TxtMesh = transform.FindComponentAtPath<XTextMeshUGUI>("Value");
			_imgArrowL = transform.FindComponentAtPath<Image>("Left");
			_imgArrowR = transform.FindComponentAtPath<Image>("Right");
			_imgSelectFx = transform.FindComponentAtPath<Image>("SelectFx");
			_btnArrowL = transform.FindComponentAtPath<XButton>("Left");
			_btnArrowR = transform.FindComponentAtPath<XButton>("Right");

			// Rows start dimmed. Arrow and effect images are optional, but TxtMesh must exist
			// because both effect methods use it without a check.
			OnDeselectFx();

			_btnSelf = GetComponent<XButton>();
			if (_btnSelf)
			{
				_btnSelf.AddOnSelectAct(OnSelectItem);
				_btnSelf.onClick.AddListener(OnClickItem);
			}

			if (_btnArrowL)
			{
				// Selecting an arrow also reports the row as selected, so the page's current
				// option follows the focus.
				_btnArrowL.AddOnSelectAct(OnSelectItem);
				_btnArrowL.onClick.AddListener(OnClickLeft);
			}

			if (_btnArrowR)
			{
				_btnArrowR.AddOnSelectAct(OnSelectItem);
				_btnArrowR.onClick.AddListener(OnClickRight);
			}
		}
	}

	private void OnClickItem()
	{
		_clickAct?.Invoke(VideoOption);
	}

	private void OnClickRight()
	{
		_rightAct?.Invoke(VideoOption);
	}

	private void OnClickLeft()
	{
		_leftAct?.Invoke(VideoOption);
	}

	private void OnSelectItem()
	{
		_selectAct?.Invoke(VideoOption);
	}

	#region Action

	public void AddLeftAct(Action<EVideoOption> act)
	{
		// Remove, then add: registering the same handler twice still leaves one copy.
		_leftAct -= act;
		_leftAct += act;
	}

	public void AddRightAct(Action<EVideoOption> act)
	{
		_rightAct -= act;
		_rightAct += act;
	}

	public void AddSelectAct(Action<EVideoOption> act)
	{
		_selectAct -= act;
		_selectAct += act;
	}

	public void AddClickAct(Action<EVideoOption> act)
	{
		_clickAct -= act;
		_clickAct += act;
	}

	#endregion

	/// <summary>
	/// Does nothing on a row without its own XButton.
	/// </summary>
	public void SelectItem()
	{
		if (_btnSelf)
		{
			_btnSelf.Select();
		}
	}

	public void SelectItemOption(EVideoOption option)
	{
		if (option == VideoOption)
		{
			OnSelectFx();
		}
		else
		{
			OnDeselectFx();
		}
	}

	private void OnSelectFx()
	{
		if (_imgArrowL)
		{
			_imgArrowL.OrderSetSprite("OptionVideoArrowL", true);
		}

		if (_imgArrowR)
		{
			_imgArrowR.OrderSetSprite("OptionVideoArrowR", true);
		}

		if (_imgSelectFx)
		{
			_imgSelectFx.enabled = true;
		}

		TxtMesh.SetFontSize(35);
		TxtMesh.color = Color.white;
	}

	private void OnDeselectFx()
	{
		if (_imgArrowL)
		{
			_imgArrowL.OrderSetSprite("OptionVideoArrowLNone", true);
		}

		if (_imgArrowR)
		{
			_imgArrowR.OrderSetSprite("OptionVideoArrowRNone", true);
		}

		if (_imgSelectFx)
		{
			_imgSelectFx.enabled = false;
		}

		// Text is 27 when dimmed against 35 when selected.
		TxtMesh.SetFontSize(27);
		TxtMesh.color = StaticColor.CustomGray;
	}

}
