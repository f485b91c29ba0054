// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem): the host delivers input itself.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
    }

    // Only its enabled flag (from Behaviour) is used: the map turns input off while it loads a world.
    public class EventSystem : UIBehaviour
    {
    }
}
