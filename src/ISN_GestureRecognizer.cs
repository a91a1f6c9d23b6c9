/*
 * Turns numeric string messages into swipe directions and raises them on OnSwipe from a singleton
 * that survives scene loads.
 */
using UnityEngine;

public class ISN_GestureRecognizer : SA.Common.Pattern.Singleton<ISN_GestureRecognizer> {


	public event System.Action<ISN_SwipeDirection> OnSwipe =     (ISN_SwipeDirection a) => {};


	void Awake() {
		DontDestroyOnLoad (gameObject);
	}

	void OnSwipeAction(string data) {
		// Non-numeric text throws here; any integer is cast to the enum without a range check.
		int dir_code = System.Convert.ToInt32(data);
		OnSwipe((ISN_SwipeDirection) dir_code);
	}



}
