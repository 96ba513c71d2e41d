/*
 * Shows the current resolution and the FPS. Awake fills the resolution label and wires three child
 * buttons, found by path, that switch to a windowed 1920x1080, 1280x720 or 1138x640 mode and
 * refresh the label. Update recolours the FPS text every frame against fixed thresholds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameMonitor_AND:UIBase
{
	public XTextMeshUGUI TxtFPS;
	public XTextMeshUGUI TxtRosultion;

	void Awake()
	{
		UpdateResolution();
		Button btn_1080 = base.transform.FindComponentAtPath<Button>("Button1080");
		Button btn_720 = base.transform.FindComponentAtPath<Button>("Button720");
		Button btn_640 = base.transform.FindComponentAtPath<Button>("Button640");
		btn_1080.onClick.AddListener(delegate ()
		{
			Screen.SetResolution(1920, 1080, false);
			UpdateResolution();
		});
		btn_720.onClick.AddListener(delegate ()
		{
			Screen.SetResolution(1280, 720, false);
			UpdateResolution();
		});
		btn_640.onClick.AddListener(delegate ()
		{
			Screen.SetResolution(1138, 640, false);
			UpdateResolution();
		});
	}

	private void UpdateResolution()
	{
		var curr = Screen.currentResolution;
		TxtRosultion.SetText($"{curr.width}  {curr.height}");
	}
	void Update()
	{
		UpdateFpsFrame();
	}
	private void UpdateFpsFrame()
	{
		int fps = MonoBehaviourSingleton<PreloadAssetMono>.Instance.FPS;
		TxtFPS.text = fps.ToString();
		// Green is 50 and up, yellow is 45 to 49, and red is below 45.
		if (fps >= 50)
		{
			TxtFPS.color = Color.green;
		}
		else if (fps >= 45)
		{
			TxtFPS.color = Color.yellow;
		}
		else
		{
			TxtFPS.color = Color.red;
		}
	}
}
