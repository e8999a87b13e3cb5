/*
 * Moves the panel by each drag's pointer delta, so it follows the cursor while dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prototype.NetworkLobby
{
    public class DraggablePanel : MonoBehaviour, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            this.transform.Translate(eventData.delta);
        }
    }
}
