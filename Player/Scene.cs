/*
 * Builds the whole scene in code and returns its root. Build makes four top-level objects under
 * the root: an inactive holder for prefab templates, the global code object, the tooltip and the
 * canvas. Small helpers create named objects, labels, buttons, images and blank sprites whose
 * names are what the show command prints. Fields the scripts read are filled directly, private
 * serialized ones by reflection through Set, and button actions are attached as persistent
 * listeners. Several templates, such as the decision overview, end screen and rect button, are
 * handed to more than one script, so a change to one affects all of them.
 */
using System;
using SerializableData;
using SimpleWebBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene the scripts expect, built in code: only the objects, components and inspector values
/// that the scripts look up or bind. Everything is built under an inactive root, then activated;
/// components are added in Unity's script execution order, which is the order their Start runs.
/// </summary>
public static class Scene
{
    public static GameObject Build()
    {
        // Called before the first GameObject is created here, so everything below is made after
        // the reset.
        Engine.Reset();
        GameObject root = new GameObject("Scene");
        // Inactive while fields are filled: Unity calls Awake as soon as a component is added to
        // an active object, so the references set below would otherwise be missing at that point.
        root.SetActive(false);

        // Prefab templates live under this inactive holder; the templates themselves are created
        // active, so only this holder keeps them out of the active scene.
        GameObject prefabs = Make("Prefabs", root.transform, false);
        GameObject globalCode = Make("GlobalCode", root.transform);
        GameObject tooltip = Make("Tooltip", root.transform);
        GameObject canvas = Make("Canvas", root.transform);

        // Components whose Start must run first.
        globalCode.AddComponent<GameSettingsManager>();
        StoryPhaseOne storyPhaseOne = globalCode.AddComponent<StoryPhaseOne>();
        ProgramSupervisor supervisor = globalCode.AddComponent<ProgramSupervisor>();
        // The supervisor and, further down, the achievements both get phase one as their story
        // manager.
        supervisor.StoryManager = storyPhaseOne;
        StoryPhaseTwo storyPhaseTwo = globalCode.AddComponent<StoryPhaseTwo>();
        // Added now to keep its place in the start order, but disabled, so Unity neither starts
        // nor updates it until it is enabled.
        storyPhaseTwo.enabled = false;
        AudioManager audio = globalCode.AddComponent<AudioManager>();
        audio.sounds = new[] { MakeSound("ChatNotification", false), MakeSound("EMailNotification", true) };
        Achievments achievments = globalCode.AddComponent<Achievments>();

        // Tooltip
        TooltipController tooltipController = tooltip.AddComponent<TooltipController>();
        GameObject tooltipCanvas = Make("TooltipCanvas", tooltip.transform);
        tooltipCanvas.AddComponent<Canvas>();
        GameObject tooltipContainer = Make("TooltipContainer", tooltipCanvas.transform);
        Label("Text", tooltipContainer.transform, "").gameObject.AddComponent<LayoutElement>();

        // Prefabs
        GameObject overviewPrefab = OverviewPrefab(prefabs.transform);
        GameObject endScreenPrefab = Make("EndScreen", prefabs.transform);
        // End screen layout: Canvas, then PopupFrame holding empty Title and Text labels and a
        // ButtonGroup with two buttons; only the button texts are fixed here.
        Transform endFrame = Make("PopupFrame", Make("Canvas", endScreenPrefab.transform).transform).transform;
        Label("Title", endFrame, "");
        Label("Text", endFrame, "");
        Transform endButtons = Make("ButtonGroup", endFrame).transform;
        MakeButton("phase2_button", endButtons, "Betriebsphase starten");
        MakeButton("summary_button", endButtons, "Entscheidungsübersicht");
        // One rect button template serves the browser favourites, the monitoring pages and phase
        // two.
        GameObject rectButtonPrefab = MakeButton("RectButton", prefabs.transform, "");
        // An indicator button with a tooltip user; see IndicatorButton for its hidden unread
        // badge.
        GameObject taskbarButtonPrefab = IndicatorButton("TaskbarButton", prefabs.transform);
        taskbarButtonPrefab.AddComponent<TooltipUser>();

        GameObject solutionButtonPrefab = MakeButton("SolutionButton", prefabs.transform, "");
        solutionButtonPrefab.AddComponent<TooltipUser>();
        GameObject confirmPrefab = Make("SolutionConfirm", prefabs.transform);
        // Same frame layout as the end screen, with title, text and cost labels and a No and a Yes
        // button.
        Transform confirmFrame = Make("PopupFrame", Make("Canvas", confirmPrefab.transform).transform).transform;
        Label("SolutionTitle", confirmFrame, "");
        Label("SolutionText", confirmFrame, "");
        Label("SolutionCost", confirmFrame, "");
        Transform confirmButtons = Make("ButtonGroup", confirmFrame).transform;
        MakeButton("No_Button", confirmButtons, "Nein");
        MakeButton("Yes_Button", confirmButtons, "Ja");

        // Phase one dashboard and its extension
        GameObject dashboard = Make("Dashboard", canvas.transform);
        DashP1Base dashP1Base = dashboard.AddComponent<DashP1Base>();
        GameObject extension = Make("DashboardExtension", dashboard.transform);
        // The extension is sized to the screen and given its FadeScript before DashP1Extension is
        // added, so the FadeScript comes first in the start order.
        FadeScript extensionFade = SlideDown(extension);
        DashP1Extension dashP1Extension = extension.AddComponent<DashP1Extension>();
        Transform uiElements = Make("UIElements", extension.transform).transform;
        Label("DecisionTitle", uiElements, "").gameObject.AddComponent<TooltipUser>();
        Transform decisions = Make("Decisions", uiElements).transform;
        Label("MoreToUncover", decisions, "Weitere Lösungen sind noch unentdeckt ...");
        MakeButton("Phase2Button", extension.transform, "Direkt zur Betriebsphase");
        GameObject checklist = MakeButton("Checklist", dashboard.transform, "Checkliste");
        CheckSymbolManager checkSymbols = checklist.AddComponent<CheckSymbolManager>();
        // Five check marks, each an Image child of the checklist button with the blank sprite
        // offen. Having no text, each shows through its sprite name: Describe gives Check1: offen,
        // and a swapped sprite would show as erledigt or halb erledigt.
        checkSymbols.checkmarks = new GameObject[5];
        for (int i = 0; i < checkSymbols.checkmarks.Length; i++)
        {
            checkSymbols.checkmarks[i] = Make("Check" + (i + 1), checklist.transform);
            checkSymbols.checkmarks[i].AddComponent<Image>().sprite = Blank("offen");
        }
        checkSymbols.changedImage = Blank("erledigt");
        checkSymbols.changeImageHalf = Blank("halb erledigt");
        dashP1Base.money = Label("Money", dashboard.transform, "").gameObject;
        dashP1Base.checklist = checklist;
        // The same overview template also goes to the extension, the menu and both story phases.
        dashP1Base.overviewPrefab = overviewPrefab;
        dashP1Base.extensionPanel = extension;
        dashP1Extension.solutionButtonPrefab = solutionButtonPrefab;
        dashP1Extension.solutionConfirmPrefab = confirmPrefab;
        dashP1Extension.checklistArea = checklist;
        dashP1Extension.overviewPrefab = overviewPrefab;

        // Taskbar
        GameObject taskbarObject = Make("Taskbar", canvas.transform);
        Taskbar taskbar = taskbarObject.AddComponent<Taskbar>();
        taskbar.buttonPrefab = taskbarButtonPrefab;
        taskbar.programIconList = Make("ProgramIcons", taskbarObject.transform);
        taskbar.dateField = Label("Date", taskbarObject.transform, "").gameObject;
        taskbar.notificationBarButton = IndicatorButton("Aufgaben", taskbarObject.transform);
        taskbar.notificationBarButton.AddComponent<TooltipUser>();
        taskbar.menuButton = MakeButton("Menü", taskbarObject.transform, "Menü");
        taskbar.rightSide = Make("RightSide", taskbarObject.transform);
        // Hidden at start; its child text appears in the listing only once something activates it.
        taskbar.TooltipLoesung = MakeImage("TooltipLoesung", taskbarObject.transform, false);
        Label("Text", taskbar.TooltipLoesung.transform, "Neue Lösung entdeckt!");

        // Programs
        GameObject programArea = Make("Programs", canvas.transform);
        taskbar.programArea = programArea;
        // The five programs share one layout from Program: an Icon with two named sprites and a
        // FadeScript, under the common program area.
        GameObject desktopGo = Program("Desktop", programArea.transform);
        GameObject mailGo = Program("E-Mail", programArea.transform);
        GameObject chatGo = Program("Chat", programArea.transform);
        GameObject browserGo = Program("Browser", programArea.transform);
        GameObject monitoringGo = Program("Monitoring", programArea.transform);

        DesktopProgram desktop = desktopGo.AddComponent<DesktopProgram>();
        desktop.ButtonAnleitung = MakeButton("Anleitung", desktopGo.transform, "Anleitung");
        desktop.ButtonAnleitungP2 = MakeButton("Anleitung Phase2", desktopGo.transform, "Anleitung Betriebsphase");
        // Hidden at start; the same object is handed to phase two below.
        desktop.ButtonAnleitungP2.SetActive(false);
        desktop.BrowserGo = browserGo;

        EMailProgram mail = mailGo.AddComponent<EMailProgram>();
        // Each program except the desktop gets a close button wired to return to the desktop
        // object.
        CloseButton(mailGo, desktopGo);
        Transform folders = Make("Folders", mailGo.transform).transform;
        mail.FoldersArea = folders.gameObject;
        mail.InboxButton = MakeButton("Posteingang", folders, "Posteingang");
        mail.SentButton = MakeButton("Gesendet", folders, "Gesendet");
        mail.SpamButton = MakeButton("Spam", folders, "Spam");
        mail.ToggleReadButton = MakeButton("GeleseneAusblenden", folders, "Gelesene ausblenden");
        mail.EMailList = Make("EMailList", mailGo.transform);
        mail.SelectedColor = new Color(0.8f, 0.89f, 0.961f);
        mail.NormalColor = Color.white;
        GameObject mailAreaGo = Make("EMailArea", mailGo.transform);
        EMailArea mailArea = mailAreaGo.AddComponent<EMailArea>();
        mailArea.Header = Label("Header", mailAreaGo.transform, "").gameObject;
        mailArea.From = Label("From", mailAreaGo.transform, "").gameObject;
        mailArea.To = Label("To", mailAreaGo.transform, "").gameObject;
        mailArea.Time = Label("Time", mailAreaGo.transform, "").gameObject;
        mailArea.Content = Make("Content", mailAreaGo.transform);
        // The mail body is a page view, so show lists it as Content: Seite followed by its path
        // once a URL is set.
        mailArea.Content.AddComponent<WebBrowser2D>();
        mailArea.SpamButton = MakeButton("SpamButton", mailAreaGo.transform, "Spam");
        mailArea.BackButton = MakeButton("BackButton", mailAreaGo.transform, "Zurück");
        mail.EMailArea = mailAreaGo;
        mail.TooltipSpam = MakeImage("TooltipSpam", mailGo.transform, false);
        Label("Text", mail.TooltipSpam.transform, "In den Spam-Ordner verschoben");
        // Two persistent listeners on the spam button, called in the order added: first the spam
        // tooltip is shown, then RemoveSpamInfoAfterTime is called with 2.
        mailArea.SpamButton.GetComponent<Button>().onClick.AddPersistentListener<bool>(mail.TooltipSpam.SetActive, true);
        mailArea.SpamButton.GetComponent<Button>().onClick.AddPersistentListener<int>(mail.RemoveSpamInfoAfterTime, 2);
        // Built with null text, so the entry has no Text child; its show line joins the non-empty
        // Header, Date and From texts with |.
        GameObject mailEntryPrefab = MakeButton("EMailEntry", prefabs.transform, null);
        EMailListEntry mailEntry = mailEntryPrefab.AddComponent<EMailListEntry>();
        mailEntry.Background = MakeImage("Background", mailEntryPrefab.transform, true);
        mailEntry.Header = Label("Header", mailEntryPrefab.transform, "").gameObject;
        mailEntry.Header.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
        mailEntry.Date = Label("Date", mailEntryPrefab.transform, "").gameObject;
        mailEntry.From = Label("From", mailEntryPrefab.transform, "").gameObject;
        mail.EMailListEntryPrefab = mailEntryPrefab;

        ChatProgram chat = chatGo.AddComponent<ChatProgram>();
        CloseButton(chatGo, desktopGo);
        chat.ContactList = Make("ContactList", chatGo.transform);
        GameObject scroll = Make("Scroll", chatGo.transform);
        chat.ScrollRectInstance = scroll.AddComponent<ScrollRect>();
        chat.Content = Make("Content", scroll.transform);
        chat.Box = MakeImage("Box", chatGo.transform, true);
        chat.Text = Label("Text", chatGo.transform, "Antwort wählen:").gameObject;
        chat.PreviousAnswer = MakeButton("PreviousAnswer", chatGo.transform, "<");
        chat.AnswerButton = MakeButton("AnswerButton", chatGo.transform, "");
        chat.NextAnswer = MakeButton("NextAnswer", chatGo.transform, ">");
        chat.AnswerIndicatorArea = Make("AnswerIndicatorArea", chatGo.transform);
        chat.AnswerIndicatorPrefab = MakeImage("AnswerIndicator", prefabs.transform, true);
        chat.ButtonPrefab = MakeButton("ContactButton", prefabs.transform, "");
        MakeImage("Picture", chat.ButtonPrefab.transform, true);
        MakeImage("UnreadIndicator", chat.ButtonPrefab.transform, false);
        chat.MessagePrefab = MakeImage("Message", prefabs.transform, true);
        Label("Text", chat.MessagePrefab.transform, "");
        Label("TextShadow", chat.MessagePrefab.transform, "");
        // The speech bubble and contact pictures are blank sprites told apart only by their names.
        chat.Textleft = Blank("Sprechblase links");
        chat.PictureAndi = Blank("Jonas Lindner");
        chat.PictureMartin = Blank("Paul Seidel");
        chat.PictureNiklas = Blank("Lukas Brandt");

        BrowserProgram browser = browserGo.AddComponent<BrowserProgram>();
        CloseButton(browserGo, desktopGo);
        browser.favoritesArea = Make("Favourites", browserGo.transform);
        browser.buttonPrefab = rectButtonPrefab;
        // The page view lives on a child object; the desktop program also gets this
        // BrowserProgram.
        browser.WebBrowser = Make("WebBrowser", browserGo.transform).AddComponent<WebBrowser2D>();
        desktop.Browser = browser;

        MonitoringProgram monitoring = monitoringGo.AddComponent<MonitoringProgram>();
        CloseButton(monitoringGo, desktopGo);
        // Inactive at start, so the log text inside it is not listed until something activates
        // logsContent.
        GameObject logsContent = Make("LogsContent", monitoringGo.transform, false);
        // MonitoringProgram's fields are private, so they are set by name through Set; a
        // misspelled name makes GetField return null and Build throw.
        Set(monitoring, "favoritesArea", Make("Pages", monitoringGo.transform));
        Set(monitoring, "buttonPrefab", rectButtonPrefab);
        Set(monitoring, "Browser", Make("MonitoringBrowser", monitoringGo.transform).AddComponent<WebBrowser2D>());
        Set(monitoring, "logTextbox", Label("LogText", logsContent.transform, "").gameObject);
        Set(monitoring, "logsContent", logsContent);

        // Notifications, screens, popups, menu
        GameObject preview = Make("NotificationPreview", canvas.transform);
        SystemNotificationController notifications = preview.AddComponent<SystemNotificationController>();
        // The preview is a button without a Text child, so its show line joins its Header and
        // Content labels.
        notifications.MessagePreviewContainer = MakeButton("MessagePreview", preview.transform, null);
        notifications.MessagePreviewHeader = Label("Header", notifications.MessagePreviewContainer.transform, "").gameObject;
        notifications.MessagePreviewContent = Label("Content", notifications.MessagePreviewContainer.transform, "").gameObject;

        GameObject startScreen = Make("StartScreen", canvas.transform, false);
        Label("Title", startScreen.transform, "Willkommen bei PictureIT");
        Label("Text", startScreen.transform, "Sie entscheiden, wie die Fotoplattform gehostet wird. Ihre Aufgaben finden Sie im Dashboard.");
        // The start screen's button deactivates it through a persistent listener; phase one also
        // receives the start screen below.
        MakeButton("StartScreenClose", startScreen.transform, "Los geht's").GetComponent<Button>().onClick.AddPersistentListener<bool>(startScreen.SetActive, false);
        taskbar.LoadingScreen = Make("LoadingScreen", canvas.transform, false);
        Label("Text", taskbar.LoadingScreen.transform, "Lädt ...");

        achievments.achvievmentUnlockPopup = MakeImage("AchievementPopup", canvas.transform, false);
        MakeImage("Icon", achievments.achvievmentUnlockPopup.transform, true);
        Label("Title", achievments.achvievmentUnlockPopup.transform, "");
        GameObject achievementEntry = MakeImage("AchievementEntry", prefabs.transform, true);
        MakeImage("Icon", achievementEntry.transform, true);
        Label("Title", achievementEntry.transform, "");
        Label("Description", achievementEntry.transform, "");
        achievments.achievmentObjektList = achievementEntry;
        GameObject achievementsPage = Make("AchievementsPage", canvas.transform, false);
        GameObject achievementsList = Make("AchievementsList", achievementsPage.transform);
        // The close button hides the page; the menu's Erfolge button below shows it again and
        // fills achievementsList.
        MakeButton("AchievementsClose", achievementsPage.transform, "Schließen").GetComponent<Button>().onClick.AddPersistentListener<bool>(achievementsPage.SetActive, false);

        GameObject lessonsLearned = Make("LessonsLearned", canvas.transform);
        LessonsLearnedController lessons = lessonsLearned.AddComponent<LessonsLearnedController>();
        lessons.Window = Make("LessonsWindow", lessonsLearned.transform);
        lessons.Content = Make("LessonsContent", lessons.Window.transform);
        // Closing calls lessons.Show(false); the menu's Erkenntnisse button calls Show(true).
        MakeButton("LessonsClose", lessons.Window.transform, "Schließen").GetComponent<Button>().onClick.AddPersistentListener<bool>(lessons.Show, false);
        lessons.DefeatTextContainerPrefab = MakeImage("DefeatText", prefabs.transform, true);
        MakeImage("Icon", lessons.DefeatTextContainerPrefab.transform, true);
        Label("Text", lessons.DefeatTextContainerPrefab.transform, "");

        // The menu starts inactive; the taskbar's menu button activates it and MenuClose
        // deactivates it.
        GameObject menu = Make("Menu", canvas.transform, false);
        GameMenu gameMenu = menu.AddComponent<GameMenu>();
        gameMenu.overviewPrefab = overviewPrefab;
        gameMenu.TooltipSpam = mail.TooltipSpam;
        gameMenu.ButtonEntscheidung = MakeButton("Entscheidungen", menu.transform, "Entscheidungsübersicht");
        Button achievementsButton = MakeButton("Erfolge", menu.transform, "Erfolge").GetComponent<Button>();
        achievementsButton.onClick.AddPersistentListener<bool>(achievementsPage.SetActive, true);
        // Listeners run in the order added: the page is activated before FillAchivementSite fills
        // achievementsList.
        achievementsButton.onClick.AddPersistentListener<Transform>(achievments.FillAchivementSite, achievementsList.transform);
        GameObject lessonsButton = MakeButton("Erkenntnisse", menu.transform, "Erkenntnisse");
        // Starts locked: a click prints Gesperrt: Erkenntnisse, show appends (gesperrt), and the
        // button is passed to phase two as LessonsLearnedMenuButton.
        lessonsButton.GetComponent<Button>().interactable = false;
        lessonsButton.GetComponent<Button>().onClick.AddPersistentListener<bool>(lessons.Show, true);
        MakeButton("Beenden", menu.transform, "Spiel beenden").GetComponent<Button>().onClick.AddPersistentListener(gameMenu.ExitGame);
        MakeButton("MenuClose", menu.transform, "Zurück zum Spiel").GetComponent<Button>().onClick.AddPersistentListener<bool>(menu.SetActive, false);
        taskbar.menuButton.GetComponent<Button>().onClick.AddPersistentListener<bool>(menu.SetActive, true);

        // Phase two
        storyPhaseOne.EndScreenPrefab = endScreenPrefab;
        storyPhaseOne.StartScreen = startScreen;
        storyPhaseOne.StoryNodeSummaryContainerPrefab = overviewPrefab;
        // Phase two gets templates built by the helpers below plus references to objects made
        // above; its dashboard template shares the rect button.
        storyPhaseTwo.DashboardProgramPrefab = DashboardP2Prefab(prefabs.transform, rectButtonPrefab);
        storyPhaseTwo.incidentDialogPrefab = IncidentDialogPrefab(prefabs.transform);
        storyPhaseTwo.incidentResponseButtonPrefab = MakeButton("IncidentResponse", prefabs.transform, "");
        storyPhaseTwo.incidentResponseButtonPrefab.AddComponent<TooltipUser>();
        storyPhaseTwo.ButtonAnleitungP2 = desktop.ButtonAnleitungP2;
        storyPhaseTwo.EndScreenPrefab = endScreenPrefab;
        storyPhaseTwo.RectButtonPrefab = rectButtonPrefab;
        storyPhaseTwo.MenuObject = menu;
        storyPhaseTwo.SummaryScreenPrefab = overviewPrefab;
        storyPhaseTwo.LessonsLearned = lessonsLearned;
        storyPhaseTwo.LessonsLearnedMenuButton = lessonsButton;
        achievments.StoryManager = storyPhaseOne;

        // Only now do the added components become active in the hierarchy, with every reference
        // above already assigned.
        root.SetActive(true);
        return root;
    }

    private static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the new object keeps its local default position under
        // the parent rather than its world position.
        go.transform.SetParent(parent, false);
        // Objects default to active; templates, popups and screens meant to appear later are
        // created inactive.
        go.SetActive(active);
        return go;
    }

    private static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        // Every label is a child object carrying a TextMeshProUGUI, which is what Commands.Label
        // and Describe read.
        TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static GameObject MakeImage(string name, Transform parent, bool active)
    {
        GameObject go = Make(name, parent, active);
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>A button with its image and, unless text is null, a label child.</summary>
    private static GameObject MakeButton(string name, Transform parent, string text)
    {
        // A button is an Image plus a Button on one object; its Image has no sprite here, so show
        // adds no (Bild: ...) part until a sprite is set.
        GameObject go = MakeImage(name, parent, true);
        go.AddComponent<Button>();
        // With null text there is no Text child, and the button's show label comes from whatever
        // labels are added under it later.
        if (text != null) Label("Text", go.transform, text);
        return go;
    }

    private static GameObject IndicatorButton(string name, Transform parent)
    {
        GameObject go = MakeButton(name, parent, null);
        go.AddComponent<MessageIndicatorController>();
        // The unread badge starts hidden, with the sprite Neu and an empty count label.
        GameObject indicator = MakeImage("UnreadIndicator", go.transform, false);
        indicator.GetComponent<Image>().sprite = Blank("Neu");
        Label("UnreadMessagesNumber", indicator.transform, "");
        return go;
    }

    /// <summary>A panel that the FadeScript slides one screen height down when it closes.</summary>
    private static FadeScript SlideDown(GameObject panel)
    {
        ((RectTransform)panel.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        FadeScript fade = panel.AddComponent<FadeScript>();
        fade.fadeDirectionClockwise = 2;
        return fade;
    }

    private static GameObject Program(string name, Transform programArea)
    {
        GameObject go = Make(name, programArea);
        Icon icon = go.AddComponent<Icon>();
        // The Icon's sprites are named after the program, for example Chat and Chat aktiv.
        icon.Icon_Normal = Blank(name);
        icon.Icon_Active = Blank(name + " aktiv");
        // Unlike SlideDown, the FadeScript keeps its default settings here.
        go.AddComponent<FadeScript>();
        return go;
    }

    private static void CloseButton(GameObject program, GameObject desktop)
    {
        GameObject button = MakeButton("CloseButton", program.transform, "X");
        CloseProgram close = button.AddComponent<CloseProgram>();
        // The close component gets the desktop object before its method is bound to the click.
        close.DesktopGo = desktop;
        button.GetComponent<Button>().onClick.AddPersistentListener(close.closeProgramKlick);
    }

    private static Sprite Blank(string name)
    {
        // A 1x1 texture with a full rect and a centre pivot; sprites differ only in their name,
        // which is what Describe prints.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    private static Sound MakeSound(string name, bool exclusive) =>
        new Sound { name = name, clip = AudioClip.Create(name, 22050, 1, 44100, false), volume = 1f, exclusive = exclusive };

    /// <summary>Sets a private [SerializeField] field, as Unity's inspector does.</summary>
    private static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);

    private static GameObject OverviewPrefab(Transform prefabs)
    {
        GameObject overview = Make("DecisionOverview", prefabs);
        // StoryNodeSummary and DecisionOverviewController share one object, and the close button
        // calls the controller's DestroyWindow.
        StoryNodeSummary summary = overview.AddComponent<StoryNodeSummary>();
        DecisionOverviewController controller = overview.AddComponent<DecisionOverviewController>();
        summary.ScrollViewContent = Make("Content", Make("Scroll", overview.transform).transform);
        MakeButton("OverviewClose", overview.transform, "Schließen").GetComponent<Button>().onClick.AddPersistentListener(controller.DestroyWindow);

        // The decision box template: number and title labels, a cost label nested in costs_group,
        // and two containers for the chosen and the other solutions.
        GameObject box = Make("DecisionBox", prefabs);
        Label("decision_number_value", box.transform, "");
        Label("decision_title_value", box.transform, "");
        Label("costs_value", Make("costs_group", box.transform).transform, "");
        Label("chosen_solution_label", box.transform, "Gewählt:");
        Make("chosen_solution_container", box.transform);
        Label("solutions_label", box.transform, "Weitere Optionen:");
        Make("solutions_container", box.transform);
        summary.StoryNodeSummaryContainerPrefab = box;
        // Round buttons carry a TooltipUser like the solution and incident buttons.
        summary.RoundButtonPrefab = MakeButton("RoundButton", prefabs, "");
        summary.RoundButtonPrefab.AddComponent<TooltipUser>();
        return overview;
    }

    private static GameObject DashboardP2Prefab(Transform prefabs, GameObject rectButtonPrefab)
    {
        GameObject dashboard = Make("DashboardP2", prefabs);
        DashP2Base dashP2 = dashboard.AddComponent<DashP2Base>();
        dashP2.UsersValue = Label("Users", dashboard.transform, "").gameObject;
        dashP2.UserRateValue = Label("UserRate", dashboard.transform, "").gameObject;
        dashP2.IncomeValue = Label("Income", dashboard.transform, "").gameObject;
        dashP2.MoneyValue = Label("Money", dashboard.transform, "").gameObject;
        // The progress bar is a bare Slider, so show lists it as ProgressBar: followed by its
        // value.
        dashP2.ProgressBar = Make("ProgressBar", dashboard.transform);
        dashP2.ProgressBar.AddComponent<Slider>();
        dashP2.PauseButton = MakeButton("PauseButton", dashboard.transform, "Pause");
        // Pause and fast forward each get a text label and an Image child; the label is hidden
        // from show by the insideButton test, and the Image child is listed only if it gets a
        // sprite.
        MakeImage("Image", dashP2.PauseButton.transform, true);
        dashP2.FastForwardButton = MakeButton("FastForwardButton", dashboard.transform, "Vorspulen");
        MakeImage("Image", dashP2.FastForwardButton.transform, true);
        dashP2.ratingTester = Make("RatingTester", dashboard.transform);
        dashP2.ratingTester.AddComponent<Slider>();
        // The rating tester is a slider with a toggle child; clicking the toggle flips isOn, which
        // show prints as an or aus.
        Make("RatingTesterToggle", dashP2.ratingTester.transform).AddComponent<Toggle>();
        Label("ratings_short", dashP2.ratingTester.transform, "");
        Label("ratings_detail", dashP2.ratingTester.transform, "");

        GameObject extension = Make("DashboardP2Extension", dashboard.transform);
        // Same full-screen slide-down panel as the phase one extension.
        SlideDown(extension);
        DashP2Extension dashP2Extension = extension.AddComponent<DashP2Extension>();
        dashP2.extensionPanel = extension;
        dashP2Extension.CycleValue = Label("Cycle", extension.transform, "").gameObject;
        dashP2Extension.ActiveTasks_label = Label("ActiveTasks_label", extension.transform, "Laufende Aufgaben").gameObject;
        dashP2Extension.ActiveTasks = Make("ActiveTasks", extension.transform);
        dashP2Extension.PendingIncidents_label = Label("PendingIncidents_label", extension.transform, "Offene Vorfälle").gameObject;
        dashP2Extension.PendingIncidents = Make("PendingIncidents", extension.transform);
        GameObject activity = Make("DashboardActivity", prefabs);
        MakeImage("Icon", activity.transform, true);
        Label("Text", activity.transform, "");
        dashP2Extension.DashboardActivityPrefab = activity;
        GameObject pending = MakeButton("PendingIncident", prefabs, "");
        // Each pending incident button carries a RemainingTime slider child, listed in show by its
        // value.
        Make("RemainingTime", pending.transform).AddComponent<Slider>();
        dashP2Extension.PendingIncidentPrefab = pending;
        dashP2Extension.iconTask = Blank("Aufgabe");
        dashP2Extension.iconUserRateUp = Blank("Nutzerrate steigt");
        dashP2Extension.iconUserRateDown = Blank("Nutzerrate sinkt");
        dashP2Extension.iconIncomeUp = Blank("Einnahmen steigen");
        dashP2Extension.iconIncomeDown = Blank("Einnahmen sinken");
        return dashboard;
    }

    private static GameObject IncidentDialogPrefab(Transform prefabs)
    {
        GameObject dialog = Make("IncidentDialog", prefabs);
        Transform frame = Make("PopupFrame", Make("Canvas", dialog.transform).transform).transform;
        // Title, text and a remaining-time label sit in the popup frame, the last nested under
        // UserPrompt and ReactionTime.
        Transform reactionTime = Make("ReactionTime", Make("UserPrompt", frame).transform).transform;
        Label("RemainingTime", reactionTime, "");
        Label("Title", frame, "");
        Label("Text", frame, "");
        MakeButton("MinimizeButton", frame, "Minimieren");
        // The ButtonGroup is left empty here.
        Make("ButtonGroup", frame);
        return dialog;
    }
}
