using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UiTests : EngineTest
{
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    static Text Label(string name, Transform parent = null) => Make<Text>(name, parent);

    [Fact]
    public void OverlayMenusStackAndCloseFromTheTopWithBack()
    {
        var stack = new GameObject("Main Menu").AddComponent<UIOverlayMenuStack>();
        var a = Make<UIOverlayMenu>("A");
        var b = Make<UIOverlayMenu>("B");

        stack.PushOverlayMenu(a);
        stack.PushOverlayMenu(b);
        Assert.Same(b, stack.CurrentOverlayMenu);
        Assert.Same(stack.transform, b.transform.parent);
        Assert.Equal(1, b.transform.GetSiblingIndex());
        Assert.True(b.gameObject.activeSelf);

        Press(KeyCode.Escape);
        Assert.True(b == null);
        Assert.Same(a, stack.CurrentOverlayMenu);

        // Showing replaces every open menu once they have hidden.
        var c = Make<UIOverlayMenu>("C");
        stack.ShowOverlayMenu(c);
        Engine.Step(2);
        Assert.True(a == null);
        Assert.Same(c, stack.CurrentOverlayMenu);
        Assert.False(stack.IsShowingOverlay<UITextDisplayOverlay>());

        Press(KeyCode.Escape);
        Assert.True(c == null);
        Assert.Null(stack.CurrentOverlayMenu);
        Press(KeyCode.Escape);
    }

    [Fact]
    public void CreditsRollBuildsSectionsScrollsAndUnloadsOnBack()
    {
        UICredits credits = null;
        Engine.RegisterScene("Credits", scene =>
        {
            credits = Make<UICredits>("Credits Canvas");
            ((RectTransform)credits.transform).sizeDelta = new Vector2(600, 1000);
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
        SceneManager.LoadSceneAsync("Credits", LoadSceneMode.Additive);
        Engine.Step(2);

        var built = credits.DynamicCreditsParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "A", "B", "Spacer(Clone)", "C" }, built.Select(t => t.name));
        Assert.Equal("C", built[3].GetComponent<UICreditsSection>().text.text);
        Assert.Equal(Color.red, built[3].GetComponent<UICreditsSection>().text.color);
        Assert.Equal(Color.red, built[1].GetComponent<UICreditsSection>().text.color);
        Assert.NotEqual(Color.red, built[0].GetComponent<UICreditsSection>().text.color);

        // Starts one screen below and rises at ScrollSpeed.
        float start = credits.FullCreditsTransform.anchoredPosition.y;
        Engine.Run(1f);
        Assert.InRange(credits.FullCreditsTransform.anchoredPosition.y - start, 90f, 110f);
        Assert.Equal(1f, credits.MainCanvasGroup.alpha);

        Press(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.False(SceneManager.GetSceneByName("Credits").isLoaded);
    }

    static AudioSource Sound(GameObject on)
    {
        var source = on.AddComponent<AudioSource>();
        source.playOnAwake = false;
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
                buttons[i].transform.localPosition = new Vector3(0, -150 * i, 0);
                ((RectTransform)buttons[i].transform).sizeDelta = new Vector2(300, 50);
                var audio = buttons[i].gameObject.AddComponent<ButtonAudio>();
                audio.onSelect = Sound(buttons[i].gameObject);
                audio.onSubmit = Sound(buttons[i].gameObject);
                audio.onCancel = Sound(buttons[i].gameObject);
                buttons[i].gameObject.AddComponent<OnCancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
                buttons[i].GetComponent<OnCancelHandler>().onCancel.AddListener(() => cancels++);
            }
            buttons[2].onClick.AddListener(() => clicks++);
            var to = module.gameObject.AddComponent<ScrollToActive>();
            to.eventSystem = module.GetComponent<EventSystem>();
            to.scrollRect = scroll;
            group.defaultButton = buttons[0].gameObject;
            group.gameObject.SetActive(false);
        });

        // The group fades in real time while the game is paused, then selects its default silently.
        Time.timeScale = 0f;
        group.Enable(true);
        Engine.Step();
        Assert.InRange(group.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Engine.Run(0.3f);
        Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
        Assert.Same(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.False(buttons[0].GetComponent<ButtonAudio>().onSelect.isPlaying);

        // One move per push: a held stick moves once, and only after it returns near centre again.
        Input.SetAxis("Vertical", -0.8f);
        Engine.Step(5);
        Assert.Same(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.True(buttons[1].GetComponent<ButtonAudio>().onSelect.isPlaying);
        Input.SetAxis("Vertical", -0.45f);
        Engine.Step();
        Input.SetAxis("Vertical", -0.8f);
        Engine.Step();
        Assert.Same(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Input.SetAxis("Vertical", 0f);
        Engine.Step();
        Input.SetAxis("Vertical", -0.8f);
        Engine.Step();
        Assert.Same(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(100f, scroll.content.localPosition.y, 3);

        Input.SetButton("Submit", true);
        Engine.Step();
        Input.SetButton("Cancel", true);
        Engine.Step();
        Assert.Equal(1, clicks);
        Assert.Equal(1, cancels);
        Assert.True(buttons[2].GetComponent<ButtonAudio>().onCancel.isPlaying);

        // Lost selection comes back to the last item on a d-pad press, and fading out deactivates.
        EventSystem.current.SetSelectedGameObject(null);
        var pad = new UnityInputDevice("Pad");
        InputManager.AttachDevice(pad);
        pad.GetControl(InputControlType.DPadY).SetValue(1f);
        Engine.Step();
        Assert.Same(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
        group.Enable(false);
        Engine.Run(0.3f);
        Assert.False(group.gameObject.activeSelf);
    }
}
