/*
 * Shows or hides a badge image each frame according to whether the current protagonist's save data
 * reports a module entry as valid. Start hides the image, and Update then picks one of three
 * queries: any id in CheckIds, else the single CheckId, else the module alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheckNewModule : MonoBehaviour
{
    /// <summary>
    /// key_值，跟ModuleType相关
    /// </summary>
    public ENewModule CheckModule;
    public int CheckId;
    public List<int> CheckIds;

    private Image _img;
    /// <summary>
    /// Looks up the Image on this transform on first access and caches it, so later reads reuse the
    /// same component.
    /// </summary>
    public Image Image
    {
        get
        {
            if (_img == null)
            {
                _img = transform.GetComponent<Image>();
            }
            return _img;
        }
    }

	void Start ()
    {
        Image.enabled = false;
	}

    public void SetCheckIds(List<int> ids)
    {
        CheckIds = ids;
    }

    /// <summary>
    /// Leaves CheckIds untouched, so a non-empty list still takes priority over the cleared module
    /// and id in Update.
    /// </summary>
    public void Clear()
    {
        CheckModule = ENewModule.None;
        CheckId = 0;
    }

    private void Update()
    {
        //enable 操作频繁可导致drawcall
        if (CheckIds != null && CheckIds.Count > 0)
        {
            bool valid = false;
            // Stops at the first valid id, and stays false when none is valid; for example, ids
            // {3, 7} with only 7 valid yield true after two checks.
            foreach (int id in CheckIds)
            {
                valid = Singleton<GameInfo>.Instance.CheckValidModule(CheckModule, id);
                if (valid)
                {
                    break;
                }
            }
            Image.enabled = valid;
        }
        else if (CheckId > 0)
        {
            Image.enabled = Singleton<GameInfo>.Instance.CheckValidModule(CheckModule, CheckId);
        }
        else
        {
            Image.enabled = Singleton<GameInfo>.Instance.CheckValidModule(CheckModule);
        }
    }
}
