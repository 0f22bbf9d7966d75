// Stand-in for MaterialUI (a Unity UI asset): toasts and dialogs are printed; an alert is an active GameObject
// with one Button per label, and a progress dialog an active GameObject until Hide().
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public enum MaterialIconEnum { DELETE, HOURGLASS_EMPTY }

    public class ImageData
    {
    }

    public static class MaterialIconHelper
    {
        /// <summary>
        /// Every icon gives the same empty ImageData here, where MaterialUI returns the chosen
        /// icon's glyph data.
        /// </summary>
        public static ImageData GetIcon(MaterialIconEnum iconEnum)
        {
            return new ImageData();
        }
    }

    public static class ToastManager
    {
        /// <summary>
        /// Only the text is printed; duration, colours, font size and parent are ignored, where
        /// MaterialUI shows a toast panel for the given time.
        /// </summary>
        public static void Show(string content, float duration, Color panelColor, Color textColor, int fontSize, Transform parent = null)
        {
            Console.WriteLine("[toast] " + content);
        }
    }

    public static class DialogManager
    {
        public static GameObject ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText)
        {
            Console.WriteLine("[dialog] " + titleText + ": " + bodyText + " [" + affirmativeButtonText + "] [" + dismissiveButtonText + "]");
            GameObject alert = new GameObject("DialogAlert");
            alert.AddComponent<Text>().text = titleText + ": " + bodyText;
            AddButton(alert, affirmativeButtonText, onAffirmativeButtonClicked);
            AddButton(alert, dismissiveButtonText, onDismissiveButtonClicked);
            return alert;
        }

        static void AddButton(GameObject alert, string label, Action onClick)
        {
            GameObject buttonObject = new GameObject(label);
            buttonObject.transform.SetParent(alert.transform);
            buttonObject.AddComponent<Button>().onClick.AddListener(() =>
            {
                UnityEngine.Object.Destroy(alert);
                onClick?.Invoke();
            });
        }

        public static DialogProgress ShowProgressLinear(string bodyText, string titleText, ImageData icon, bool startStationaryAtZero)
        {
            Console.WriteLine("[dialog] " + titleText + ": " + bodyText);
            GameObject dialog = new GameObject("DialogProgress");
            dialog.AddComponent<Text>().text = titleText + ": " + bodyText;
            return dialog.AddComponent<DialogProgress>();
        }
    }

    public class DialogProgress : MonoBehaviour
    {
        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                Console.WriteLine("[dialog closed] " + GetComponent<Text>().text);
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
}
