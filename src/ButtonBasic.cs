/*
 * Makes an object act as a button that tints its renderer material by state and dispatches named
 * events to HudEventsManager. Mouse input arrives through Unity's OnMouse callbacks, and on
 * Android, iPhone and WP8 players touches are also raycast in Update. Both paths feed the same
 * private handlers. buttonState is 0 when idle and 1 while pressed. A release sends the name_Up
 * event, preceded by name_Tap unless the press had become a hold. No input is handled until
 * allowInputs is set, and the handlers also ignore input while the button is disabled.
 */
using UnityEngine;

public class ButtonBasic : MonoBehaviour {
	#region 属性
	
	public int buttonID;
	public bool isEnable;
	public bool mouseOver;
	public bool mouseDown;
	public bool mouseTap;
	public bool mouseHold;
	public Color colorOver;
	public Color colorDown;
	public Color colorIdle;
	public Color colorDisable;
	public Camera inputCamera;

	#endregion

	#region 常数
	/// <summary>
	/// Seconds a press must last, with the pointer still over the button, before the Hold event
	/// fires.
	/// </summary>
	protected const float holdDelay = 2f;
	/// <summary>
	/// Seconds mouseTap stays set after a tap; another release within that window sends Up but no
	/// second Tap, e.g. two releases 0.1 seconds apart give one Tap.
	/// </summary>
	protected const float endDelay = 0.1333f;
	#endregion
	protected int buttonState;
	protected float buttonDownTime;
	protected float buttonTapTime;
	protected float buttonEndTime;
	protected bool isMobile;
	protected bool hasMaterial;
	protected AudioClip soundFX = null;
	protected string downEvent = string.Empty;
	protected string upEvent = string.Empty;
	protected string holdEvent = string.Empty;
	protected string tapEvent = string.Empty;
	/// <summary>
	/// Gates both Update's processing and the mouse callbacks; it starts false and nothing here
	/// sets it, so the button stays inert until other code does.
	/// </summary>
	[HideInInspector]
	public bool allowInputs = false;
	/// <summary>
	/// Finger that currently owns the press, or -1 when no touch holds the button.
	/// </summary>
	protected int touchID = -1;
	/// <summary>
	/// 设置按钮可以使用
	/// </summary>
	/// <param name="enable">是否开启按钮</param>
	public void SetEnable( bool enable ){
		isEnable = enable;
		if( isEnable ){
			if( hasMaterial )
				renderer.material.color = colorIdle;
		}
		else{
			if( hasMaterial )
				renderer.material.color = colorDisable;
		}
		// Enabling or disabling also cancels any press, hover, tap or hold in progress.
		buttonState = 0;
		mouseDown = false;
		mouseOver = false;
		mouseTap = false;
		mouseHold = false;
		buttonDownTime = 0f;
		buttonEndTime = endDelay;
	}

	public bool IsEnable( ){
		return isEnable;
	}

	/// <summary>
	/// Replaces every material slot with the one loaded material, keeping the slot count; ignored
	/// while disabled.
	/// </summary>
	public void SetMaterial( string materialName ){
		if( isEnable ){
			if( !!renderer ){
				Material mat = Resources.Load( materialName ) as Material;
				Material[] mMats = new Material[renderer.materials.Length];
				for( int i=0; i<renderer.materials.Length; i++ ){
					mMats[i] = mat;
				}
				renderer.materials = mMats;
			}
		}
	}

	public int GetTouchID(){
		if( isMobile )
			return touchID;
		return -1;
	}

	/// <summary>
	/// Hits are matched by collider name, so objects sharing this name all react. Only a Began
	/// touch claims the button, and only that finger's Ended releases it. The owning finger's touch
	/// whose ray hits nothing, or that ends off the button, cancels the press without an Up event.
	/// At most one event is handled per frame.
	/// </summary>
	private void _handleMobileInputs(){
		if( !!inputCamera ){
			foreach( Touch t in Input.touches ){
				Ray touchRay = inputCamera.ScreenPointToRay( t.position );
				// RaycastAll returns every collider within 100 units along the ray, not just the
				// nearest, so a button behind another collider is still matched.
				RaycastHit[] hits = Physics.RaycastAll( touchRay, 100f );
				if( hits.Length == 0 ){
					if( t.fingerId == touchID ){
						touchID = -1;
						_inputExitMe( t.fingerId );
					}
				}
				else{ 
					foreach(RaycastHit hit in hits){
						if(hit.collider.name == name){
							if( touchID < 0 ){
								if( t.phase == TouchPhase.Began ){
									//当前触摸还没有对准任何热区
									touchID = t.fingerId;
									_inputDownMe( t.fingerId );
									// Returning ends this frame's touch processing, so later
									// touches in the list wait for the next frame.
									return;
								}
							}
							else if( touchID >= 0 ){
								if( t.phase == TouchPhase.Ended ){
									if( t.fingerId == touchID ){
										_inputUpMe( t.fingerId );
										touchID = -1;
										return;
									}
								}
							}
						}
					}
					if( t.phase == TouchPhase.Ended && t.fingerId == touchID ){
						// The owning finger lifted over other colliders only: the press is cancelled.
						touchID = -1;
						_inputExitMe( t.fingerId );
					}
				}
			}
		}
	}

	void Start () {
		// A zero buttonID is replaced by the instance ID, so unassigned buttons still get distinct
		// IDs.
		if( buttonID == 0 )
			buttonID = GetInstanceID();
		mouseDown = false;
		mouseOver = false;
		mouseHold = false;
		buttonState = 0;
		buttonTapTime = 0.0f;
		buttonEndTime = endDelay;
		touchID = -1;

		//如果对象绑定的模型材质数量不为0
		if( renderer.materials.Length > 0 )
			hasMaterial = true;

		switch( Application.platform ){
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.WP8Player:
			isMobile = true;
			break;
		default:
			isMobile = false;
			break;
		}

		if( !isEnable ){
			if( hasMaterial )
				renderer.material.color = colorDisable;
		}
		else{
			if( hasMaterial )
				renderer.material.color = colorIdle;
		}

		// The tap sound is the clip on this object's AudioSource; event names derive from the
		// object's name, e.g. an object named Play sends Play_Down and Play_Tap.
		soundFX = this.gameObject.audio.clip;
		downEvent = name+"_Down";
		upEvent = name+"_Up";
		holdEvent = name+"_Hold";
		tapEvent = name+"_Tap";
	}
	
	// Update is called once per frame
	void Update () {
		if( isEnable ){
			//如果不允许输入
			if( !allowInputs )
				//退出
				return;
			//移动设备平台下的输入处理
			if( isMobile ){
				_handleMobileInputs();
			}
			//如果按钮已经按下并且鼠标在对象上，并且按钮状态为按下
			if( mouseDown && mouseOver && buttonState == 1 ){
				//按下计时并且當前事件尚未传达
				buttonDownTime += Time.deltaTime;
				// Hold fires once per press, on the first frame past 2 seconds, and only while
				// mouseDown and mouseOver both stay true; mouseOver is set only through
				// OnMouseOver.
				if( !mouseHold && buttonDownTime>holdDelay ){
					//鼠标位于之上，标记为拖拽按钮
					mouseHold = true;
					//传递事件
					HudEventsManager.Instance.Dispatch( this, holdEvent );
				}
			}
			//如果按钮已经被点击，通知传递结束
			if( mouseTap ){
				buttonEndTime -= Time.deltaTime;
				if( buttonEndTime < 0f ){
					buttonEndTime = endDelay;
					mouseTap = false;
				}
			}
		}
	}

	//鼠标或触摸处理
	#region
	//触摸或鼠标放置处理函数
	private void _inputOverMe( int touchID ){
		if( isEnable ){
			//如果尚未标记为放置
			if( !mouseOver ){
				//放置有效
				mouseOver = true;
				if( hasMaterial ){
					//如果绑定材质球，改变材质的颜色
					renderer.material.color = colorOver;
				}
			}
		}
	}
	//触摸或鼠标按下处理函数
	private void _inputDownMe( int touchID ){
		if( isEnable ){
			//如果尚未标记为按下
			if( !mouseDown ){
				//按下有效
				mouseDown = true;
				// The Down event and the colour change happen only on the transition from idle.
				if( buttonState == 0 ){
					//如果尚未按下，标记为等待
					buttonState = 1;
					//重置按钮传达持续时间
					buttonDownTime = 0f;
					if( hasMaterial ){
						//如果绑定材质球，改变材质的颜色
						renderer.material.color = colorDown;
					}
					//传达按下事件
					HudEventsManager.Instance.Dispatch( this, downEvent );
				}
			}
		}
	}
	//触摸或鼠标放起处理函数
	private void _inputUpMe( int touchID ){
		// Up is sent on every release while enabled, even if no press started here; state then
		// returns to idle and the colour follows the hover flag.
		if( isEnable ){
			if( buttonState == 1 ){
				//如果按钮正处在按下的过程中
				if( mouseHold ){
					//如果按钮为拖拽按下状态
					//认定点击结束
					if( mouseTap )
						mouseTap = false;
				}
				else{
					//如果尚未标记为点击状态
					if( !mouseTap ){
						//标记为点击
						mouseTap = true;
						//设定点击传达持续时间
						buttonEndTime = endDelay;
						if( !!soundFX )
							AudioManager.Instance.PlayClip( soundFX, Vector3.zero );
						//传达点击事件
						HudEventsManager.Instance.Dispatch( this, tapEvent );
					}
				}
			}
			//传达点击结束事件
			HudEventsManager.Instance.Dispatch( this, upEvent );
			//按钮状态重置为空闲
			buttonState = 0;
			//按下标志重置
			mouseDown = false;
			//长按标志重置
			mouseHold = false;
			if( hasMaterial ){
				//如果绑定材质球
				if( isEnable ){
					//如果为可用
					if( mouseOver ){
						//放置中
						renderer.material.color = colorOver;
					}
					else{
						//空闲
						renderer.material.color = colorIdle;
					}
				}
				else{
					//如果为禁用
					renderer.material.color = colorDisable;
				}
			}
		}
	}
	//触摸或鼠标撤销处理函数
	private void _inputExitMe( int touchID ){
		// Exit resets everything, including the tap window, and sends no event.
		if( isEnable ){
			//撤销时全部状态重置
			mouseTap = false;
			mouseOver = false;
			mouseDown = false;
			mouseHold = false;
			buttonState = 0;
			buttonEndTime = endDelay;
			if( hasMaterial ){
				renderer.material.color = colorIdle;
			}
		}
	}
	//触摸或鼠标拖拽处理函数
	private void _inputDragMe( int touchID ){
		if( isEnable ){
		}
	}
	//以下为unity侦测到的鼠标事件，重定向到对应的鼠标或触摸处理函数
	private void OnMouseOver(){
		if( allowInputs )
			_inputOverMe(0);
	}
	private void OnMouseDown(){
		if( allowInputs )
			_inputDownMe(0);
	}
	private void OnMouseUp(){
		if( allowInputs )
			_inputUpMe(0);
	}
	private void OnMouseExit(){
		if( allowInputs )
			_inputExitMe(0);
	}
	private void OnMouseDrag(){
		if( allowInputs )
			_inputDragMe(0);
	}
	#endregion
}
