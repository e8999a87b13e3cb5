/*
 * Makes sure the scene can take UI input by creating an event system with a forced standalone
 * input module when none exists on wake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prototype.NetworkLobby
{
    public class EventSystemChecker : MonoBehaviour
    {
        void Awake()
        {
            if (!FindObjectOfType<EventSystem>())
            {
                GameObject es = new GameObject("EventSystem");
                es.AddComponent<EventSystem>();
                es.AddComponent<StandaloneInputModule>().forceModuleActive = true;
            }
        }
    }
}
