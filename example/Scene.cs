// The console host's part: builds the scene the Unity editor would hold and runs typed commands as the UI events would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds, in code, the objects and links a Unity scene would hold, then runs typed commands by
/// calling the same methods the UI would. The constructor puts the five controller components on
/// one GameObject, creates the login inputs, progress bar, hover button and user card template, and
/// then lets Fill create an object for every still-empty UI field. It then re-parents objects by
/// name, hides the start-up panels and wires the login button. Run parses one command line and
/// dispatches it; any exception is printed and the loop goes on. Show prints the visible hierarchy.
/// </summary>
public class Scene
{
    // Where a filled field's object sits in the hierarchy; the rest are roots.
    static readonly Dictionary<string, string> ParentOf = new Dictionary<string, string>
    {
        { "LoginBTN", "LoginPanel" }, { "CategoryList", "CategoryListPanel" }, { "CatchupTitle", "CatchupPanel" },
        { "CatchupDateList", "CatchupPanel" }, { "MovieName", "MovieInfoPanel" }, { "MovieGenre", "MovieInfoPanel" },
        { "MovieDuration", "MovieInfoPanel" }, { "MoviePlot", "MovieInfoPanel" }, { "SeriesEpisodeList", "SeriesInfoPanel" },
        { "LiveTvButton", "DashBoard" }
    };

    /// <summary>
    /// Deactivated last; UserCard stays hidden as the template that ScreenHandler.ShowUserList
    /// copies and activates.
    /// </summary>
    static readonly string[] HiddenAtStart =
    {
        "LoginPanel", "UserListPanel", "DashBoard", "CategoryListPanel", "CatchupPanel", "MovieInfoPanel", "SeriesInfoPanel",
        "ProgressBar", "liveTvLoader", "FavLiveMarker", "UserCard", "LiveTvHoverPanel"
    };

    public readonly GameController Game;
    public readonly APIhandler Api;
    public readonly UIController UI;
    public readonly ScreenHandler Screens;
    public readonly VideoPanelChannel Video;
    public readonly InputField Url, User, Password;

    public Scene()
    {
        // All five components share this GameObject, which GameController.Awake needs because it
        // finds its siblings with GetComponent.
        GameObject controller = new GameObject("GameController");
        Api = controller.AddComponent<APIhandler>();
        UI = controller.AddComponent<UIController>();
        Screens = controller.AddComponent<ScreenHandler>();
        controller.AddComponent<Language>();
        Game = controller.AddComponent<GameController>();

        GameObject loginPanel = new GameObject("LoginPanel");
        Url = AddInput(loginPanel, "URL");
        User = AddInput(loginPanel, "Username");
        Password = AddInput(loginPanel, "Password");
        // Set before Fill(Screens), so Fill sees the field as non-null and keeps this panel with
        // its three inputs.
        Set(Screens, "LoginPanel", loginPanel);

        // Assigned before Fill(UI) for the same reason, so this object with its Loader child is
        // not replaced.
        UI.ProgressBar = new GameObject("ProgressBar");
        GameObject loader = new GameObject("Loader");
        loader.transform.SetParent(UI.ProgressBar.transform);
        loader.AddComponent<Image>();
        loader.AddComponent<Loader>();

        GameObject liveTvButton = new GameObject("LiveTvButton");
        OnMouseHandler hover = liveTvButton.AddComponent<OnMouseHandler>();
        hover.MouseHoverPanel = new GameObject("LiveTvHoverPanel");
        hover.MouseHoverPanel.transform.SetParent(liveTvButton.transform);

        GameObject card = new GameObject("UserCard");
        card.AddComponent<Button>();
        card.AddComponent<Language>();
        // The card's ManageUser fields get objects parented under the card, so each copy made by
        // Instantiate carries its own.
        Fill(card.AddComponent<ManageUser>(), card.transform);
        Set(Screens, "UserCard", card);

        // Parent is null, so the objects Fill creates for these components become roots until
        // ParentOf moves some of them.
        foreach (Component component in new Component[] { Api, UI, Screens, Game })
        {
            Fill(component, null);
        }
        // Reads ScreenHandler's private field, which Fill has only just populated, so this must
        // follow the loop.
        Video = (VideoPanelChannel)typeof(ScreenHandler).GetField("videoPanelChannel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Screens);
        foreach (KeyValuePair<string, string> pair in ParentOf)
        {
            Named(pair.Key).transform.SetParent(Named(pair.Value).transform);
        }
        foreach (string name in HiddenAtStart)
        {
            Named(name).SetActive(false);
        }
        // The inputs are read when the click happens, and Login_Method takes them as user,
        // password, URL.
        UI.LoginBTN.onClick.AddListener(() =>
        {
            UI.ProgressBar.SetActive(true);
            Api.Login_Method(User.text, Password.text, Url.text);
        });
    }

    static InputField AddInput(GameObject panel, string name)
    {
        GameObject input = new GameObject(name);
        input.transform.SetParent(panel.transform);
        InputField field = input.AddComponent<InputField>();
        input.AddComponent<OnFocushandler>();
        return field;
    }

    static void Set(object owner, string field, object value)
    {
        // GetField gives null for an unknown name, and calling SetValue on that null throws a
        // NullReferenceException.
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }

    // Gives every empty UI field of a component (public or [SerializeField]) a GameObject named after the field.
    static void Fill(Component owner, Transform parent)
    {
        // DeclaredOnly leaves fields of base classes alone. For example, ScreenHandler's private
        // [SerializeField] Text CategoryList gets a new object named CategoryList that has a Text,
        // while its List field userCards is skipped.
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            Type type = field.FieldType;
            bool ui = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!ui || field.GetValue(owner) != null || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
            {
                continue;
            }
            GameObject gameObject = new GameObject(field.Name);
            gameObject.transform.SetParent(parent);
            // A GameObject field takes the new object itself; a component field takes the
            // component added to it.
            field.SetValue(owner, type == typeof(GameObject) ? gameObject : (object)gameObject.AddComponent(type));
        }
    }

    // Any object of that name, active or not.
    static GameObject Named(string name)
    {
        return Engine.All().FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("no object named " + name);
    }

    static GameObject Active(string name)
    {
        // GameObject.Find only sees active objects, so commands using this fail while their panel
        // is hidden.
        return GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);
    }

    public void Run(string line)
    {
        // Empty entries are dropped, so repeated spaces do not matter; a blank line gives no words
        // and falls to case null.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "login":
                    // A missing argument throws IndexOutOfRangeException, which the catch below
                    // prints.
                    Url.text = words[1];
                    User.text = words[2];
                    Password.text = words[3];
                    Click(UI.LoginBTN);
                    break;
                case "user":
                    PointerEventData click = new PointerEventData { button = words.Length > 2 && words[2] == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
                    // N is 1-based: "user 1" clicks child 0 of UserListPanel, which must be
                    // active.
                    Active("UserListPanel").transform.GetChild(int.Parse(words[1]) - 1).GetComponent<ManageUser>().OnPointerClick(click);
                    break;
                case "press":
                    Click(Active(words[1]).GetComponent<Button>());
                    break;
                case "refresh":
                    Screens.CheckUpdation(true, false);
                    break;
                case "list":
                    Screens.OpenCatergotyListPanel(words[1]);
                    break;
                case "movie":
                    UI.ProgressBar.SetActive(true);
                    Api.Movie_Info(words[1]);
                    break;
                case "series":
                case "episodes":
                    // True only for "episodes"; it is set before the API call.
                    Game.blnShowSeriesnfo = words[0] == "episodes";
                    UI.ProgressBar.SetActive(true);
                    Api.CallSeriesInfo(words[1]);
                    break;
                case "epg":
                    Api.InstallEPG();
                    break;
                case "catchup":
                    // Rejoins the words after the ID with single spaces, so "catchup 5 News
                    // Today" passes "News Today".
                    Api.InstallCatchup(int.Parse(words[1]), string.Join(" ", words.Skip(2)));
                    break;
                case "live":
                    // SCREEN defaults to 0, the main screen.
                    Screens.OpenLiveTv(int.Parse(words[1]), int.Parse(words[2]), words.Length > 3 ? int.Parse(words[3]) : 0);
                    break;
                case "next":
                    Video.PlayNextChannel();
                    break;
                case "prev":
                    Video.PlayPreviousChannel();
                    break;
                case "fav":
                    Video.OnClickAddToFav();
                    break;
                case "enter":
                    Pointer<IPointerEnterHandler>(words[1], h => h.OnPointerEnter(new PointerEventData()));
                    break;
                case "exit":
                    Pointer<IPointerExitHandler>(words[1], h => h.OnPointerExit(new PointerEventData()));
                    break;
                case "down":
                    Pointer<IPointerDownHandler>(words[1], h => h.OnPointerDown(new PointerEventData()));
                    break;
                case "up":
                    Pointer<IPointerUpHandler>(words[1], h => h.OnPointerUp(new PointerEventData()));
                    break;
                case "open":
                case "close":
                    // Uses Named, so hidden objects can be opened too.
                    Named(words[1]).SetActive(words[0] == "open");
                    break;
                case "wait":
                    // Invariant culture, so "0.5" parses the same under any locale.
                    Engine.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Engine.Roots.ToList().ForEach(root => Show(root, ""));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // Only the exception's type name and message are printed, and the command loop keeps
            // running.
            Console.WriteLine("[error] " + e.GetType().Name + ": " + e.Message);
        }
    }

    static void Click(Button button)
    {
        // A button that is not interactable is reported instead of being clicked, as a real click
        // would have no effect.
        if (button.interactable)
        {
            button.onClick.Invoke();
        }
        else
        {
            Console.WriteLine("[error] " + button.gameObject.name + " is not interactable");
        }
    }

    static void Pointer<T>(string name, Action<T> handle)
    {
        // Each component of type T on the object gets a fresh, default PointerEventData.
        foreach (T handler in Active(name).GetComponents<T>())
        {
            handle(handler);
        }
    }

    static void Show(GameObject gameObject, string indent)
    {
        // Skips objects whose own active flag is off, along with their subtrees. It also skips
        // childless objects whose Text is empty; an object with no Text gives null, which is not
        // equal to "", so it is still shown.
        if (!gameObject.activeSelf || (gameObject.GetComponent<Text>()?.text == "" && gameObject.transform.childCount == 0))
        {
            return;
        }
        string line = indent + gameObject.name;
        Text text = gameObject.GetComponent<Text>();
        InputField input = gameObject.GetComponent<InputField>();
        Slider slider = gameObject.GetComponent<Slider>();
        Button button = gameObject.GetComponent<Button>();
        if (text != null)
        {
            // Later lines of a multi-line text are indented four spaces past the name.
            line += ": " + text.text.Replace("\n", "\n" + indent + "    ");
        }
        if (input != null)
        {
            // An input named Password shows one asterisk per character.
            line += " [" + (gameObject.name == "Password" ? new string('*', input.text.Length) : input.text) + "]";
        }
        if (slider != null)
        {
            // Rounded to whole numbers: value 12.6 of max 60 prints " [slider 13/60]".
            line += string.Format(CultureInfo.InvariantCulture, " [slider {0:0}/{1:0}]", slider.value, slider.maxValue);
        }
        if (button != null && !button.interactable)
        {
            line += " (not interactable)";
        }
        // Compared as text, so a scale that only differs from one below display precision is not
        // printed.
        if (gameObject.transform.localScale.ToString() != Vector3.one.ToString())
        {
            line += " scale " + gameObject.transform.localScale;
        }
        if (gameObject.transform.localEulerAngles.z != 0f)
        {
            line += " rotation " + gameObject.transform.localEulerAngles;
        }
        Console.WriteLine(line);
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            // Each level of children is indented two more spaces.
            Show(gameObject.transform.GetChild(i).gameObject, indent + "  ");
        }
    }
}
