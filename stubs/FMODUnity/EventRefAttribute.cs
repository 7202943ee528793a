// Stand-in for FMODUnity.EventRefAttribute: marks a string field holding an FMOD event path.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
