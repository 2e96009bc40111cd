// Stand-in for the Unity engine: sound, animation and drawing only print or keep what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public void Play() { Console.WriteLine("[sound] " + name + " plays " + clip); }
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("[sound] " + name + " plays " + clip); }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
    }

    public class Material : Object {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetTexture(string name, Texture2D value) { values[name] = value; }
    }

    public class Texture2D : Object { }

    public class Sprite : Object {
        public Texture2D texture;
    }

    public class Renderer : Component {
        public bool enabled = true;
        [SerializeField]
        private Material _material;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer {
        public int positionCount;
        public Vector3[] positions = new Vector3[0];
        public void SetPosition(int index, Vector3 position) {
            if (positions.Length < positionCount) {
                Array.Resize(ref positions, positionCount);
            }
            positions[index] = position;
        }
        public void SetPositions(Vector3[] positions) {
            this.positions = (Vector3[])positions.Clone();
            positionCount = positions.Length;
        }
    }

    public class ParticleSystem : Component { }

    /// Drawn in the editor only, so nothing is drawn here.
    public static class Gizmos {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class RectTransform : Component {
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }
    }
}

namespace UnityEngine.Audio {
    public class AudioMixerSnapshot : Object {
        public void TransitionTo(float timeToReach) { Console.WriteLine("[sound] snapshot " + name); }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Color color = new Color(1, 1, 1);
    }

    public class LayoutElement : Behaviour {
        public float preferredWidth;
    }
}
