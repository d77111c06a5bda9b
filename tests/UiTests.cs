/*
 * Exercises the game's UI, audio, effects and input components inside a test engine host. Each
 * test builds a small scene in code with the private helpers, drives frames with Engine.Step,
 * Engine.Run or simulated input, and then asserts on component state, the captured log,
 * PlayerPrefs or save files. Make creates UI objects, Overlay fills every component field of an
 * overlay prefab, and Set or Get reach fields by reflection. Scene setup placed inside
 * Engine.Build or Engine.RegisterScene runs before the first assertion. Boot goes further and
 * starts the full game, waiting until a known log line appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelveZo.AssetBundleManagement;
using VelveZo.Core.GameInstancing;
using VelveZo.Save;
using Xunit;

public class UiTests : EngineTest
{
    /// <summary>
    /// Every log message since this instance was created, in order. Boot, the support-link check
    /// and the clear-data check all search it for exact lines.
    /// </summary>
    readonly List<string> _log = new List<string>();

    public UiTests()
    {
        // xUnit makes a fresh UiTests for each test, so each test gets its own _log. This handler
        // is never removed.
        Application.logMessageReceived += (text, stack, type) => _log.Add(text);
    }

    // Starts the game as the player does, with a save (to the main menu) or without (into the first chapter).
    RalraniaGameController Boot(bool withSave)
    {
        // With a save, a default RalraniaMainSaveData is written first so the boot finds it. The
        // callback turns a failed write into a failed test.
        if (withSave) new FileSystemSaveAsyncInterface("gamesave").SaveAsync(new RalraniaMainSaveData(), ok => Assert.True(ok));
        Player.Start();
        // The marker line decides when booting is over. Main-menu loading means the save was
        // found; the progression-manager warning means play began in a scene with no progress yet.
        string until = withSave ? "Loading Main Menu" : "No progression managers found in this scene!";
        // RunUntil returns false if the marker is not logged within the limit of 20. The whole log
        // becomes the assertion message to show where the boot stopped.
        Assert.True(Engine.RunUntil(() => _log.Contains(until), 20), string.Join("\n", _log));
        return (RalraniaGameController)GameManager.main.gameController;
    }

    /// <summary>
    /// Sends a pointer click straight to the target's handlers with ExecuteEvents, without
    /// raycasting. The object is clicked even if nothing on screen covers it.
    /// </summary>
    static void Click(Component target) =>
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

    // An overlay prefab as its scene sets it up: every UI reference on it is a child of the window.
    static T Overlay<T>(string name) where T : Component
    {
        // Overlay scripts look up the UI they control through public fields, so each needs a real
        // object before the overlay's own code runs.
        var prefab = Engine.NewPrefab(name);
        prefab.AddComponent<RectTransform>();
        var overlay = prefab.AddComponent<T>();
        // Only public instance fields whose type derives from Component get filled. Other fields,
        // such as colours or text assets, are left for the test to set.
        foreach (var field in typeof(T).GetFields())
            if (typeof(Component).IsAssignableFrom(field.FieldType))
            {
                var child = Engine.NewPrefab(field.Name);
                child.transform.SetParent(prefab.transform, false);
                // RectTransform gets its own branch because a RectTransform replaces the child's
                // Transform. Any other field type is added by its runtime Type.
                field.SetValue(overlay, field.FieldType == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.AddComponent(field.FieldType));
            }
        return overlay;
    }
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        // Every object starts with a RectTransform, which lets UI layout code and casts to
        // RectTransform work on it.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        // Reuses the component already there when T is RectTransform or Transform, so no duplicate
        // is added. Any other type is added fresh.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Writes a field by name, public or private, on the target's runtime type. This is how the
    /// tests inject references the components keep in non-public fields.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// A key press needs two frames: one with the key held, so down and held checks fire, and one
    /// with it released, so the next Press is a new press.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    /// <summary>
    /// Reads a field by name in the same way as Set, for private state such as a tutorial's spawned
    /// hint.
    /// </summary>
    static object Get(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Collects only Error and Exception messages logged after the call. The list is live, so
    /// assertions made later see everything logged up to that point.
    /// </summary>
    static List<string> Errors()
    {
        var errors = new List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        return errors;
    }

    static Sprite Art(string name)
    {
        // A 1x1 blank texture is enough. The prompt tests compare sprites only by the name given
        // here.
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static Text Label(string name, Transform parent = null) => Make<Text>(name, parent);

    [Fact]
    public void OverlayMenusStackAndCloseFromTheTopWithBack()
    {
        // The stack object is named "Main Menu". The tests depend on it to parent pushed menus and
        // to react to Escape.
        var stack = new GameObject("Main Menu").AddComponent<UIOverlayMenuStack>();
        var a = Make<UIOverlayMenu>("A");
        var b = Make<UIOverlayMenu>("B");

        stack.PushOverlayMenu(a);
        stack.PushOverlayMenu(b);
        Assert.Same(b, stack.CurrentOverlayMenu);
        Assert.Same(stack.transform, b.transform.parent);
        // The newest menu is the last sibling. With A at index 0 and B at index 1, B is drawn
        // above A.
        Assert.Equal(1, b.transform.GetSiblingIndex());
        Assert.True(b.gameObject.activeSelf);

        // Back closes only the top menu. B is destroyed and A, under it, becomes current again.
        Press(KeyCode.Escape);
        Assert.True(b == null);
        Assert.Same(a, stack.CurrentOverlayMenu);

        // Showing replaces every open menu once they have hidden.
        var c = Make<UIOverlayMenu>("C");
        stack.ShowOverlayMenu(c);
        // ShowOverlayMenu lets the open menus hide before replacing them, so A is gone only after
        // these two frames.
        Engine.Step(2);
        Assert.True(a == null);
        Assert.Same(c, stack.CurrentOverlayMenu);
        Assert.False(stack.IsShowingOverlay<UITextDisplayOverlay>());

        Press(KeyCode.Escape);
        Assert.True(c == null);
        Assert.Null(stack.CurrentOverlayMenu);
        // Escape with no menu open is expected to pass without an exception.
        Press(KeyCode.Escape);
    }

    [Fact]
    public void CreditsRollBuildsSectionsScrollsAndUnloadsOnBack()
    {
        UICredits credits = null;
        // The scene body runs when the Credits scene loads. The UICredits script then finds its
        // references already set when it builds the roll.
        Engine.RegisterScene("Credits", scene =>
        {
            credits = Make<UICredits>("Credits Canvas");
            ((RectTransform)credits.transform).sizeDelta = new Vector2(600, 1000);
            // Each line's leading tabs choose its section level, and a line of only whitespace
            // becomes a spacer. Here A is level 0, B is level 1, the " " line is a spacer and C
            // has two tabs.
            credits.CreditsText = new TextAsset("A\n\tB\n \n\t\tC");
            credits.MainCanvasGroup = credits.gameObject.AddComponent<CanvasGroup>();
            credits.FullCreditsTransform = Make<RectTransform>("Full", credits.transform);
            credits.FullCreditsTransform.sizeDelta = new Vector2(600, 500);
            credits.DynamicCreditsParent = Make<RectTransform>("Dynamic", credits.FullCreditsTransform);
            credits.SectionPrototypes = new List<UICreditsSection>();
            for (int i = 0; i < 2; i++)
            {
                var section = Make<UICreditsSection>("Level" + i, credits.DynamicCreditsParent);
                section.text = section.gameObject.AddComponent<Text>();
                section.text.color = i == 1 ? Color.red : Color.white;
                credits.SectionPrototypes.Add(section);
            }
            credits.SpacerPrototype = new GameObject("Spacer", typeof(RectTransform));
            credits.ScrollSpeed = 100f;
        });
        // Loaded additively so it can be unloaded again by name at the end.
        SceneManager.LoadSceneAsync("Credits", LoadSceneMode.Additive);
        Engine.Step(2);

        // Only active children count, which leaves out the two section prototypes under the same
        // parent.
        var built = credits.DynamicCreditsParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        // Built sections are named after their text, and the spacer is a clone of SpacerPrototype.
        // C has two tabs but there are only prototypes 0 and 1, so the assertions below expect it
        // to use the red level-1 prototype, like B, while A stays on the white level-0 one.
        Assert.Equal(new[] { "A", "B", "Spacer(Clone)", "C" }, built.Select(t => t.name));
        Assert.Equal("C", built[3].GetComponent<UICreditsSection>().text.text);
        Assert.Equal(Color.red, built[3].GetComponent<UICreditsSection>().text.color);
        Assert.Equal(Color.red, built[1].GetComponent<UICreditsSection>().text.color);
        Assert.NotEqual(Color.red, built[0].GetComponent<UICreditsSection>().text.color);

        // Starts one screen below and rises at ScrollSpeed.
        float start = credits.FullCreditsTransform.anchoredPosition.y;
        // At ScrollSpeed 100, one second should raise the roll by about 100. The 90–110 range
        // allows for frame timing.
        Engine.Run(1f);
        Assert.InRange(credits.FullCreditsTransform.anchoredPosition.y - start, 90f, 110f);
        Assert.Equal(1f, credits.MainCanvasGroup.alpha);

        // Back leaves the credits. After half a second the scene must no longer be loaded.
        Press(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.False(SceneManager.GetSceneByName("Credits").isLoaded);
    }

    static AudioSource Sound(GameObject on)
    {
        var source = on.AddComponent<AudioSource>();
        source.playOnAwake = false;
        // Five seconds long and not played on awake, so isPlaying is true only when UI code plays
        // the sound.
        source.clip = AudioClip.Create("blip", 5f);
        return source;
    }

    [Fact]
    public void ControllerMovesSelectionThroughAGroupSubmitsCancelsAndScrolls()
    {
        UIGroup group = null;
        ScrollRect scroll = null;
        var buttons = new Button[3];
        int clicks = 0, cancels = 0;
        // The UIInputModule reads movement from the named axes and buttons, which the test then
        // drives with Input.SetAxis and Input.SetButton.
        Engine.Build(() =>
        {
            var module = Make<UIInputModule>("Message Screen");
            module.horizontalAxis = "Horizontal"; module.verticalAxis = "Vertical";
            module.submitButton = "Submit"; module.cancelButton = "Cancel";
            group = Make<UIGroup>("Group", module.transform);
            group.gameObject.AddComponent<CanvasGroup>();
            scroll = Make<ScrollRect>("Scroll", group.transform);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(300, 250);
            scroll.content = Make<RectTransform>("Content", scroll.transform);
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = Make<Button>("Item" + i, scroll.content);
                // The items are 150 apart in a 250-high viewport, so selecting the last one needs
                // the ScrollRect content to move.
                buttons[i].transform.localPosition = new Vector3(0, -150 * i, 0);
                ((RectTransform)buttons[i].transform).sizeDelta = new Vector2(300, 50);
                var audio = buttons[i].gameObject.AddComponent<ButtonAudio>();
                audio.onSelect = Sound(buttons[i].gameObject);
                audio.onSubmit = Sound(buttons[i].gameObject);
                audio.onCancel = Sound(buttons[i].gameObject);
                // Each button counts cancels through its OnCancelHandler event, so one Cancel
                // press should raise the counter by exactly one.
                buttons[i].gameObject.AddComponent<OnCancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
                buttons[i].GetComponent<OnCancelHandler>().onCancel.AddListener(() => cancels++);
            }
            buttons[2].onClick.AddListener(() => clicks++);
            var to = module.gameObject.AddComponent<ScrollToActive>();
            to.eventSystem = module.GetComponent<EventSystem>();
            to.scrollRect = scroll;
            // The group selects this button when it finishes appearing.
            group.defaultButton = buttons[0].gameObject;
            // Starting inactive lets Enable(true) below show the whole appear path, fade included.
            group.gameObject.SetActive(false);
        });

        // The group fades in real time while the game is paused, then selects its default silently.
        Time.timeScale = 0f;
        // With timeScale at 0 the fade must use unscaled time. Otherwise alpha would stay at its
        // start value.
        group.Enable(true);
        Engine.Step();
        // One frame in, alpha must lie strictly between the ends, which shows the fade is gradual
        // and not a jump.
        Assert.InRange(group.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Engine.Run(0.3f);
        Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
        Assert.Same(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
        // A default selection made by the group plays no select sound. Only a move by the player
        // plays one.
        Assert.False(buttons[0].GetComponent<ButtonAudio>().onSelect.isPlaying);

        // One move per push: a held stick moves once, and only after it returns near centre again.
        Input.SetAxis("Vertical", -0.8f);
        // The stick is held past the move threshold for five frames but must move the selection
        // only once, to item 1, with its sound.
        Engine.Step(5);
        Assert.Same(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.True(buttons[1].GetComponent<ButtonAudio>().onSelect.isPlaying);
        // -0.45 is not near enough to centre to count as released. Pushing to -0.8 again must not
        // move the selection.
        Input.SetAxis("Vertical", -0.45f);
        Engine.Step();
        Input.SetAxis("Vertical", -0.8f);
        Engine.Step();
        Assert.Same(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
        // A true return to 0 re-arms the stick, so the next push moves to item 2.
        Input.SetAxis("Vertical", 0f);
        Engine.Step();
        Input.SetAxis("Vertical", -0.8f);
        Engine.Step();
        Assert.Same(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
        // ScrollToActive is expected to scroll the content so the newly selected bottom item is in
        // view, giving a content y of 100.
        Assert.Equal(100f, scroll.content.localPosition.y, 3);

        // Submit clicks the selected item 2. Cancel then fires its cancel handler and plays its
        // cancel sound, each exactly once.
        Input.SetButton("Submit", true);
        Engine.Step();
        Input.SetButton("Cancel", true);
        Engine.Step();
        Assert.Equal(1, clicks);
        Assert.Equal(1, cancels);
        Assert.True(buttons[2].GetComponent<ButtonAudio>().onCancel.isPlaying);

        // Lost selection comes back to the last item on a d-pad press; fading out deactivates, unless the
        // group is shown again before the fade ends.
        EventSystem.current.SetSelectedGameObject(null);
        // A newly attached InControl device's d-pad press must restore a lost selection to the
        // last selected item, not to the group default.
        var pad = new UnityInputDevice("Pad");
        InputManager.AttachDevice(pad);
        pad.GetControl(InputControlType.DPadY).SetValue(1f);
        Engine.Step();
        Assert.Same(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
        // Re-enabling 0.1s into the fade-out must cancel the pending deactivation. The group stays
        // active and returns to full alpha.
        group.Enable(false);
        Engine.Run(0.1f);
        group.Enable(true);
        Engine.Run(0.3f);
        Assert.True(group.gameObject.activeSelf);
        Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
        // A fade-out left to finish deactivates the group's GameObject.
        group.Enable(false);
        Engine.Run(0.3f);
        Assert.False(group.gameObject.activeSelf);
    }

    /// <summary>
    /// Distinct colours per role let each Button colour slot be checked separately.
    /// </summary>
    static UIColorScheme Scheme(Color main)
    {
        var scheme = ScriptableObject.CreateInstance<UIColorScheme>();
        scheme.MainColor = main;
        scheme.ButtonPressedColor = Color.black;
        scheme.ButtonHighlightColor = Color.yellow;
        scheme.ButtonDisabledColor = Color.gray;
        return scheme;
    }

    [Fact]
    public void ColourSchemesAndLayoutHelpersSetWhatTheyOwn()
    {
        UIColorizer colorizer = null;
        EvenSpacing spacing = null;
        GridLayoutGroup grid = null;
        LayoutElement element = null;
        Engine.Build(() =>
        {
            colorizer = Make<UIColorizer>("Title");
            colorizer.gameObject.AddComponent<Button>();
            colorizer.gameObject.AddComponent<Image>();
            colorizer.TextComponent = Label("Caption", colorizer.transform);
            // Button and Image both take MainColor. The child Text is not expected to, because
            // only button and image colouring are switched on.
            colorizer.ColorizeButton = colorizer.ColorizeImage = true;
            // The scheme is injected into the private field before Start, so the first refresh
            // reads it. Assigning the ColorScheme property later re-applies at once.
            Set(colorizer, "_colorScheme", Scheme(Color.red));

            spacing = Make<EvenSpacing>("Row");
            spacing.Offset = new Vector3(0, -50, 0);
            // EvenSpacing places child i at i × Offset, so Child2 lands at 2 × (0, -50, 0) = (0,
            // -100, 0).
            for (int i = 0; i < 3; i++) new GameObject("Child" + i).transform.SetParent(spacing.transform, false);

            grid = Make<GridLayoutGroup>("Grid");
            ((RectTransform)grid.transform).sizeDelta = new Vector2(1000, 400);
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = 3;
            grid.spacing = new Vector2(20, 10);
            // UIDynamicGridSize fills the width with the fixed column count: (1000 − 2 × 20
            // spacing) / 3 = 320 per cell.
            grid.gameObject.AddComponent<UIDynamicGridSize>();

            element = Make<LayoutElement>("Badge");
            ((RectTransform)element.transform).sizeDelta = new Vector2(50, 100);
            element.preferredWidth = 0;
            // DynamicAspectRatioLayout sets preferredWidth from the height: 100 × 1.5 = 150. The
            // test also expects minWidth to be left at -1.
            var aspect = element.gameObject.AddComponent<DynamicAspectRatioLayout>();
            aspect.Ratio = 1.5f;
        });
        Engine.Step();

        var button = colorizer.GetComponent<Button>();
        Assert.Equal(Color.red, button.colors.normalColor);
        Assert.Equal(Color.black, button.colors.pressedColor);
        Assert.Equal(Color.gray, button.colors.disabledColor);
        Assert.Equal(Color.red, colorizer.GetComponent<Image>().color);
        Assert.NotEqual(Color.red, colorizer.TextComponent.color);
        // Replacing the scheme through the property recolours the button at once, without waiting
        // a frame.
        colorizer.ColorScheme = Scheme(Color.blue);
        Assert.Equal(Color.blue, button.colors.normalColor);

        Assert.Equal(new Vector3(0, -100, 0), spacing.transform.GetChild(2).localPosition);
        Assert.Equal(new Vector2(320, 100), grid.cellSize);
        Assert.Equal(150f, element.preferredWidth);
        Assert.Equal(-1f, element.minWidth);

        // A target that moves without changing size is still followed.
        RectTransform target = null, follower = null;
        Engine.Build(() =>
        {
            target = Make<RectTransform>("Target");
            follower = Make<AnimateRectToRect>("Follower").GetComponent<RectTransform>();
            follower.GetComponent<AnimateRectToRect>().targetTransform = target;
        });
        // The follower settles on the target's first rect before the target moves. Only the later
        // move can then be followed.
        Engine.Step(2);
        target.anchoredPosition = new Vector2(40, -30);
        Engine.Run(1f);
        Assert.True(Vector2.Distance(new Vector2(40, -30), follower.anchoredPosition) < 0.01f);
    }

    [Fact]
    public void LetterboxEngagesItsBarsAndIsBuiltWhenTheSceneHasNone()
    {
        // Creating the Letterbox in the scene makes it the instance Letterbox.main returns.
        var scene = Make<Letterbox>("Letterbox");
        Letterbox.main.Enable(true);
        Assert.True(scene.GetComponent<Animator>().GetBool("Engaged"));
        Assert.True(scene.isEnabled);
        // The test expects the letterbox object placed at (10000, 10000, 0) once enabled.
        Assert.Equal(new Vector3(10000, 10000, 0), scene.transform.position);
        Letterbox.main.Enable(false);
        Assert.False(scene.isEnabled);

        // After the scene's letterbox is destroyed, Letterbox.main must build a new one instead of
        // returning the destroyed object.
        UnityEngine.Object.Destroy(scene.gameObject);
        Engine.Step();
        Letterbox.main.Enable(true);
        Assert.True(Letterbox.main.isEnabled);
        Assert.NotSame(scene, Letterbox.main);
    }

    [Fact]
    public void PromptsFollowTheActiveDeviceAndControlMode()
    {
        // Must be created before the prompts run, so that any error they log fails the later
        // Assert.Empty check.
        var errors = Errors();
        var db = ScriptableObject.CreateInstance<ControllerButtonSpriteManager>();
        var sprites = new ControllerSpritesEntry { keyboardSprite = Art("key"), xboxSprite = Art("xbox"), psSprite = Art("ps"), genericSprite = Art("pad") };
        db.Add(sprites);
        // ControllerButtonSprite loads its sprite table from this Resources path. Registering it
        // first makes the prompt use the table above.
        Engine.RegisterResource("SingletonAssets/ControllerButtonSpriteManager", db);
        var prompt = Make<ControllerButtonSprite>("Prompt");

        var hintPrefab = Engine.NewPrefab("Hint");
        hintPrefab.AddComponent<Animator>();
        hintPrefab.AddComponent<CanvasGroup>();
        OverheadTutorial tutorial = null;
        Engine.Build(() =>
        {
            tutorial = Make<OverheadTutorial>("Door");
            tutorial.tutorialUIPrefab = hintPrefab.GetComponent<Animator>();
            // The entry's animation names are state names. The hint's animator must be in KeyE for
            // keyboard and PadX for controller.
            tutorial.tutorials.Add(new TutorialEntry { id = "open", keyboardAnimation = "KeyE", xboxAnimation = "PadX" });
        });
        Engine.Step();
        Assert.Equal("key", prompt.GetComponent<Image>().sprite.name);
        Assert.Equal(ControlMode.KeyboardMouse, ControlModeManager.main.controlMode);
        tutorial.TriggerTutorial("open");
        var hint = (Animator)Get(tutorial, "_tutorialUI");
        // _tutorialUI is the hint instance spawned from tutorialUIPrefab. It is read by reflection
        // because the field is private.
        Assert.True(hint.GetCurrentAnimatorStateInfo(0).IsName("KeyE"));

        // A press on a pad switches to controller mode; the hint replays with the pad's art.
        var pad = new UnityInputDevice("Pad") { DeviceStyle = InputDeviceStyle.PlayStation4 };
        InputManager.AttachDevice(pad);
        // One button press on the pad must switch the control mode, and the active hint must swap
        // to its controller animation in the same frame.
        pad.Action1.SetState(true);
        Engine.Step();
        Assert.Equal(ControlMode.Controller, ControlModeManager.main.controlMode);
        Assert.True(hint.GetCurrentAnimatorStateInfo(0).IsName("PadX"));
        // The prompt picks its sprite when enabled, so it is toggled off and on to read the
        // PlayStation art for the PS4-style pad.
        prompt.gameObject.SetActive(false);
        prompt.gameObject.SetActive(true);
        Assert.Equal("ps", prompt.GetComponent<Image>().sprite.name);

        // A device of another kind keeps the sprite it has.
        var other = new InputDevice("Other") { DeviceStyle = InputDeviceStyle.XboxOne };
        // This device is a plain InputDevice, not a UnityInputDevice. Its press must not replace
        // the PlayStation sprite.
        InputManager.AttachDevice(other);
        other.Action2.SetState(true);
        Engine.Step();
        prompt.gameObject.SetActive(false);
        prompt.gameObject.SetActive(true);
        Assert.Equal("ps", prompt.GetComponent<Image>().sprite.name);

        // Any keyboard key switches back to keyboard-and-mouse, and the hint must return to KeyE.
        Input.SetKey(KeyCode.Space, true);
        Engine.Step();
        Assert.Equal(ControlMode.KeyboardMouse, ControlModeManager.main.controlMode);
        Assert.True(hint.GetCurrentAnimatorStateInfo(0).IsName("KeyE"));
        Assert.Empty(errors);

        // An interactable's prompt follows its target and shows how close the player is.
        var promptPrefab = Engine.NewPrefab("Button Prompt");
        promptPrefab.AddComponent<Animator>();
        new GameObject("Label", typeof(Text)).transform.SetParent(promptPrefab.transform, false);
        // The prompt is used through a clone of the prefab, with its Label child, as the game
        // would spawn it.
        var label = UnityEngine.Object.Instantiate(promptPrefab.AddComponent<ButtonPrompt>());
        var door = new GameObject("Door").transform;
        label.SetTargetObject(door);
        label.label = "Open";
        door.position = new Vector3(4, 2, 0);
        Engine.Step();
        // After one frame the label's position must equal the target's world position.
        Assert.Equal(door.position, label.transform.position);
        Assert.Equal("Open", label.GetComponentInChildren<Text>().text);
        label.OnNearby();
        // OnNearby is expected to set the animator's ProximityRank to 1.
        Assert.Equal(1, label.GetComponent<Animator>().GetInteger("ProximityRank"));

        // Under a camera rig it follows after each camera update, until it is destroyed.
        VelveZo.CameraRig.CameraRig rig = null;
        Engine.Build(() =>
        {
            rig = new GameObject("Rig").AddComponent<VelveZo.CameraRig.CameraRig>();
            rig.cameraRef = new GameObject("Camera").AddComponent<Camera>();
        });
        // With a camera rig present, the prompt updates after each camera move. One frame must
        // carry it to the door's new x of 5.
        rig.CutToAt(Vector3.zero, Quaternion.identity);
        door.position = new Vector3(5, 2, 0);
        Engine.Step();
        Assert.Equal(door.position, label.transform.position);
        var labelTransform = label.transform;
        UnityEngine.Object.Destroy(label.gameObject);
        Engine.Step();
        door.position = new Vector3(6, 2, 0);
        Engine.Step();
        // Once the prompt is destroyed, nothing moves its transform. It keeps the last followed
        // position, (5, 2, 0), while the door goes on to x 6.
        Assert.Equal(new Vector3(5, 2, 0), labelTransform.position);

        // ActivateBasedOnDevice compares TestString with the device model regardless of case.
        // "IPAD" matches "iPad8,1" and stays active, while "iphone" does not match, so OnNoMatch
        // disables that object.
        SystemInfo.SetDeviceModel("iPad8,1");
        var tabletOnly = Make<ActivateBasedOnDevice>("Tablet Only");
        tabletOnly.TestString = "IPAD";
        tabletOnly.OnNoMatch = ActivateBasedOnDevice.ActivateCommand.DisableGameObject;
        var phoneOnly = Make<ActivateBasedOnDevice>("Phone Only");
        phoneOnly.TestString = "iphone";
        phoneOnly.OnNoMatch = ActivateBasedOnDevice.ActivateCommand.DisableGameObject;
        Engine.Step();
        Assert.True(tabletOnly.gameObject.activeSelf);
        Assert.False(phoneOnly.gameObject.activeSelf);
    }

    [Fact]
    public void DisplaySettingsChangeTheScreenAndAreSaved()
    {
        // Two screen modes, both at 60 Hz, which the resolution slider lists.
        Screen.SetResolutions(new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 2560, height = 1440, refreshRate = 60 });
        ResolutionSetting setting = null;
        Toggle windowed = null;
        Engine.Build(() =>
        {
            setting = Make<ResolutionSetting>("Resolution");
            setting.gameObject.AddComponent<Slider>();
            setting.resolutionText = Label("Value", setting.transform);
            setting.applyText = Label("Apply", setting.transform);
            windowed = Make<Toggle>("Windowed");
            var toggle = windowed.gameObject.AddComponent<WindowedToggle>();
            windowed.onValueChanged.AddListener(toggle.SetWindowed);
        });
        Engine.Step();

        var slider = setting.GetComponent<Slider>();
        // With two listed modes the test expects a maxValue of 2, starting on the first mode.
        Assert.Equal(2f, slider.maxValue);
        Assert.Equal(0f, slider.value);
        Assert.Equal("1920 x 1080", setting.resolutionText.text);
        // Before any device is used, the apply hint shows the keyboard-and-mouse wording.
        Assert.Equal("Click or ENTER to apply", setting.applyText.text);

        // Choosing a mode other than the current one shows the apply hint. Choosing the applied
        // mode again hides it.
        setting.SetSetting(1);
        Assert.Equal("2560 x 1440", setting.resolutionText.text);
        Assert.True(setting.applyText.gameObject.activeSelf);
        // Applying changes the screen and stores the choice in PlayerPrefs, height under
        // "resolution_height".
        setting.ApplySetting();
        Assert.Equal(2560, Screen.currentResolution.width);
        Assert.Equal(60, Screen.currentResolution.refreshRate);
        Assert.Equal(1440, PlayerPrefs.GetInt("resolution_height"));
        setting.SetSetting(1);
        Assert.False(setting.applyText.gameObject.activeSelf);

        var pad = new UnityInputDevice("Pad");
        InputManager.AttachDevice(pad);
        // A pad press switches the apply hint to the controller wording.
        pad.Action1.SetState(true);
        Engine.Step();
        Assert.Equal("Press A to apply", setting.applyText.text);

        Assert.False(windowed.isOn);
        // Setting isOn raises onValueChanged, which calls SetWindowed. Full screen goes off and
        // "is_windowed" is stored as 1.
        windowed.isOn = true;
        Assert.False(Screen.fullScreen);
        Assert.Equal(1, PlayerPrefs.GetInt("is_windowed"));
    }

    [Fact]
    public void ResolutionFallsBackToTheSavedChoiceWhenTheDisplayModeIsNotListed()
    {
        Screen.SetResolutions(new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 2560, height = 1440, refreshRate = 144 });
        // The saved choice is a 2560 × 1440 mode at 144 Hz, while the display reports a different
        // current mode.
        PlayerPrefs.SetInt("resolution_width", 2560);
        PlayerPrefs.SetInt("resolution_height", 1440);
        PlayerPrefs.SetInt("resolution_refresh", 144);
        ResolutionSetting setting = null;
        Engine.Build(() =>
        {
            setting = Make<ResolutionSetting>("Resolution");
            setting.gameObject.AddComponent<Slider>();
            setting.resolutionText = Label("Value", setting.transform);
            setting.applyText = Label("Apply", setting.transform);
        });

        // No Step is run: Build alone must leave the slider on index 1 of a list whose maxValue is
        // 1, with the label text shown.
        Assert.Equal(1f, setting.GetComponent<Slider>().value);
        Assert.Equal(1f, setting.GetComponent<Slider>().maxValue);
        Assert.Equal("1920 x 1080", setting.resolutionText.text);
    }

    [Fact]
    public void AudioSwitchesDriveTheMixerAndMusicLayersCrossfade()
    {
        var audio = new AudioManager();
        // Turning music off is expected to drive the mixer's MusicVolume to -80, and effects on to
        // hold EffectsVolume at 0.
        audio.MusicEnabled = false;
        audio.EffectsEnabled = true;
        Assert.True(audio.Mixer.GetFloat("MusicVolume", out float music));
        Assert.Equal(-80f, music);
        Assert.True(audio.Mixer.GetFloat("EffectsVolume", out float effects));
        Assert.Equal(0f, effects);
        Assert.Equal("Music", audio.MusicMixerGroup.name);
        Assert.Equal("Effects", audio.EffectsMixerGroup.name);
        Assert.Equal("Flute and Strings", audio.StringsMixerGroup.name);

        MusicManager manager = null;
        Engine.Build(() =>
        {
            manager = Make<MusicManager>("Music");
            // Each layer has a pair, such as drums and drums2, so one source can play while the
            // other waits to take over.
            foreach (var field in new[] { "drums", "strings", "drone", "brass", "drums2", "strings2", "drone2", "brass2" })
            {
                var source = Sound(new GameObject(field));
                source.volume = 0f;
                Set(manager, field, source);
            }
        });
        Engine.Step();
        // Fades drums in over 2s to a volume of 0.5. At 1s it should be about halfway, 0.25,
        // within the 0.2–0.3 range.
        MusicManager.main.SyncedPlayDrums(AudioClip.Create("A", 30f), 2f);
        Assert.True(manager.drums.isPlaying);
        Engine.Run(1f);
        Assert.InRange(manager.drums.volume, 0.2f, 0.3f);
        Engine.Run(1.1f);
        Assert.Equal(0.5f, manager.drums.volume);

        // The next clip starts on the idle source in step with the playing one.
        MusicManager.main.SyncedPlayDrums(AudioClip.Create("B", 30f), 1f);
        Assert.Equal("B", manager.drums2.clip.name);
        Assert.True(manager.drums2.timeSamples > 0);
        Assert.InRange(manager.drums2.timeSamples, manager.drums.timeSamples - 2, manager.drums.timeSamples + 2);
        Engine.Run(1.1f);
        Assert.Equal(0f, manager.drums.volume);
        Assert.Equal(0.5f, manager.drums2.volume);
    }

    static Material Mat(string property, float value)
    {
        // A material from the "Effect" shader carries the named float, so tests can read what each
        // effect writes.
        var material = new Material(Shader.Find("Effect"));
        material.SetFloat(property, value);
        return material;
    }

    [Fact]
    public void EffectsDriveWhatTheyOwnFrameByFrame()
    {
        // WriteSpriteController loads this material by resource path. Its stored _Progress of 1
        // must be reset to 0 when the fade starts.
        Engine.RegisterResource("WriteEffects/InkSplaterDraw", Mat("_Progress", 1f));
        var ink = Make<SpriteRenderer>("Ink").gameObject.AddComponent<WriteSpriteController>();
        var inkMaterial = ink.GetComponent<Renderer>().material;
        ink.RunFadeInAnimation();
        Engine.Run(0.4f);
        // Progress still reads 0 at 0.4s, about 0.5 at 2.0s and exactly 1 at 3.6s, where it must
        // be clamped and not overshoot.
        Assert.Equal(0f, inkMaterial.GetFloat("_Progress"));
        Engine.Run(1.6f);
        Assert.InRange(inkMaterial.GetFloat("_Progress"), 0.45f, 0.55f);
        Engine.Run(1.6f);
        Assert.Equal(1f, inkMaterial.GetFloat("_Progress"));

        FadeParticle particles = null;
        ParticleSystem ember = null;
        Engine.Build(() =>
        {
            particles = Make<FadeParticle>("Embers");
            ember = Make<ParticleSystem>("Ember", particles.transform);
        });
        // FadeEmission is a coroutine and must be started on the component. The rate is expected
        // between 7 and 8 halfway through the 1s fade and exactly 5 at the end.
        particles.StartCoroutine(particles.FadeEmission(0.5f, 1f));
        Engine.Run(0.5f);
        Assert.InRange(ember.emission.rateOverTime.constant, 7f, 8f);
        Engine.Run(0.6f);
        Assert.Equal(5f, ember.emission.rateOverTime.constant);

        var prefab = Engine.NewPrefab("Puff").AddComponent<ParticleSystem>();
        prefab.loop = false;
        // A non-looping half-second effect. SpawnParticles creates it as a child, and it must be
        // gone after 1.5s.
        prefab.duration = prefab.startLifetime = 0.5f;
        var spawner = Make<SpawnParticles>("Spawner");
        spawner.ParticlesPrefab = prefab;
        Engine.Step();
        Assert.Equal(1, spawner.transform.childCount);
        Engine.Run(1.5f);
        Assert.Equal(0, spawner.transform.childCount);

        var wobble = Make<Wobble>("Sign");
        wobble.wobbleSpeed = Mathf.PI;
        wobble.wobbleAmount = 30f;
        Engine.Step(3);
        // The expected rotation is sin(Time.time × wobbleSpeed) × wobbleAmount degrees about
        // Vector3.back. After three frames it must differ from identity by more than 20 degrees.
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(Mathf.Sin(Time.time * Mathf.PI) * 30f, Vector3.back), wobble.transform.rotation) < 0.5f);
        Assert.True(Quaternion.Angle(Quaternion.identity, wobble.transform.rotation) > 20f);

        GlowingObject glow = null;
        Light light = null;
        Engine.Build(() =>
        {
            glow = Make<GlowingObject>("Lamp");
            Make<SpriteRenderer>("Shade", glow.transform).sharedMaterial = Mat("_Intensity", 0f);
            light = Make<Light>("Bulb", glow.transform);
            glow.lightMultiplier = 0.5f;
            glow.startingColor = Color.yellow;
        });
        var shade = glow.GetComponentInChildren<SpriteRenderer>().material;
        Assert.Equal(Color.yellow, shade.color);
        glow.intensity = 2f;
        Assert.Equal(2f, shade.GetFloat("_Intensity"));
        // The light's intensity is glow intensity × lightMultiplier: 2 × 0.5 = 1.
        Assert.Equal(1f, light.intensity);
        // Fades from 2 to 0 over 1s. At 0.5s the shade is near 1, and after 1.1s the light is at
        // 0.
        glow.FadeIntensity(0f, 1f);
        Engine.Run(0.5f);
        Assert.InRange(shade.GetFloat("_Intensity"), 0.9f, 1.1f);
        Engine.Run(0.6f);
        Assert.Equal(0f, light.intensity);

        // With constant update, a value set while the shade was hidden reaches it once shown again.
        glow.constantUpdate = true;
        glow.intensity = 3f;
        var shadeObject = glow.GetComponentInChildren<SpriteRenderer>().gameObject;
        // The shade is hidden while intensity changes from 3 to 0.25. Constant update must write
        // 0.25 the first frame it is active again.
        shadeObject.SetActive(false);
        glow.intensity = 0.25f;
        shadeObject.SetActive(true);
        Engine.Step();
        Assert.Equal(0.25f, shade.GetFloat("_Intensity"));

        // Before any intensity is set, constant update applies nothing and a fade starts from full glow.
        GlowingObject candle = null;
        Light flame = null;
        Engine.Build(() =>
        {
            candle = Make<GlowingObject>("Candle");
            flame = Make<Light>("Flame", candle.transform);
            candle.constantUpdate = true;
        });
        Engine.Step();
        // With no intensity ever set, the light keeps its own 1. A fade to 0 over 1s then passes
        // about 0.5 at the halfway point.
        Assert.Equal(1f, flame.intensity);
        candle.FadeIntensity(0f, 1f);
        Engine.Run(0.5f);
        Assert.InRange(flame.intensity, 0.4f, 0.6f);
    }

    [Fact]
    public void InkRevealEndsDrawnOrHiddenEvenWithNoAnimationTime()
    {
        // Text reveals load this material. It starts at 0.7, so reading 0 below proves the exit
        // fade wrote it.
        Engine.RegisterResource("WriteEffects/Quote", Mat("_Progress", 0.7f));
        WriteSpriteController shown = null, hidden = null;
        Engine.Build(() =>
        {
            hidden = Make<Text>("Quote").gameObject.AddComponent<WriteSpriteController>();
            hidden.exitFade = true;
            hidden.animTime = 0f;
            shown = Make<Image>("Splat").gameObject.AddComponent<WriteSpriteController>();
            // With setMaterials off, the Image's own material is used; it starts at 0.3. With
            // animTime 0 both reveals must still finish, exitFade at 0 and the plain reveal at 1.
            shown.setMaterials = false;
            shown.GetComponent<Image>().material = Mat("_Progress", 0.3f);
            shown.animTime = 0f;
        });
        hidden.RunFadeInAnimation();
        shown.RunFadeInAnimation();
        Engine.Run(0.6f);
        Assert.Equal(0f, hidden.GetComponent<Text>().material.GetFloat("_Progress"));
        Assert.Equal(1f, shown.GetComponent<Image>().material.GetFloat("_Progress"));
    }

    [Fact]
    public void DebugToolsShowLogLinesVersionsAndSettings()
    {
        // Builds a console with a two-line limit, a 1s fade delay and one line template under
        // ConsoleParent. The console is expected to fill its pool from that template.
        DebugConsole Console()
        {
            DebugConsole built = null;
            Engine.Build(() =>
            {
                built = Make<DebugConsole>("Console");
                built.MaxLineCount = 2;
                built.FadeDelay = 1f;
                built.ConsoleParent = new GameObject("Lines", typeof(RectTransform));
                built.ConsoleParent.transform.SetParent(built.transform, false);
                var line = Make<DebugConsoleLine>("Line", built.ConsoleParent.transform);
                line.CanvasGroup = line.gameObject.AddComponent<CanvasGroup>();
                line.MessageText = line.gameObject.AddComponent<Text>();
            });
            return built;
        }
        // The console keeps itself only in debug builds. The later release-build check expects it
        // to destroy itself within a frame.
        Engine.DebugBuild = true;
        var console = Console();
        var lines = console.GetComponentsInChildren<DebugConsoleLine>(true);
        Assert.Equal(2, lines.Length);
        Assert.False(console.ConsoleParent.activeSelf);
        // With MaxLineCount 2, three messages keep only the last two, newest first. The error
        // "broken" is dropped, the warning gets the amber colour tag and the plain log gets white.
        Debug.LogError("broken");
        Debug.Log("one");
        Debug.LogWarning("two");
        Assert.Equal("<color=#FFBB00>two</color>", lines[0].MessageText.text);
        Assert.Equal("<color=white>one</color>", lines[1].MessageText.text);
        // C toggles the console's line panel, which starts hidden.
        Press(KeyCode.C);
        Assert.True(console != null && console.ConsoleParent.activeSelf);
        // Lines fade out FadeDelay after they appear.
        Engine.Run(2f);
        Assert.False(lines[0].gameObject.activeSelf);

        // Not a debug build: the console removes itself.
        Engine.DebugBuild = false;
        var release = Console();
        Engine.Step();
        Assert.True(release == null);

        // Asked for where the scene has none, the console is made with its parent and lines.
        UnityEngine.Object.Destroy(console.gameObject);
        Engine.Step();
        Engine.DebugBuild = true;
        // DebugConsole.instance must create a console when none exists. That console must take
        // later messages and toggle like a scene-built one.
        var made = DebugConsole.instance;
        Debug.Log("three");
        made.Toggle();
        Assert.True(made.ConsoleParent.activeSelf);
        Assert.Equal("<color=white>three</color>", made.GetComponentInChildren<DebugConsoleLine>().MessageText.text);
        Engine.DebugBuild = false;

        var version = Make<Text>("Version");
        version.gameObject.SetActive(false);
        version.gameObject.AddComponent<VersionText>();
        version.gameObject.AddComponent<SimpleVersionText>();
        var full = Make<Text>("Full Version");
        full.gameObject.SetActive(false);
        full.gameObject.AddComponent<VersionText>();
        // versionOnly is set before activation because VersionText writes on enable. The full form
        // appends SCHEME and OPTIONS lines, which are empty here.
        version.GetComponent<VersionText>().versionOnly = true;
        version.gameObject.SetActive(true);
        full.gameObject.SetActive(true);
        Assert.Equal(Application.version, version.text);
        Assert.Equal(Application.version + "\nSCHEME: \nOPTIONS: \n", full.text);

        // Two flags are set so the debug list has known entries with both values. The expected
        // names come from GlobalVariableManager, in its own order.
        GlobalVariableManager.main.SetFlag("ui_lantern", true);
        GlobalVariableManager.main.SetFlag("ui_gate", false);
        var flags = GlobalVariableManager.main.GetVariableNameList(typeof(bool));
        RectTransform panel = null;
        FlagToggle first = null;
        Engine.Build(() =>
        {
            panel = Make<RectTransform>("Flags");
            first = Make<Toggle>("Flag", panel).gameObject.AddComponent<FlagToggle>();
            first.gameObject.AddComponent<Text>();
            first.GetComponent<Toggle>().onValueChanged.AddListener(first.OnToggle);
            // PopulateFlagUI makes one toggle per boolean variable from this first toggle. Each
            // label and isOn must match its flag.
            Make<PopulateFlagUI>("Debug Flags").first = first;
        });
        Engine.Step();
        var toggles = panel.GetComponentsInChildren<FlagToggle>();
        Assert.Equal(flags, toggles.Select(t => t.GetComponent<Text>().text));
        Assert.All(toggles, t => Assert.Equal(GlobalVariableManager.main.GetFlag(t.flag), t.GetComponent<Toggle>().isOn));
        Assert.Contains(toggles, t => t.flag == "ui_lantern" && t.GetComponent<Toggle>().isOn);
        bool was = GlobalVariableManager.main.GetFlag(first.flag);
        // The click flips the toggle, and its OnToggle listener writes the inverted value back to
        // the flag.
        Click(first);
        Assert.Equal(!was, GlobalVariableManager.main.GetFlag(first.flag));

        // A stored 0 must override both defaultState and the toggle's preset isOn. Turning the
        // toggle on then writes 1.
        PlayerPrefs.SetInt("subtitles", 0);
        SettingToggle setting = null;
        Engine.Build(() =>
        {
            setting = Make<Toggle>("Subtitles").gameObject.AddComponent<SettingToggle>();
            setting.settingName = "subtitles";
            setting.defaultState = true;
            setting.GetComponent<Toggle>().isOn = true;
            setting.GetComponent<Toggle>().onValueChanged.AddListener(setting.SetSetting);
        });
        Engine.Step();
        Assert.False(setting.GetComponent<Toggle>().isOn);
        setting.GetComponent<Toggle>().isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt("subtitles"));

        // The settings store keeps its toggles through a save and a load.
        var store = SettingToggle.SettingSaver.main;
        // Round trip: the JSON from SaveStateToJSON, loaded after a reset, must bring back each
        // stored value. The defaults passed to GetSetting are the opposite of the stored values,
        // so a lost key would fail.
        store.ResetState();
        store.SetSetting("subtitles", false);
        store.SetSetting("vibration", true);
        string saved = store.SaveStateToJSON();
        store.ResetState();
        store.LoadStateFromJSON(saved);
        Assert.False(store.GetSetting("subtitles", true));
        Assert.True(store.GetSetting("vibration", false));
    }

    [Fact]
    public void InputSamplesFollowTheDevicesControls()
    {
        var errors = Errors();
        var pad = new UnityInputDevice("Pad");
        var second = new UnityInputDevice("Second");
        InputManager.AttachDevice(pad);
        InputManager.AttachDevice(second);
        // Several InControl samples run at once. Inputs are split so that pad is the active device
        // and second belongs to the bound players.
        var cube = Make<SpriteRenderer>("Cube").gameObject.AddComponent<BasicExample.BasicExample>();
        var basic = Make<SpriteRenderer>("Player One").gameObject.AddComponent<MultiplayerBasicExample.Player>();
        basic.Device = second;
        var bound = Make<SpriteRenderer>("Player Two").gameObject.AddComponent<MultiplayerWithBindingsExample.Player>();
        // The bound player reads only from second, which holds Action3 and the stick. That matches
        // the rotation and blue colour of the plain multiplayer player on the same device.
        bound.Actions = new MultiplayerWithBindingsExample.PlayerActions { Device = second };
        // With no Actions assigned, this player stays idle and is expected to be drawn white at
        // 0.2 alpha.
        var idle = Make<SpriteRenderer>("Player Three").gameObject.AddComponent<MultiplayerWithBindingsExample.Player>();
        Make<SpriteRenderer>("Keyboard Cube").gameObject.AddComponent<KeyboardAndMouseExample.CubeController>();

        second.Action3.SetState(true);
        second.LeftStickY.SetValue(-1f);
        pad.LeftStickX.SetValue(1f);
        pad.Action1.SetState(true);
        Engine.Run(0.5f);
        Assert.Equal(new Color(1f, 0.5f, 0.5f), cube.GetComponent<Renderer>().material.color);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(250f, Vector3.down), cube.transform.rotation) < 0.5f);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(-250f, Vector3.right), basic.transform.rotation) < 0.5f);
        Assert.Equal(Color.blue, basic.GetComponent<Renderer>().material.color);
        Assert.Equal(Color.blue, bound.GetComponent<Renderer>().material.color);
        Assert.Equal(basic.transform.rotation, bound.transform.rotation);
        Assert.Equal(new Color(1f, 1f, 1f, 0.2f), idle.GetComponent<Renderer>().material.color);
        // The only error allowed is the custom-profile sample's notice, and it must appear exactly
        // once.
        Assert.Equal(new[] { "Custom profiles are now deprecated. This example is left blank to prevent errors when importing new versions of InControl." }, errors);

        // Disabling a bound player is expected to release its actions, so Blue reads false.
        bound.gameObject.SetActive(false);
        Engine.Step();
        Assert.False(bound.Actions.Blue);

        // A d-pad press moves focus one step; the focus marker glides there and the button lights up.
        InterfaceMovement.ButtonManager menu = null;
        InterfaceMovement.Button left = null, right = null;
        Transform focus = null;
        Engine.Build(() =>
        {
            menu = Make<InterfaceMovement.ButtonManager>("Buttons");
            left = Make<SpriteRenderer>("Left", menu.transform).gameObject.AddComponent<InterfaceMovement.Button>();
            right = Make<SpriteRenderer>("Right", menu.transform).gameObject.AddComponent<InterfaceMovement.Button>();
            right.transform.position = new Vector3(3, 0, 0);
            left.right = right;
            right.left = left;
            menu.focusedButton = left;
            focus = Make<InterfaceMovement.ButtonFocus>("Focus", menu.transform).transform;
        });
        // One d-pad push right moves focus from Left to its right neighbour. After 1s the focus
        // marker sits on it, at full alpha against the other's 0.5.
        pad.GetControl(InputControlType.DPadX).SetValue(1f);
        Engine.Run(1f);
        Assert.Same(right, menu.focusedButton);
        Assert.Equal(right.transform.position, focus.position);
        Assert.Equal(1f, right.GetComponent<Renderer>().material.color.a);
        Assert.Equal(0.5f, left.GetComponent<Renderer>().material.color.a);
    }

    [Fact]
    public void SettingsOverlaySwitchesAudioSavesOpensTextsAndCreditsAndClearsData()
    {
        // The saved game boots to the main menu, whose RalraniaMainMenu opens settings and the
        // other overlays from its prefabs.
        var controller = Boot(true);
        var settingsPrefab = Overlay<UISettingsOverlay>("Settings");
        settingsPrefab.ScrimColor = new Color(0, 0, 0, 0.5f);
        settingsPrefab.TermsOfUseAndroid = new TextAsset("Terms\nBe kind.\nShare.");
        // The buttons are moved under ButtonParent, matching the scene layout the settings overlay
        // expects.
        foreach (Selectable item in new Selectable[] { settingsPrefab.SupportButton, settingsPrefab.TermsOfUseButton, settingsPrefab.CreditsButton, settingsPrefab.MusicToggle, settingsPrefab.EffectsToggle })
            item.transform.SetParent(settingsPrefab.ButtonParent, false);
        RalraniaMainMenu menu = null;
        Engine.Build(() =>
        {
            menu = Make<RalraniaMainMenu>("Main Menu");
            menu.SettingsButton = Make<Button>("Settings Button", menu.transform);
            menu.MainParent = Make<RectTransform>("Main", menu.transform);
            menu.SettingsOverlayPrefab = settingsPrefab;
            menu.TextDisplayOverlayPrefab = Overlay<UITextDisplayOverlay>("Text");
            menu.ConfirmationOverlayPrefab = Overlay<UIConfirmationOverlay>("Confirmation");
        });
        // An empty Credits scene is enough, since only whether it is loaded is checked.
        Engine.RegisterScene("Credits", scene => { });

        Click(menu.SettingsButton);
        var settings = UnityEngine.Object.FindObjectOfType<UISettingsOverlay>();
        // During the 0.3s open animation the toggles cannot be used. After it the window is at
        // full scale and the music toggle shows the saved on state.
        Assert.False(settings.MusicToggle.interactable);
        Engine.Run(0.3f);
        Assert.Equal(Vector3.one, settings.Window.localScale);
        Assert.True(settings.MusicToggle.isOn);

        // Music off must reach the running audio manager's mixer at once, giving -80 on
        // MusicVolume.
        Click(settings.MusicToggle);
        Assert.False(controller.audioManager.MusicEnabled);
        Assert.True(controller.audioManager.Mixer.GetFloat("MusicVolume", out float music));
        Assert.Equal(-80f, music);
        Click(settings.SupportButton);
        // The support button's URL request appears in the log as "OpenURL: " followed by the link.
        Assert.Contains("OpenURL: " + settings.CustomerServiceLink, _log);

        // The terms text asset is split so its first line is the title and the remaining lines are
        // the message.
        Click(settings.TermsOfUseButton);
        Engine.Run(0.3f);
        var terms = UnityEngine.Object.FindObjectOfType<UITextDisplayOverlay>();
        Assert.Equal("Terms", terms.TitleText.text);
        Assert.Equal("Be kind.\nShare.", terms.MessageText.text);
        Press(KeyCode.Escape);
        Engine.Run(0.3f);
        Assert.True(terms == null);

        // Credits load over the menu and the settings close, saving the audio switches.
        Click(settings.CreditsButton);
        Engine.Run(0.5f);
        Assert.True(SceneManager.GetSceneByName("Credits").isLoaded);
        Assert.True(settings == null);
        // Opening credits closes settings and saves. The save file must record music as off.
        Assert.Contains("\"musicEnabled\":false", File.ReadAllText(Path.Combine(dataPath, "save", "gamesave.nts")));

        // Clearing data asks first; yes deletes the saves and reloads into a first launch.
        Click(menu.SettingsButton);
        Engine.Run(0.3f);
        UnityEngine.Object.FindObjectOfType<UISettingsOverlay>().ClearSavedData();
        var confirm = UnityEngine.Object.FindObjectOfType<UIConfirmationOverlay>();
        Assert.Equal("CLEAR DATA", confirm.TitleText.text);
        Assert.True(File.Exists(Path.Combine(dataPath, "save", "gamesave.nts")));
        Engine.Run(0.3f);
        Click(confirm.YesButton);
        // Yes deletes the saves and reloads. The boot then finds no save, logs its new-files
        // message and creates a new game controller.
        Assert.True(Engine.RunUntil(() => _log.Contains("No save data. Creating new files."), 10));
        Assert.NotSame(controller, GameManager.main.gameController);
    }

    [Fact]
    public void ScenePiecesJoinTheRunningGame()
    {
        // Booting without a save puts play straight into a scene, so components added afterward
        // join a running game.
        var controller = Boot(false);
        var drums = Make<AudioSource>("Drums");
        drums.gameObject.AddComponent<AudioMixerLinker>().Type = AudioMixerLinker.AudioType.Drums;
        var effects = Make<AudioSource>("Door Creak");
        effects.gameObject.AddComponent<AudioMixerLinker>().Type = AudioMixerLinker.AudioType.SceneEffects;
        var animator = Make<Animator>("Torch");
        animator.gameObject.AddComponent<AnimationPauseHelper>();
        // One frame lets each AudioMixerLinker pick its group from the running audio manager by
        // its Type.
        Engine.Step();
        Assert.Same(controller.audioManager.DrumsMixerGroup, drums.outputAudioMixerGroup);
        Assert.Same(controller.audioManager.SceneEffectsMixerGroup, effects.outputAudioMixerGroup);

        // Pausing the main instance must stop every animator carrying AnimationPauseHelper, and
        // unpausing must restore speed 1.
        controller.mainRalraniaInstance.Paused = true;
        Assert.Equal(0f, animator.speed);
        controller.mainRalraniaInstance.Paused = false;
        Assert.Equal(1f, animator.speed);
    }

    [Fact]
    public void ParallaxLayersMoveWithTheEnvironmentCamera()
    {
        Camera cam = null;
        Parallax hills = null, clouds = null;
        Engine.Build(() =>
        {
            var rig = Make<RalraniaEnvironmentRig>("Environment");
            cam = Make<Camera>("Rig Camera", rig.transform);
            // The environment rig's private camera is set directly. Parallax layers follow that
            // camera.
            Set(rig, "_camera", cam);
            hills = Make<Parallax>("Hills");
            hills.transform.position = new Vector3(1, 0, 5);
            clouds = Make<Parallax>("Clouds");
            clouds.relative = true;
            hills.parallaxMultiplier = clouds.parallaxMultiplier = new Vector3(0.5f, 0.5f, 0);
        });
        // Hills move by half the camera's x and y change from their own start: (1, 0, 5) + (2, 1,
        // 0) = (3, 1, 5). Relative clouds take the same change from the origin, giving (2, 1, 0).
        cam.transform.position += new Vector3(4, 2, 0);
        Engine.Step();
        Assert.Equal(new Vector3(3, 1, 5), hills.transform.position);
        Assert.Equal(new Vector3(2, 1, 0), clouds.transform.position);
        // The multiplier's z is 0, so only the -2 in x counts. That moves each layer by -1 in x,
        // to (2, 1, 5) and (1, 1, 0).
        cam.transform.position += new Vector3(-2, 0, 3);
        Engine.Step();
        Assert.Equal(new Vector3(2, 1, 5), hills.transform.position);
        Assert.Equal(new Vector3(1, 1, 0), clouds.transform.position);
    }
}
