// Stand-in for Cinemachine's CinemachineVirtualCamera: keeps one pipeline component per type; moves no camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        readonly Dictionary<Type, object> components = new Dictionary<Type, object>();

        public T GetCinemachineComponent<T>() where T : class, new()
        {
            object component;
            if (!components.TryGetValue(typeof(T), out component))
            {
                // Made on demand; Cinemachine returns null when the pipeline lacks it.
                component = new T();
                components[typeof(T)] = component;
            }
            return (T)component;
        }
    }

    public class CinemachineFramingTransposer
    {
        public float m_ScreenY = 0.5f;
        public float m_SoftZoneHeight = 0.8f;
    }
}
