/*
 * Drives a clickable 3D button that swaps between child GameObjects for its looks, a trigger
 * object among them, and reports presses to HudEventsManager as named events. A clean tap sends
 * Tap and arms the triggered flag; the next completed press sends Trigger and disarms it. Input
 * comes from OnMouse callbacks and, on iPhone, Android and BB10 players, from touches raycast in
 * Update, both ending in the same private _input handlers. Those handlers share the press flags,
 * buttonState and the hold and tap timers with Update. Start sets the starting look, the sound
 * clip and the event names.
 */
using UnityEngine;

public class ButtonTriggerEx : MonoBehaviour {
    /// <summary>
    /// Seconds a press must last, with the pointer over the button, before Hold fires; a little
    /// over 60 frames at 60 fps.
    /// </summary>
    private const float holdDelay = 1.0f;
    /// <summary>
    /// Seconds the tap window stays open; a release inside it sends Up but neither Tap nor arming.
    /// </summary>
    private const float endDelay = 0.1333f;

    public int buttonID;

    public bool isEnable;
    public bool mouseOver;
    public bool mouseDown;
    public bool mouseTap;
    public bool mouseHold;
    /// <summary>
    /// Armed flag, set by a tap and cleared when the next press fires Trigger or by ResetTrigger;
    /// arming changes no visible object.
    /// </summary>
    public bool triggered;

    public GameObject buttonOver;
    public GameObject buttonDown;
    public GameObject buttonIdle;
    public GameObject buttonHold;
    public GameObject buttonDisable;
    public GameObject buttonTrigger;

    public Camera inputCamera;

    /// <summary>
    /// Defaults to false, so nothing responds until other code sets it.
    /// </summary>
    [HideInInspector]
    public bool allowInputs;

    /// <summary>
    /// 0 when idle, 1 during a handled press; hold timing and a tap or trigger on release all need
    /// state 1.
    /// </summary>
    private int buttonState;
    private float buttonDownTime;
    private float buttonEndTime;

    private bool isMobile;
    private AudioClip soundFX;

    private int touchID;

    private string downEvent = string.Empty;
    private string upEvent = string.Empty;
    private string holdEvent = string.Empty;
    private string tapEvent = string.Empty;
    private string triggerEvent = string.Empty;

    /// <summary>
    /// Shows the idle or disabled object and drops any press in progress without events; triggered
    /// is kept.
    /// </summary>
    public void SetEnable(bool enable) {
        isEnable = enable;
        _hideAllButtons();
        if(isEnable) {
            if(buttonIdle) {
                buttonIdle.SetActive(true);
            }
        } else {
            if(buttonDisable) {
                buttonDisable.SetActive(true);
            }
        }
        buttonState = 0;
        mouseDown = false;
        mouseOver = false;
        mouseTap = false;
        mouseHold = false;
        buttonDownTime = 0.0f;
        buttonEndTime = endDelay;
    }

    public bool IsEnable() {
        return isEnable;
    }
    
    public bool IsTriggered() {
        return triggered;
    }

    /// <summary>
    /// Clears only the flag; the visible object is left as it is.
    /// </summary>
    public void ResetTrigger() {
        triggered = false;
    }

    public int GetTouchID() {
        if(isMobile) {
            return touchID;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Deactivates every assigned look, the trigger object included, before a handler activates the
    /// one it wants.
    /// </summary>
    private void _hideAllButtons() {
        if(buttonOver) {
            buttonOver.SetActive(false);
        }
        if(buttonDown) {
            buttonDown.SetActive(false);
        }
        if(buttonIdle) {
            buttonIdle.SetActive(false);
        }
        if(buttonHold) {
            buttonHold.SetActive(false);
        }
        if(buttonDisable) {
            buttonDisable.SetActive(false);
        }
        if(buttonTrigger) {
            buttonTrigger.SetActive(false);
        }
    }

    /// <summary>
    /// Hit colliders are matched by name against this GameObject's name. A free button is claimed
    /// by a finger whose touch begins on it, and only that finger ending over the button releases
    /// it. Handling either returns at once, leaving other touches for the next frame.
    /// </summary>
    private void _handleMobileInputs() {
        if(inputCamera) {
            foreach(Touch touch in Input.touches) {
                Ray touchRay = inputCamera.ScreenPointToRay(touch.position);
                RaycastHit[] hitInfo = Physics.RaycastAll(touchRay, 100.0f);

                if(hitInfo.Length == 0) {
                    // A finger leaving every collider cancels its press with no Up event.
                    if(touch.fingerId == touchID) {
                        touchID = -1;
                        _inputExitMe(touch.fingerId);
                    }
                    continue;
                }
                foreach(RaycastHit h in hitInfo) {
                    if(h.collider.name != name) {
                        continue;
                    }

                    if(touchID < 0) {
                        if(touch.phase == TouchPhase.Began) {
                            touchID = touch.fingerId;
                            _inputDownMe(touch.fingerId);
                            return;
                        }
                    } else if(touchID >= 0) {
                        if(touch.phase == TouchPhase.Ended && touch.fingerId == touchID) {
                            _inputUpMe(touch.fingerId);
                            touchID = -1;
                            return;
                        }
                    }
                }
                // The owning finger lifted over other colliders only: the press is cancelled.
                if(touch.phase == TouchPhase.Ended && touch.fingerId == touchID) {
                    touchID = -1;
                    _inputExitMe(touch.fingerId);
                }
            }
        }
    }

    private void Start () {
        if(buttonID == 0) {
            buttonID = GetInstanceID();
        }
        mouseDown = false;
        mouseOver = false;
        mouseHold = false;
        mouseTap = false;
        triggered = false;
        buttonState = 0;
        buttonEndTime = endDelay;
        touchID = -1;
        // Only these three players poll touches; other platforms rely on the OnMouse callbacks.
        switch(Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.BB10Player:
                isMobile = true;
                break;
            default:
                isMobile = false;
                break;
        }
        _hideAllButtons();
        if(!isEnable) {
            if(buttonDisable) {
                buttonDisable.SetActive(true);
            }
        } else {
            if(buttonIdle) {
                buttonIdle.SetActive(true);
            }
        }
        // The AudioSource's clip is read once here and played through AudioManager on each tap.
        soundFX = gameObject.audio.clip;
        downEvent = name + "_Down";
        upEvent = name + "_Up";
        holdEvent = name + "_Hold";
        tapEvent = name + "_Tap";
        triggerEvent = name + "_Trigger";
    }

    /// <summary>
    /// Returns early while disabled or while inputs are not allowed, which also pauses the tap
    /// window.
    /// </summary>
    private void Update () {
        if(isEnable) {
            if(!allowInputs) {
                return;
            }

            if(isMobile) {
                _handleMobileInputs();
            }
            if(mouseDown) {
                // Needs mouseOver, set only through OnMouseOver, and state 1. On hold the hold
                // object is activated without hiding the current look, and Hold fires once per
                // press.
                if(mouseOver && buttonState == 1) {
                    buttonDownTime += Time.deltaTime;
                    if(!mouseHold) {
                        if(buttonDownTime > holdDelay) {
                            mouseHold = true;
                            if(buttonHold) {
                                buttonHold.SetActive(true);
                            }
                            HudEventsManager.Instance.Dispatch(this, holdEvent);
                        }
                    }
                }
            }
            if(mouseTap) {
                // With 0.05 s frames, 0.1333 drops to 0.0833, 0.0333, then below zero on the third
                // frame, closing the window.
                buttonEndTime -= Time.deltaTime;
                if(buttonEndTime < 0.0f) {
                    buttonEndTime = endDelay;
                    mouseTap = false;
                }
            }
        }
    }
    #region Inputs
    private void _inputOverMe(int touchID) {
        // Hover activates the hold object as its look, while buttonOver is shown only after a
        // release; the mouseOver guard makes this run once per entry.
        if(isEnable && !mouseOver) {
            mouseOver = true;
            _hideAllButtons();
            if(buttonHold){
                buttonHold.SetActive(true);
            }
        }
    }

    private void _inputDownMe(int touchID) {
        // Repeated downs are ignored; the down look, timer reset and Down event happen only when
        // leaving state 0.
        if(isEnable && !mouseDown) {
            mouseDown = true;
            if(buttonState == 0) {
                buttonState = 1;
                buttonDownTime = 0.0f;
                _hideAllButtons();
                if(buttonDown) {
                    buttonDown.SetActive(true);
                }
                HudEventsManager.Instance.Dispatch(this, downEvent);
            }
        }
    }

    /// <summary>
    /// With triggered set, the release sends Trigger and disarms before any hold check, so a held
    /// second press also triggers. Otherwise a release without hold and outside the tap window
    /// plays the sound, sends Tap and arms. E.g. tap, tap: the first release sends Tap, Up; the
    /// second press sends Down, then Trigger, Up. Up is sent on every enabled release.
    /// </summary>
    private void _inputUpMe(int touchID) {
        if(isEnable) {
            if(buttonState == 1) {
                if(triggered) {
                    _hideAllButtons();
                    if(buttonTrigger) {
                        buttonTrigger.SetActive(true);
                    }
                    HudEventsManager.Instance.Dispatch(this, triggerEvent);
                    triggered = false;
                } else if(mouseHold) {
                    if(mouseTap) {
                        mouseTap = false;
                    }
                } else {
                    if(!mouseTap) {
                        mouseTap = true;
                        buttonEndTime = endDelay;
                        if(soundFX){
                            AudioManager.Instance.PlayClip(soundFX, Vector3.zero);
                        }
                        HudEventsManager.Instance.Dispatch(this, tapEvent);
                        if(!triggered) {
                            triggered = true;
                        }
                    }
                }
            }
            HudEventsManager.Instance.Dispatch(this, upEvent);
            buttonState = 0;
            mouseDown = false;
            mouseHold = false;

            // The look after release depends on which objects are assigned, not on mouseOver:
            // buttonOver when present, otherwise buttonIdle.
            _hideAllButtons();
            if(isEnable) {
                if(buttonOver) {
                    buttonOver.SetActive(true);
                } else {
                    buttonIdle.SetActive(true);
                }
            } else {
                if(buttonDisable) {
                    buttonDisable.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Cancels without Up, Tap or Trigger and shows idle; triggered survives, so the next completed
    /// press still fires Trigger.
    /// </summary>
    private void _inputExitMe(int touchID) {
        if(isEnable) {
            mouseTap = false;
            mouseOver = false;
            mouseDown = false;
            mouseHold = false;
            buttonState = 0;
            buttonEndTime = endDelay;
            _hideAllButtons();
            if(buttonIdle) {
                buttonIdle.SetActive(true);
            }
        }
    }

    private void _inputDragMe(int touchID) {
        if(isEnable) {

        }
    }
    
    /// <summary>
    /// Unity sends these for mouse events on this object's collider; each waits for allowInputs and
    /// passes 0 as the touch id.
    /// </summary>
    void OnMouseOver() {
        if(allowInputs) {
            _inputOverMe(0);
        }
    }
    void OnMouseDown() {
        if(allowInputs) {
            _inputDownMe(0);
        }
    }
    void OnMouseUp() {
        if(allowInputs) {
            _inputUpMe(0);
        }
    }
    void OnMouseExit() {
        if(allowInputs) {
            _inputExitMe(0);
        }
    }
    void OnMouseDrag() {
        if(allowInputs) {
            _inputDragMe(0);
        }
    }
    #endregion
}
