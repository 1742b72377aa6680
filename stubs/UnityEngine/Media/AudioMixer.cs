// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters keep the values set, by name.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// True and the value when the parameter has been set; false (value 0) when it never was.
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }
}
