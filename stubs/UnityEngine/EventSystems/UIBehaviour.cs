// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI).
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the lifecycle methods as protected virtuals.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
