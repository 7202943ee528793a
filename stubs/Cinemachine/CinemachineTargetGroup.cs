// Stand-in for Cinemachine's CinemachineTargetGroup: keeps the group's members with their weight and radius.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public List<Target> m_Targets = new List<Target>();

        // A transform already in the group is not added twice.
        public void AddMember(Transform t, float weight, float radius)
        {
            foreach (Target member in m_Targets) if (member.target == t) return;
            m_Targets.Add(new Target { target = t, weight = weight, radius = radius });
        }
    }
}
