/*
 * Shows one artifact slot. The slot marks itself selected by growing to 1.2 scale and enabling its
 * own Image when Index matches the save data's current artifact slot, and it displays the icon of
 * the owned artifact named through SetArtifactName.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProtagnistASlotItem : MonoBehaviour
{
	public int Index;

	private Image _imgSelect;

	private Image _imgIcon;

	private bool _bInit;

	private void Awake()
	{
		InitView();
	}

	private void InitView()
	{
		if (!_bInit)
		{
			_bInit = true;
			_imgSelect = GetComponent<Image>();
			_imgIcon = base.transform.FindComponentAtPath<Image>("Icon");
		}
	}

	public void UpdateSelectState()
	{
		int artifactCurrentSlot = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot;
		SelectIndex(artifactCurrentSlot);
	}

	public void SelectIndex(int index)
	{
		if (Index == index)
		{
			base.transform.localScale = Vector3.one * 1.2f;
			_imgSelect.enabled = true;
		}
		else
		{
			base.transform.localScale = Vector3.one;
			_imgSelect.enabled = false;
		}
	}

	/// <summary>
	/// InitView runs here as well, because this can be called before Awake has cached the icon
	/// image. An artifact name that is not owned sets an empty sprite name.
	/// </summary>
	public void SetArtifactName(string name)
	{
		InitView();
		Artifact.Artifact ownedArtifact = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(name);
		if (ownedArtifact != null)
		{
			ImageExtend.OrderSetSprite(_imgIcon, ownedArtifact.IconNameWindow, false);
		}
		else
		{
			ImageExtend.OrderSetSprite(_imgIcon, string.Empty, false);
		}
	}
}
