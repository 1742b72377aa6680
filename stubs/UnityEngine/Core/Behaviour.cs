// Stand-in for UnityEngine.Behaviour (Unity engine).
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                if (gameObjectField != null && !destroyed)
                    Engine.SyncComponent(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && gameObjectField != null && gameObjectField.activeInHierarchy && !destroyed; }
        }
    }
}
