// A plain stand-in for the part of the Unity engine's API that Ball calls; it is not Unity.
// The example plays the engine through its few hooks: Input.Hold, Time.time, MonoBehaviour.RunDueInvokes,
// MonoBehaviour.SendMessage and Application.quitCalled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z);

    public record struct Color(float r, float g, float b) {
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public enum KeyCode { W, S, D, UpArrow, DownArrow, LeftArrow }

    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // Sets the keys held in this frame; a key is down only in the first frame that it is held.
        public static void Hold(params KeyCode[] keys) {
            down = keys.Except(held).ToHashSet();
            held = keys.ToHashSet();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Time {
        public static float time;
        public static float deltaTime = 0.02f;
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Application {
        public static bool quitCalled;

        public static void Quit() {
            quitCalled = true;
        }
    }

    public class GameObject {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // An inactive object is out of the frames and the physics; its body comes back at rest.
        public void SetActive(bool value) {
            activeSelf = value;
            var body = GetComponent<Rigidbody2D>();
            if (!value && body != null) {
                body.velocity = new Vector2(0, 0);
            }
        }
    }

    public class Component {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        public Vector3 position;

        public void Translate(float x, float y, float z) {
            position = new Vector3(position.x + x, position.y + y, position.z + z);
        }
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity;

        // The force acts for one physics step on a mass of 1.
        public void AddForce(Vector2 force) {
            velocity = new Vector2(velocity.x + force.x * Time.deltaTime, velocity.y + force.y * Time.deltaTime);
        }
    }

    public class Collision2D {
        public Transform transform;
    }

    public class AudioSource : Component {
        public void Play() {
            Console.WriteLine("Ton: " + gameObject.name);
        }
    }

    public class MonoBehaviour : Component {
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();

        // Runs on the behaviour also while its object is inactive.
        public void Invoke(string methodName, float time) {
            invokes.Add((this, methodName, Time.time + time));
        }

        public static void RunDueInvokes() {
            foreach (var call in invokes.FindAll(call => call.due <= Time.time)) {
                invokes.Remove(call);
                call.target.SendMessage(call.method);
            }
        }

        // Calls the named method, private too, with the value as its argument if one is given.
        public void SendMessage(string methodName, object value = null) {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(this, value == null ? null : new[] { value });
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
        public Color color;
    }

    public class Button : Component {
    }
}
