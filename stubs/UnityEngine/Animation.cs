// Stand-in for Unity's legacy Animation: clips with a length, float curves on components of the
// animated hierarchy and events that call the object's scripts when engine time reaches them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public int intParameter;
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        /// <summary>
        /// The length is set by hand and is not tied to the curves or events. In Unity,
        /// AnimationClip.length is read-only and comes from the clip's own keys.
        /// </summary>
        public float length { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
            events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>
        /// Animates a float property of the component of that type on the child at the path
        /// ("" is the animated object itself, "A/B" a grandchild).
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add((relativePath, type, propertyName, curve));
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField]
        List<AnimationClip> _clips = new List<AnimationClip>();
        AnimationClip _playing;
        double _startTime;
        int _nextEvent;

        /// <summary>
        /// The name of the clip played last, for whoever watches the screen.
        /// </summary>
        public string lastPlayed { get; private set; } = "";

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            _clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            return _clips.Find(c => c.name == name);
        }

        public bool Play(string animation)
        {
            AnimationClip clip = GetClip(animation);
            if (clip == null)
            {
                Debug.LogError(string.Format("The animation state {0} could not be played because it couldn't be found!", animation));
                return false;
            }
            _playing = clip;
            _startTime = Engine.time;
            _nextEvent = 0;
            lastPlayed = animation;
            return true;
        }

        internal void Advance(double now)
        {
            AnimationClip clip = _playing;
            if (clip == null)
            {
                return;
            }
            float elapsed = (float)(now - _startTime);
            foreach ((string path, Type type, string property, AnimationCurve curve) in clip.curves)
            {
                Sample(path, type, property, curve.Evaluate(elapsed));
            }
            while (_playing == clip && _nextEvent < clip.events.Count && clip.events[_nextEvent].time <= elapsed + 1e-4f)
            {
                AnimationEvent evt = clip.events[_nextEvent++];
                Fire(evt);
            }
            if (_playing == clip && elapsed >= clip.length)
            {
                _playing = null;
            }
        }

        void Sample(string path, Type type, string property, float value)
        {
            Transform target = transform;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                target = target.children.Find(t => t.name == part);
                if (target == null)
                {
                    return;
                }
            }
            Component component = target.GetComponent(type);
            // The property name is looked up as a C# property by reflection. Unity's SetCurve
            // binds to serialized property names such as m_LocalPosition.x instead.
            PropertyInfo p = component?.GetType().GetProperty(property);
            if (p != null)
            {
                p.SetValue(component, value);
            }
        }

        void Fire(AnimationEvent evt)
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b && (Engine.FindMethod(b.GetType(), evt.functionName, 1) != null || Engine.FindMethod(b.GetType(), evt.functionName, 0) != null))
                {
                    Engine.Call(b, evt.functionName, Engine.FindMethod(b.GetType(), evt.functionName, 1) != null ? (object)evt.intParameter : null);
                    return;
                }
            }
            Debug.LogError(string.Format("AnimationEvent '{0}' on animation '{1}' has no receiver!", evt.functionName, _playing?.name));
        }
    }
}
