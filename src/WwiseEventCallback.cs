/*
 * Wraps an Action to run when a Wwise event ends: PostEventCallback expects a WwiseEventCallback
 * as its cookie and invokes FinishCallback only for AK_EndOfEvent, ignoring other cookies,
 * callback types and a null action.
 */
using System;

public class WwiseEventCallback
{
    public WwiseEventCallback(System.Action finishCallback) {
		FinishCallback = finishCallback;
	}
	
	public System.Action FinishCallback {
		get;
		set;
	}
	
	
    public static void PostEventCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo)
    {
        WwiseEventCallback eventCallback = in_cookie as WwiseEventCallback;
        if (eventCallback != null)
        {
            switch (in_type)
            {
                case AkCallbackType.AK_EndOfEvent:
				if (eventCallback.FinishCallback != null) {
					eventCallback.FinishCallback.Invoke();
				}
				break;
            }
        }
    }

}
