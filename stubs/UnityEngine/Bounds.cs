// Stand-in for the game engine's Bounds (UnityEngine): an axis-aligned box (centre and half size)
// as the game's collision code and the stand-in's Renderer.bounds use it.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_center;
        private Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        public Vector3 center { get { return m_center; } }

        /// <summary>Half the size.</summary>
        public Vector3 extents { get { return m_extents; } }

        public Vector3 size { get { return m_extents * 2f; } }
        public Vector3 min { get { return m_center - m_extents; } }
        public Vector3 max { get { return m_center + m_extents; } }

        private void SetMinMax(Vector3 min, Vector3 max)
        {
            m_extents = (max - min) * 0.5f;
            m_center = min + m_extents;
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                      new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        /// <summary>Grows the box to hold the other box.</summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        /// <summary>The squared distance from the point to the box; 0 inside.</summary>
        public float SqrDistance(Vector3 point)
        {
            float dx = Math.Max(0f, Math.Abs(point.x - m_center.x) - Math.Abs(m_extents.x));
            float dy = Math.Max(0f, Math.Abs(point.y - m_center.y) - Math.Abs(m_extents.y));
            float dz = Math.Max(0f, Math.Abs(point.z - m_center.z) - Math.Abs(m_extents.z));
            return dx * dx + dy * dy + dz * dz;
        }

    }
}
