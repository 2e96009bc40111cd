using System;

public class EventRelay : Singleton<EventRelay> {
    public static event Action EventSceneEnter;

    public static void RaiseSceneEnter() {
        if (EventSceneEnter != null) {
            EventSceneEnter();
        }
    }
}
