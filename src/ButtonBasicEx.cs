/*
 * Drives a clickable 3D button that swaps between child GameObjects (idle, over, down, hold,
 * disable) to show its state, and reports presses to HudEventsManager as named events. Mouse input
 * arrives through Unity's OnMouse callbacks. On iPhone, Android and BB10 players, Update also
 * raycasts each touch and routes it to the same private _input handlers. Those handlers share the
 * flags mouseOver, mouseDown, mouseHold and mouseTap plus buttonState, and Update advances the
 * hold timer and the short tap window from them. Start sets the starting look, the sound clip and
 * the event names.
 */
using UnityEngine;

public class ButtonBasicEx : MonoBehaviour {
    /// <summary>
    /// Seconds a press must stay down, with the pointer over the button, before the Hold event
    /// fires; at 60 fps that is a little over 60 frames.
    /// </summary>
    private const float holdDelay = 1.0f;
    /// <summary>
    /// Seconds mouseTap stays true after a tap, roughly eight frames at 60 fps; a second release
    /// inside this window sends Up but no Tap.
    /// </summary>
    private const float endDelay = 0.1333f;

    /// <summary>
    /// Left at 0 in the inspector, Start replaces it with the instance ID.
    /// </summary>
    public int buttonID;

    /// <summary>
    /// Gates every input handler and the Update timers; change it through SetEnable so the visuals
    /// and press flags are reset together.
    /// </summary>
    public bool isEnable;
    public bool mouseOver;
    public bool mouseDown;
    public bool mouseTap;
    public bool mouseHold;

    public GameObject buttonOver;
    public GameObject buttonDown;
    public GameObject buttonIdle;
    public GameObject buttonHold;
    public GameObject buttonDisable;

    public Camera inputCamera;

    /// <summary>
    /// Defaults to false and nothing in this class sets it, so all input is ignored until other
    /// code turns it on.
    /// </summary>
    [HideInInspector]
    public bool allowInputs;

    /// <summary>
    /// 0 when idle, 1 between a handled press and its release or cancel; only state 1 lets Update
    /// time a hold and lets a release count as a tap.
    /// </summary>
    private int buttonState;
    /// <summary>
    /// Seconds the current press has lasted, reset to 0 on each new press.
    /// </summary>
    private float buttonDownTime;
    /// <summary>
    /// Countdown for the tap window, refilled to endDelay when it expires and when a tap, a cancel
    /// or SetEnable starts it over.
    /// </summary>
    private float buttonEndTime;

    private bool isMobile;
    private AudioClip soundFX;

    /// <summary>
    /// Finger that owns the current touch press, or -1 when no finger does; Start sets it to -1.
    /// </summary>
    private int touchID;

    /// <summary>
    /// Event names are built in Start from the GameObject name, such as Play_Down for an object
    /// named Play; renaming the object later does not change them.
    /// </summary>
    private string downEvent = string.Empty;
    private string upEvent = string.Empty;
    private string holdEvent = string.Empty;
    private string tapEvent = string.Empty;

    /// <summary>
    /// Switches the look to idle or disabled and clears every press flag and timer, so a press in
    /// progress is dropped without Up or Tap events.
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

    /// <summary>
    /// Desktop builds report -1 because mouse input carries no finger.
    /// </summary>
    public int GetTouchID() {
        if(isMobile) {
            return touchID;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Deactivates every assigned state object; callers then activate the one they want, so at most
    /// one look is visible at a time.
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
    }

    /// <summary>
    /// Matches touches to this button by comparing each hit collider's name with this GameObject's
    /// name, so objects sharing a name react to the same touch. A free button is claimed by a
    /// finger whose touch begins on it, and only that finger ending over the button counts as a
    /// release. Handling a claim or release returns at once, leaving remaining touches for the next
    /// frame.
    /// </summary>
    private void _handleMobileInputs() {
        if(inputCamera) {
            foreach(Touch touch in Input.touches) {
                Ray touchRay = inputCamera.ScreenPointToRay(touch.position);
                // Only colliders within 100 units of the camera along the ray are found.
                RaycastHit[] hitInfo = Physics.RaycastAll(touchRay, 100.0f);

                if(hitInfo.Length == 0) {
                    // A finger that leaves all colliders cancels its press without sending an Up
                    // event.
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
        buttonState = 0;
        buttonEndTime = endDelay;
        touchID = -1;
        // Only these three players poll touches; every other platform relies on the OnMouse
        // callbacks.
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
        // Reads the clip from this object's AudioSource once; taps play it through AudioManager
        // rather than through that source.
        soundFX = gameObject.audio.clip;
        downEvent = name + "_Down";
        upEvent = name + "_Up";
        holdEvent = name + "_Hold";
        tapEvent = name + "_Tap";
    }

    /// <summary>
    /// Returns early while disabled or while inputs are not allowed, which also pauses the tap
    /// window countdown.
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
                // Hold timing needs mouseOver, which in this class only _inputOverMe sets, and a
                // press in state 1; Hold fires once per press because mouseHold stays true until
                // release or cancel.
                if(mouseOver && buttonState == 1) {
                    buttonDownTime += Time.deltaTime;
                    if(!mouseHold) {
                        if(buttonDownTime > holdDelay) {
                            _hideAllButtons();
                            mouseHold = true;
                            // Falls back to the idle object when no hold object is assigned.
                            if(buttonHold) {
                                buttonHold.SetActive(true);
                            } else if(buttonIdle) {
                                buttonIdle.SetActive(true);
                            }
                            HudEventsManager.Instance.Dispatch(this, holdEvent);
                        }
                    }
                }
            }
            if(mouseTap) {
                // With 0.05 s frames the window value goes 0.0833, 0.0333, then -0.0167, so it
                // closes on the third frame.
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
        // Runs once per entry: after the first OnMouseOver call, the mouseOver guard turns the
        // per-frame calls into no-ops until exit clears it.
        if(isEnable && !mouseOver) {
            mouseOver = true;
            _hideAllButtons();
            if(buttonOver) {
                buttonOver.SetActive(true);
            }
        }
    }

    private void _inputDownMe(int touchID) {
        // A second down while already down is ignored; the Down event and timer reset need
        // buttonState 0, so they happen once per press.
        if(isEnable && !mouseDown) {
            mouseDown = true;
            _hideAllButtons();
            if(buttonDown) {
                buttonDown.SetActive(true);
            }
            if(buttonState == 0) {
                buttonState = 1;
                buttonDownTime = 0.0f;
                HudEventsManager.Instance.Dispatch(this, downEvent);
            }
        }
    }

    /// <summary>
    /// Up is sent on every enabled release, even one with no press in state 1, while Tap needs
    /// state 1, no hold and no open tap window. E.g. a release after 0.4 s sends Tap then Up; after
    /// 1.2 s Hold has already fired, so only Up is sent.
    /// </summary>
    private void _inputUpMe(int touchID) {
        if(isEnable) {
            if(buttonState == 1) {
                if(mouseHold) {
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
                    }
                }
            }
            HudEventsManager.Instance.Dispatch(this, upEvent);
            buttonState = 0;
            mouseDown = false;
            mouseHold = false;

            _hideAllButtons();
            if(isEnable) {
                if(mouseOver) {
                    if(buttonOver) {
                        buttonOver.SetActive(true);
                    }
                } else {
                    if(buttonIdle) {
                        buttonIdle.SetActive(true);
                    }
                }
            } else {
                if(buttonDisable) {
                    buttonDisable.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Cancels the press without Up or Tap, clearing every flag and the tap window; touch handling
    /// also calls it when the owning finger leaves.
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
