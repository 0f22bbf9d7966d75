/*
 * Gives a UI element a hover effect. Entering scales it to 110% and shows a panel. Exit, press and
 * release each reset the scale to 1 and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnMouseHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Must be assigned, since every handler calls SetActive on it.
    /// </summary>
    public GameObject MouseHoverPanel;

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.1f;
        MouseHoverPanel.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
        MouseHoverPanel.SetActive(false);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
        MouseHoverPanel.SetActive(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
        MouseHoverPanel.SetActive(false);
    }
}
