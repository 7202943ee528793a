// Stand-in for FMOD.Studio.Bus: a mixer bus by path; the stand-in keeps which buses are muted.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct Bus
    {
        public static readonly HashSet<string> Muted = new HashSet<string>();

        readonly string path;

        internal Bus(string path)
        {
            this.path = path;
        }

        public void setMute(bool mute)
        {
            if (mute) Muted.Add(path);
            else Muted.Remove(path);
        }
    }
}
