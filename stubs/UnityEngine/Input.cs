// A plain stand-in of the Unity engine (not the engine): the mouse that the host sets, no touch
// screen, no IMGUI events, and an orthographic camera.
namespace UnityEngine
{
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        /// <summary>Set by the host: the pointer in screen pixels and whether the button is held.</summary>
        public static Vector3 mousePosition;
        public static bool mouseButton;
        static bool heldLastFrame;

        public static bool GetMouseButtonDown(int button) => mouseButton && !heldLastFrame;
        public static bool GetMouseButtonUp(int button) => !mouseButton && heldLastFrame;

        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;

        internal static void EndFrame() => heldLastFrame = mouseButton;
    }

    public class Event
    {
        public static Event current => null;
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; private set; }

        public float orthographicSize = 5;
        public int pixelWidth = 720, pixelHeight = 1280;

        public Camera() => main = this;

        float halfWidth => orthographicSize * pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth * 2 - 1) * halfWidth, c.y + (p.y / pixelHeight * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / halfWidth / 2 + 0.5f, (p.y - c.y) / orthographicSize / 2 + 0.5f, p.z - c.z);
        }
    }
}
