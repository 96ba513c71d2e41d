/*
 * Minimap HUD that shows the current stage's image and keeps the protagonist's icon on it. On
 * enable it requests the stage image only if the stage has changed since the last request, fits
 * the loaded image inside a hidden reference rectangle, and picks the icon sprite by protagonist.
 * Every frame it places the icon from the protagonist's fractional position in the stage. Map,
 * cancel and escape presses toggle UIManager's map-showing flag, and showing or hiding the HUD
 * starts or stops the camera blur and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapHUDCtrl : HUDBase
{
    private Image _imgMap;
    private Image _imgIcon;

    private RectTransform _rtransMap;
    private RectTransform _rtransAgent;

    /// <summary>
    /// The stage whose image was last requested. ShowCrrentMap compares against it so that it
    /// doesn't reload the same stage's image.
    /// </summary>
    private StageController _currentStage;

    private bool m_Initialize = false;

    /// <summary>
    /// Size of the MapRangle/Rangle reference rectangle, which the loaded map is fitted into. It
    /// stays (0,0) if that image isn't found.
    /// </summary>
    private Vector2 _imgSize;

    private void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        if (!m_Initialize)
        {
            m_Initialize = true;

            _imgMap = transform.FindComponentAtPath<Image>(("root/Map"));
            _imgIcon = transform.FindComponentAtPath<Image>(("root/Map/Agent"));

            _rtransMap = _imgMap.rectTransform;
            _rtransAgent = transform.FindComponentAtPath<Image>("root/Map/Agent").rectTransform;

            Image MaprangleImg = transform.FindComponentAtPath<Image>(("MapRangle/Rangle"));
            if (MaprangleImg)
            {
                _imgSize = MaprangleImg.rectTransform.sizeDelta;
                // The rectangle only supplies a size, so it is hidden once the size has been read.
                MaprangleImg.gameObject.SetActive(false);
            }
        }
    }

    private void OnEnable()
    {
        ShowCrrentMap();
        UpdateAgentPosition();
    }

    private void Update()
    {
        UpdateAgentPosition();
    }

    void ShowCrrentMap()
    {
        if (_currentStage != Singleton<StageManager>.Instance.CurrStage)
        {
            // The map stays disabled until the load callback supplies the new sprite, so the
            // previous stage's image isn't shown in the meantime.
            _imgMap.enabled = false;
            _currentStage = Singleton<StageManager>.Instance.CurrStage;
            Singleton<UIManager>.Instance.OrderLoadImage(Singleton<StageManager>.Instance.CurrPageCfg.Target.GetValidStagePrefabName(), (name, aSprite) =>
            {
                _imgMap.enabled = true;
                _imgMap.sprite = aSprite;
                _imgMap.SetNativeSize();
                Vector2 imgMapSize = _rtransMap.sizeDelta;
                // Uniform fit by the smaller ratio. For a 400x300 box and an 800x400 native image,
                // the ratios are 0.5 and 0.75, so the map becomes 400x200 and keeps its aspect
                // ratio.
                float percentX = _imgSize.x / imgMapSize.x;
                float percentY = _imgSize.y / imgMapSize.y;
                float percent = Mathf.Min(percentX, percentY);
                _rtransMap.sizeDelta = new Vector2(imgMapSize.x * percent, imgMapSize.y * percent);
            });
        }

        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            switch (Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum)
            {
                // For any other protagonist value, the icon keeps its current sprite.
                case EProtagnist.LuYunChuan:
                    _imgIcon.OrderSetSprite("LYCIcon_circle", true);
                    break;
                case EProtagnist.XiaHouXue:
                    _imgIcon.OrderSetSprite("XHXIcon_circle", true);
                    break;
            }
        }
    }

    private void UpdateAgentPosition()
    {
        if (_rtransAgent && _rtransMap)
        {
            Vector2 imgMapSize = _rtransMap.sizeDelta;
            Vector2 agentCoordInStage = Singleton<StageManager>.Instance.GetProtagnistCoordPercentInStage();
            // Fractions are multiplied by the current map size: (0.25, 0.5) on a 400x200 map
            // places the icon at (100, 100) from its anchor. Because this runs every Update, the
            // icon also follows the map's resize once the load finishes.
            _rtransAgent.anchoredPosition = new Vector2(imgMapSize.x * agentCoordInStage.x, imgMapSize.y * agentCoordInStage.y);
        }
    }

    // Hud系统，地图在HUD中的显示和隐藏
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_Map:
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                if (inCmdState.InputState == EInputState.Press)
                {
                    // All three commands flip the same flag, and only on Press. Do() consumes the
                    // command before it is passed to the base handler.
                    Singleton<UIManager>.Instance.MapShowingFlag = !Singleton<UIManager>.Instance.MapShowingFlag;
                    inCmdState.Do();
                }
                break;
        }

        base.HandleInputCommand(inCmdState);
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StartGaBlurEffect();
        }
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.ShowMap);
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (Singleton<ManagerRoot>.Instance.CameraCtrl.Target)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.StopGaBlurEffect();
        }
        Singleton<AudioManager>.Instance.PlayUISound(EUISound.HideMap);
    }
}
