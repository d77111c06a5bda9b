/*
 * Shows Unity log messages as colored on-screen text lines in debug builds. Awake builds a fixed
 * pool of MaxLineCount lines from one prototype line. Each message takes a pooled line, or
 * recycles the oldest visible one when the pool is empty. Each line fades out after FadeDelay
 * seconds and goes back to the pool. The instance property uses the console in the scene or builds
 * a minimal one on first use, and pressing C or a five-finger touch toggles the list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
    private static DebugConsole s_Instance = null;
    public static DebugConsole instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(DebugConsole)) as DebugConsole;
                if (s_Instance == null)
                {
                    GameObject consoleRoot = new GameObject();
                    // Built inactive, so Awake finds the parent and the line the console prefab holds.
                    consoleRoot.SetActive(false);
                    DebugConsole console = consoleRoot.AddComponent(typeof(DebugConsole)) as DebugConsole;
                    console.ConsoleParent = new GameObject("ConsoleParent");
                    console.ConsoleParent.transform.SetParent(consoleRoot.transform, false);
                    DebugConsoleLine line = new GameObject("DebugConsoleLine").AddComponent<DebugConsoleLine>();
                    line.transform.SetParent(console.ConsoleParent.transform, false);
                    line.CanvasGroup = line.gameObject.AddComponent<CanvasGroup>();
                    line.MessageText = line.gameObject.AddComponent<Text>();
                    consoleRoot.name = "DebugConsoleController";
                    consoleRoot.SetActive(true);
                    s_Instance = FindObjectOfType(typeof(DebugConsole)) as DebugConsole;
                }
            }
            return s_Instance;
        }
    }

    public GameObject ConsoleParent;
    public int MaxLineCount = 10;
    public float FadeDelay = 20;

    /// <summary>
    /// Inactive line found under the console; it becomes the first pooled line and the template for
    /// the clones.
    /// </summary>
    private DebugConsoleLine _linePrototype;
    private System.Collections.Generic.List<DebugConsoleLine> _linePool;
    /// <summary>
    /// Visible lines in the order they were taken, oldest first, so index 0 is the one recycled
    /// when the pool runs dry.
    /// </summary>
    private System.Collections.Generic.List<DebugConsoleLine> _activeLines = new System.Collections.Generic.List<DebugConsoleLine>();
    /// <summary>
    /// True only if four or fewer touches were down last frame, so a five-finger touch toggles once
    /// rather than on every frame it is held.
    /// </summary>
    private bool _canToggle;

    private void Awake()
    {
        s_Instance = this;

        _linePrototype = gameObject.GetComponentInChildren<DebugConsoleLine>();
        _linePrototype.gameObject.SetActive(false);

        _linePool = new System.Collections.Generic.List<DebugConsoleLine>(MaxLineCount);
        _linePool.Add(_linePrototype);

        // Starts at 1 because the prototype already fills one slot; with MaxLineCount 10 this
        // makes 9 clones for 10 lines in all.
        for (int i = 1; i < MaxLineCount; ++i)
        {
            DebugConsoleLine newLine = Instantiate(_linePrototype);
            newLine.transform.SetParent(ConsoleParent.transform, false);
            newLine.gameObject.SetActive(false);
            _linePool.Add(newLine);
        }

        Application.logMessageReceived += LogMessage;

        // Destroy is deferred to the end of the frame, so Hide below still runs, and OnDestroy
        // then removes the log handler.
        if (!Debug.isDebugBuild)
        {
            Destroy(gameObject);
        }

        Hide();
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= LogMessage;
    }

    void LogMessage(string condition, string stackTrace, LogType type)
    {
        DebugConsoleLine line = GetLineFromPool();
        {
            line.gameObject.SetActive(true);
            line.transform.SetAsLastSibling();
            // Assert, Warning and Error each get their own rich-text color; Log and Exception both
            // fall through to white.
            if (type == LogType.Assert)
                line.MessageText.text = string.Format("<color=#Ff8800>{0}</color>", condition);
            else if (type == LogType.Warning)
                line.MessageText.text = string.Format("<color=#FFBB00>{0}</color>", condition);
            else if (type == LogType.Error)
                line.MessageText.text = string.Format("<color=#FF2200>{0}</color>", condition);
            else
                line.MessageText.text = string.Format("<color=white>{0}</color>", condition);
        }

        _activeLines.Add(line);
    }

    private DebugConsoleLine GetLineFromPool()
    {
        DebugConsoleLine line = null;

        if (_linePool.Count > 0)
        {
            line = _linePool[0];
            _linePool.RemoveAt(0);
        }
        else
        {
            line = _activeLines[0];
            _activeLines.RemoveAt(0);
        }

        // The fade tween has the line as its id, so this kills a recycled line's pending fade
        // before a new one starts; alpha is reset because the killed fade may have left the line
        // partly faded.
        line.DOKill();
        line.CanvasGroup.alpha = 1;
        // With FadeDelay 20, the line stays fully visible for 20 seconds, fades over 0.5 seconds,
        // then goes back to the pool.
        line.CanvasGroup.DOFade(0, 0.5f).SetDelay(FadeDelay).SetId(line).OnComplete(() => ReturnLineToPool(line));
        return line;
    }

    private void ReturnLineToPool(DebugConsoleLine line)
    {
        line.DOKill();
        line.CanvasGroup.alpha = 1;
        line.gameObject.SetActive(false);
        _activeLines.Remove(line);
        _linePool.Add(line);
    }

    public void Clear()
    {
        // Iterates a copy because ReturnLineToPool removes each line from _activeLines.
        foreach (DebugConsoleLine line in _activeLines.ToArray())
        {
            ReturnLineToPool(line);
        }
        _activeLines.Clear();
    }

    void Update()
    {
        if ((Input.touchCount > 4 && _canToggle) || Input.GetKeyDown(KeyCode.C))
            Toggle();
        _canToggle = (Input.touchCount <= 4);
    }

    public void Show()
    {
        ConsoleParent.gameObject.SetActive(true);
    }

    public void Hide()
    {
        ConsoleParent.gameObject.SetActive(false);
    }

    public void Toggle()
    {
        ConsoleParent.gameObject.SetActive(!ConsoleParent.gameObject.activeSelf);
    }
}
