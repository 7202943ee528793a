// Stand-in for FMOD.Studio.System: keeps the values of the global parameters by name.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct System
    {
        internal static readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void setParameterByName(string name, float value)
        {
            parameters[name] = value;
        }

        /// <summary>0 for a parameter never set.</summary>
        public void getParameterByName(string name, out float value)
        {
            parameters.TryGetValue(name, out value);
        }
    }
}
