/*
 * Keeps one persistent on-screen GUIText showing a single replaceable line followed by a queue of
 * log lines, each expiring after a fixed delay. Instance finds or creates the object, Awake keeps
 * the first copy and sizes the text, and Update rebuilds the text every frame through prepare.
 * print and log only store strings in static fields, so they can be called before any text exists,
 * and their contents outlive a change of instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugText : MonoBehaviour {
    private const bool noDebug = true;
    private const bool noBasic = true;

    /// <summary>
    /// Seconds each log entry stays, counted one entry at a time: three entries logged together
    /// leave at 2.5, 5 and 7.5 s.
    /// </summary>
    private const float logDelay = 2.5f;

    private static DebugText _instance = null;
    private static GameObject _container = null;

    /// <summary>
    /// Looks for an existing DebugText through Helpers; failing that, instantiates the
    /// Prefabs/DebugText resource, adds this component and keeps it across scene loads.
    /// </summary>
    public static DebugText Instance {
        get {
            if(_instance == null) {
                _instance = Helpers.GetComponentByName("DebugText", typeof(DebugText)) as DebugText;
                if(_instance == null) {
                    _container = (GameObject) Instantiate(Resources.Load("Prefabs/DebugText"));
                    _instance = _container.AddComponent(typeof(DebugText)) as DebugText;
                    DontDestroyOnLoad(_container);
                }
            }
            return _instance;
        }
    }
    private GUIText uiTxt;
	private float _delay = 1.0f;
    private float _fps = 60.0f;
    private float _logDelay = logDelay;

    private static List<string> _logList = new List<string>();
    private static string _printTxt = string.Empty;

    private void Awake() {
        // A second copy destroys its own GameObject, so the first one stays the instance.
        if(_instance && _instance != this) {
            DestroyImmediate(gameObject);
        } else {
            _instance = this;

            if(null == uiTxt && gameObject.guiText) {
                uiTxt = gameObject.guiText;
                // Integer halves of the screen size, e.g. 1280x720 gives an offset of (-640, 360).
                float offsetX = Screen.width / 2;
                float offsetY = Screen.height / 2;
                uiTxt.pixelOffset = new Vector2(-offsetX, offsetY);
                // Thresholds rise, so the last one met wins: a 720-pixel-high screen gets 16, 900
                // gets 20, and below 400 the font size is left unchanged.
                if(Screen.height >= 400) {
                    uiTxt.fontSize = 12;
                } 
                if(Screen.height >= 600) {
                    uiTxt.fontSize = 16;
                }
                if(Screen.height >= 800) {
                    uiTxt.fontSize = 20;
                }
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start() {
        // Fallback when Awake found no GUIText: adds one to the object named DebugText, but only
        // if that object has none yet.
        if(null == uiTxt) {
            GameObject go = Helpers.GetGameObjByName("DebugText");
            if(go && null == go.guiText) {
                uiTxt = (GUIText) go.AddComponent(typeof(GUIText));
                if(uiTxt) {
                    float offsetX = Screen.width / 2;
                    float offsetY = Screen.height / 2;
                    uiTxt.pixelOffset = new Vector2(-offsetX, offsetY);
                    if(Screen.height >= 400) {
                        uiTxt.fontSize = 12;
                    } 
                    if(Screen.height >= 600) {
                        uiTxt.fontSize = 16;
                    }
                    if(Screen.height >= 800) {
                        uiTxt.fontSize = 20;
                    }
                }
            }
        }
    }

    private void Update() {
        prepare();
    }

    public void prepare() {
        if(uiTxt) {
            // Text is rebuilt from nothing each frame: the print line first, then every queued log
            // line.
            uiTxt.text = string.Empty;
            if(_printTxt.Length > 0) {
                uiTxt.text = _printTxt + "\n";
            }

            _delay -= Time.deltaTime;
            // Once per second, samples the frame rate from the last frame alone, e.g. a 0.02 s
            // frame gives 50.
            if(_delay < 0.0f) {
                _fps = 1.0f / Time.deltaTime;
                _delay = 1.0f;
            }
            if(_logList.Count > 0) {
                // The expiry timer runs only while entries exist and removes the oldest one each
                // time it passes zero.
                _logDelay -= Time.deltaTime;
                if(_logDelay < 0.0f) {
                    _logDelay = logDelay;
                    _logList.RemoveAt(0);
                }
                foreach(string t in _logList) {
                    uiTxt.text += t;
                    uiTxt.text += "\n";
                }
            }
        }
    }

    /// <summary>
    /// Replaces the single line rather than appending to it.
    /// </summary>
    public void print(string txt) {
        _printTxt = txt;
    }

    public void log(string txt) {
        _logList.Add(txt);
    }
}
