using System.Collections.Generic;
using EvbeNia;
using UnityEngine;

public class SwTouch {
	
	public int fingerId;
	public bool isAvailable;
	public bool isActive;
	public Vector3 touchPos;
	public Vector3 lastTouchPos;
	public Vector3 touchPosDelta;
	public SwEnemyFsm touchable;
	
	public SwTouch() {
		touchable = null;
		fingerId = -1;
		isAvailable = false;
		isActive = false;
		touchPos = new Vector3(0, 0, 0);
		lastTouchPos = touchPos;
		touchPosDelta = new Vector3(0, 0, 0);
	}
	
}

public class SwMouse {
	
	public Vector3 mousePos;
	public Vector3 lastMousePos;
	public Vector3 mousePosDelta;
	public SwEnemyFsm touchable;
	
	public SwMouse() {
		mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
		lastMousePos = this.mousePos;
		mousePosDelta = new Vector3(0, 0, 0);
		touchable = null;
	}
	
	
}

public class SwTouchHandler : LgBaseClass 
{
	
	private int maxTouches = 1;
	private bool forceUpdate;
	public List <SwTouch> Touches;
	public SwMouse mouseData;
	
	
	public SwTouchHandler() {
		Touches = new List<SwTouch>();
		mouseData = new SwMouse();
	}

	public void Start () 
	{
		forceUpdate = false;
		Touches.Clear();
		for (int i = 0; i < maxTouches; i++) {
			SwTouch testTouch = new SwTouch();
			Touches.Add(testTouch);
		}
	}
	
	
	public bool GetForceUpdate () 
	{
		return forceUpdate;
	}
	
	public List <SwTouch> GetTouches () 
	{
		return Touches;
	}
	
	public void ClearTouches () 
	{
		for (int i = 0; i < Touches.Count; i++) {
			Touches[i].fingerId = -1;
			Touches[i].isAvailable = false;
			Touches[i].isActive = false;
		}
	}
		
	private int FindTouchIndex (int fingerId)
	{
		for (int i = 0; i < Input.touchCount; i++) {
			if(Input.GetTouch(i).fingerId == fingerId) {
				return i;
			}
		}
		return -1;
	}
	
	#if UNITY_EDITOR || UNITY_STANDALONE
	#elif UNITY_ANDROID || UNITY_IPHONE || UNITY_BLACKBERRY
	
	public bool UpdateTouchables (ref List<SwEnemyFsm> enemyPool) {
		bool hit = false;
		
		UpdateTouchesList();
		
		if(forceUpdate) {
			foreach (SwTouch tempTouch in Touches) {
				
				int touchIndex = FindTouchIndex(tempTouch.fingerId);
				if(tempTouch.fingerId != -1 && touchIndex < 0) {continue;}
				
				//Update any active touches
				if(tempTouch.isActive) {
					tempTouch.lastTouchPos = tempTouch.touchPos;
					tempTouch.touchPos = Input.GetTouch(touchIndex).position;
					tempTouch.touchPos = SwGameUtils.ToDroidScreenCoords(tempTouch.touchPos);
					tempTouch.touchPosDelta = tempTouch.touchPos - tempTouch.lastTouchPos;
					
					if(tempTouch.touchable == null) {
						RaycastHit hitData;
		               	Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(touchIndex).position);
						if (Physics.Raycast(ray, out hitData)) {
							for(int i = 0; i < enemyPool.Count; i++) {
								if(hitData.transform == enemyPool[i].sprite.animatedObject.transform.GetChild(0).transform) {
									tempTouch.touchable = enemyPool[i];
									tempTouch.touchable.SetPosition(tempTouch.touchPos.x, tempTouch.touchPos.y);
									tempTouch.touchable.PickupEnemy();
									
									tempTouch.isAvailable = false;
								}
							}
						}
					} else {
						tempTouch.touchable.SetPosition(tempTouch.touchPos.x, tempTouch.touchPos.y);
					} 

					
				} else {
					//If the touch was just removed and is still dragging the unit then throw it in the right dierction
					if(tempTouch.touchable != null) {
						tempTouch.touchable.ThrowEnemy(tempTouch.touchPosDelta * 0.8f);
						tempTouch.touchable = null;
					}
				}
			}
		}
		
		return hit;
	}
	
	#endif

	public void UpdateTouchesList () 
	{
		forceUpdate = false;
		if(Input.touchCount > 0) {
			forceUpdate = true;
			foreach (Touch tempTouch in Input.touches) {
				if(tempTouch.phase == TouchPhase.Canceled || tempTouch.phase == TouchPhase.Ended) {
					for (int i = 0; i < maxTouches; i++) {
						if(Touches[i].fingerId == tempTouch.fingerId) {
							Touches[i].fingerId = -1;
							Touches[i].isActive = false;
							Touches[i].isAvailable = false;
						}
					}
				} else {
					for (int i = 0; i < maxTouches; i++) {
						if(Touches[i].fingerId == -1) {
							Touches[i].fingerId = tempTouch.fingerId;
							Touches[i].isAvailable = true;
							Touches[i].isActive = true;
							Touches[i].touchPos = new Vector3(tempTouch.position.x, tempTouch.position.y, 0);
							Touches[i].lastTouchPos = Touches[i].touchPos;
							Touches[i].touchPosDelta = new Vector3(0, 0, 0);
							break;
						} else {
							int touchIndex = FindTouchIndex(Touches[i].fingerId);
							if(touchIndex >= 0 && (Input.GetTouch(touchIndex).phase == TouchPhase.Canceled || Input.GetTouch(touchIndex).phase == TouchPhase.Ended)) {
								Touches[i].fingerId = -1;
								Touches[i].isActive = false;
								Touches[i].isAvailable = false;
								continue;
							}
						}
					}
				}
			}
		} else {
			ClearTouches();
		}
	}
}
