/*
 * Drives a clickable 3D button that shows its state by recolouring its renderer's material and
 * reports presses to HudEventsManager as named events, with a two-step trigger on top of tap and
 * hold. A first clean tap arms the button, sending Tap and switching to colorTrigger; the next
 * completed press sends Trigger and disarms it. Mouse input reaches the private _input handlers
 * through OnMouse callbacks. On iPhone, Android and BB10 players, Update also raycasts touches
 * into the same handlers. Those handlers and Update share the press flags, buttonState and the
 * hold and tap timers.
 */
using UnityEngine;

public class ButtonTrigger : MonoBehaviour {
    /// <summary>
    /// Seconds a press must stay down, with the pointer over the button, before Hold fires; a hold
    /// only sends the event and changes no colour.
    /// </summary>
    private const float holdDelay = 1.0f;
    /// <summary>
    /// Length in seconds of the window after a tap in which another release sends no Tap and does
    /// not arm.
    /// </summary>
    private const float endDelay = 0.1333f;

    public int buttonID;

    public bool isEnable;
    public bool mouseOver;
    public bool mouseDown;
    public bool mouseTap;
    public bool mouseHold;
    /// <summary>
    /// Armed state: set by a tap or SetTriggered, cleared when the next press fires Trigger or by
    /// ResetTrigger; a cancel through exit keeps it.
    /// </summary>
    public bool triggered;

    public Color colorOver;
    public Color colorDown;
    public Color colorIdle;
    public Color colorDisable;
    public Color colorTrigger;

    public Camera inputCamera;

    /// <summary>
    /// Defaults to false, so the button ignores input until other code sets it.
    /// </summary>
    [HideInInspector]
    public bool allowInputs;

    /// <summary>
    /// 0 when idle, 1 during a handled press; a release taps or triggers only from state 1.
    /// </summary>
    private int buttonState;
    private float buttonDownTime;
    private float buttonEndTime;

    private bool isMobile;
    /// <summary>
    /// Set in Start when the renderer has at least one material; every recolour checks it.
    /// </summary>
    private bool hasMaterial;
    private AudioClip soundFX;

    private int touchID;

    private string downEvent = string.Empty;
    private string upEvent = string.Empty;
    private string holdEvent = string.Empty;
    private string tapEvent = string.Empty;
    /// <summary>
    /// Built in Start like the other event names, e.g. Door_Trigger for an object named Door.
    /// </summary>
    private string triggerEvent = string.Empty;

    /// <summary>
    /// Recolours to idle or disabled and drops any press in progress without events; the armed flag
    /// is left as it is.
    /// </summary>
    public void SetEnable(bool enable) {
        isEnable = enable;
        if(isEnable) {
            if(hasMaterial) {
                renderer.material.color = colorIdle;
            }
        } else {
            if(hasMaterial) {
                renderer.material.color = colorDisable;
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
    /// Arms the button from code without sound or events and opens the tap window as a real tap
    /// would; colorTrigger is applied only when it was not already armed.
    /// </summary>
    public void SetTriggered() {
        mouseTap = true;
        buttonEndTime = endDelay;
        if(!triggered) {
            triggered = true;
            if(hasMaterial) {
                renderer.material.color = colorTrigger;
            }
        }
    }

    /// <summary>
    /// Disarms and restores the idle or disabled colour to match isEnable.
    /// </summary>
    public void ResetTrigger() {
        triggered = false;
        if(!isEnable) {
            if(hasMaterial) {
                renderer.material.color = colorDisable;
            }
        } else {
            if(hasMaterial) {
                renderer.material.color = colorIdle;
            }
        }
    }

    /// <summary>
    /// Loads a material from a Resources path and puts it in every material slot, so a renderer
    /// with three slots gets three references to the same material; does nothing while disabled.
    /// </summary>
    public void SetMaterial(string materialName) {
        if(isEnable && renderer) {
            Material mat = (Material) Resources.Load(materialName);
            Material[] mats = new Material[renderer.materials.Length];
            for(int i = 0; i < renderer.materials.Length; i++) {
                mats[i] = mat;
            }
            renderer.materials = mats;

        }
    }

    public int GetTouchID() {
        if(isMobile) {
            return touchID;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Matches touches by comparing hit collider names with this object's name. A free button is
    /// claimed by a finger that begins on it, and only that finger ending over the button releases
    /// it. A claim or release returns at once, leaving other touches for the next frame.
    /// </summary>
    private void _handleMobileInputs() {
        if(inputCamera) {
            foreach(Touch touch in Input.touches) {
                Ray touchRay = inputCamera.ScreenPointToRay(touch.position);
                RaycastHit[] hitInfo = Physics.RaycastAll(touchRay, 100.0f);

                if(hitInfo.Length == 0) {
                    if(touch.fingerId == touchID) {
                        // A finger that leaves every collider cancels its press with no Up event.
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
        buttonState = 0;
        buttonEndTime = endDelay;
        touchID = -1;
        // Start needs a Renderer on this GameObject, since it reads its materials here.
        if(renderer.materials.Length > 0) {
            hasMaterial = true;
        }
        // Only these three players poll touches in Update; others rely on the OnMouse callbacks.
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
        if(!isEnable) {
            if(hasMaterial) {
                renderer.material.color = colorDisable;
            }
        } else {
            if(hasMaterial) {
                renderer.material.color = colorIdle;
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
    /// Skips everything, including the tap window countdown, while disabled or while inputs are not
    /// allowed.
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
                // Hold timing needs mouseOver, set only through OnMouseOver, and state 1;
                // mouseHold makes Hold fire once per press.
                if(mouseOver && buttonState == 1) {
                    buttonDownTime += Time.deltaTime;
                    if(!mouseHold) {
                        if(buttonDownTime > holdDelay) {
                            mouseHold = true;
                            HudEventsManager.Instance.Dispatch(this, holdEvent);
                        }
                    }
                }
            }
            // Closes the tap window after endDelay; with 0.05 s frames, 0.1333 falls to 0.0833,
            // 0.0333, then below zero on the third frame.
            if(mouseTap) {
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
        // The mouseOver guard turns the per-frame OnMouseOver calls into a single recolour per
        // entry.
        if(isEnable && !mouseOver) {
            mouseOver = true;
            if(hasMaterial) {
                renderer.material.color = colorOver;
            }
        }
    }

    private void _inputDownMe(int touchID) {
        // Repeated downs are ignored; Down is sent, the timer reset and colorDown applied once per
        // press, when leaving state 0.
        if(isEnable && !mouseDown) {
            mouseDown = true;
            if(buttonState == 0) {
                buttonState = 1;
                buttonDownTime = 0.0f;
                if(hasMaterial) {
                    renderer.material.color = colorDown;
                }
                HudEventsManager.Instance.Dispatch(this, downEvent);
            }
        }
    }

    /// <summary>
    /// An armed button fires Trigger on its next release, and this is checked before hold, so even
    /// a held second press sends Trigger. Otherwise a release without hold and outside the tap
    /// window sends Tap and arms the button. E.g. tap once: Tap, Up, trigger colour; press again:
    /// Down, then Trigger, Up, and the over or idle colour. Up is sent on every enabled release.
    /// </summary>
    private void _inputUpMe(int touchID) {
        if(isEnable) {
            if(buttonState == 1) {
                if(triggered) {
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
                            if(hasMaterial) {
                                renderer.material.color = colorTrigger;
                            }
                        }
                    }
                }
            }
            HudEventsManager.Instance.Dispatch(this, upEvent);
            buttonState = 0;
            mouseDown = false;
            mouseHold = false;
            // An armed trigger keeps its colour; otherwise the over or idle colour is shown.
            if(hasMaterial && !triggered) {
                if(isEnable) {
                    if(mouseOver) {
                        renderer.material.color = colorOver;
                    } else {
                        renderer.material.color = colorIdle;
                    }
                } else {
                    renderer.material.color = colorDisable;
                }
            }
        }
    }

    /// <summary>
    /// Cancels a press without Up, Tap or Trigger and shows the idle colour, but leaves triggered
    /// set, so the next completed press still fires Trigger.
    /// </summary>
    private void _inputExitMe(int touchID) {
        if(isEnable) {
            mouseTap = false;
            mouseOver = false;
            mouseDown = false;
            mouseHold = false;
            buttonState = 0;
            buttonEndTime = endDelay;
            if(hasMaterial) {
                renderer.material.color = colorIdle;
            }
        }
    }

    private void _inputDragMe(int touchID) {
        if(isEnable) {

        }
    }
    
    /// <summary>
    /// Unity calls these for mouse events on this object's collider; each waits for allowInputs and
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
