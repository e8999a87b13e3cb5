/*
 * Stand-in for Unity's physics, rendering and animation components. A collider is a sphere that
 * the frame loop checks for overlaps; Rigidbody and ConfigurableJoint only hold their values, as
 * the rope is not simulated; a renderer's material and an animator keep what they are given.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component { }

    public class SphereCollider : Collider {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component { }

    public class ConfigurableJoint : Component {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
    }

    public class Material : Object {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public Color color;

        public void SetInt(string name, int value) { m_Ints[name] = value; }

        public int GetInt(string name) {
            int value;
            m_Ints.TryGetValue(name, out value);
            return value;
        }
    }

    public class MeshRenderer : Component {
        Material m_Material;

        /// <summary>The renderer's own material, made on first use.</summary>
        public Material material { get { return m_Material ?? (m_Material = new Material()); } }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public bool GetBool(string name) {
            bool value;
            m_Bools.TryGetValue(name, out value);
            return value;
        }
    }

    public class Camera : Behaviour {
        /// <summary>The first active, enabled camera.</summary>
        public static Camera main {
            get {
                foreach (Camera c in FindObjectsOfType<Camera>()) {
                    if (c.enabled) return c;
                }
                return null;
            }
        }
    }
}
