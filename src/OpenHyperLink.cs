/*
 * Opens the target of a clicked TextMeshPro link through Application.OpenURL, and tints the text
 * cyan while the mouse is over it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperLink : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text pTextMeshPro;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Hit-tests the mouse position against the link regions through the UI camera. A result of
        // -1 means no link was hit.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, Singleton<UIManager>.Instance.UICamera);
        if (linkIndex != -1)
        { 
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
            // The link's ID string is passed unchanged as the URL.
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    public void OnMouseOver()
    {
        pTextMeshPro.color = Color.cyan;
    }

    public void OnMouseExit()
    {
        pTextMeshPro.color = Color.white;
    }
}
