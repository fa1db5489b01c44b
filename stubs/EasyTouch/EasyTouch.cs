// Stand-in for EasyTouch: its static touch events, raised by the host's touch commands. A touch that starts on an
// object with an enabled collider (seen by a touch camera) raises drag events with that object picked; otherwise
// swipe events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class ECamera
    {
        public Camera camera;
        public bool guiCamera;
        public ECamera(Camera cam, bool gui) { camera = cam; guiCamera = gui; }
    }

    public class Gesture
    {
        public Vector2 position, startPosition;
        public GameObject pickedObject;
    }

    public class EasyTouch : MonoBehaviour
    {
        public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight, Other, All }
        public delegate void TouchHandler(Gesture gesture);

        public static event TouchHandler On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap;
        public static event TouchHandler On_SwipeStart, On_Swipe, On_SwipeEnd;
        public static event TouchHandler On_DragStart, On_Drag, On_DragEnd;

        public List<ECamera> touchCameras = new List<ECamera>();
        static EasyTouch _instance;

        void Awake() => _instance = this;

        static Camera TouchCamera() =>
            (_instance ? _instance.touchCameras.Select(c => c.camera).FirstOrDefault(c => c) : null) ?? Camera.main;

        /// <summary>The object whose enabled collider holds this world point (the nearest to the camera first).</summary>
        public static GameObject Pick(Vector3 world) =>
            FindObjectsOfType<BoxCollider>().Where(c => c.enabled && c.bounds.Contains(world))
                .OrderBy(c => c.transform.position.z).Select(c => c.gameObject).FirstOrDefault();

        /// <summary>A touch from one screen point to another over a few frames, as a finger would make it.</summary>
        public static void Touch(Vector2 from, Vector2 to, int frames = 4)
        {
            Camera cam = TouchCamera();
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(from.x, from.y, 0)) : (Vector3)from;
            var g = new Gesture { startPosition = from, position = from, pickedObject = Pick(world) };
            bool moves = (to - from).magnitude > 1f;
            Raise(On_TouchStart, g);
            Raise(On_TouchDown, g);
            if (moves)
            {
                Raise(g.pickedObject != null ? On_DragStart : On_SwipeStart, g);
                for (int i = 1; i <= frames; i++)
                {
                    g.position = Vector2.Lerp(from, to, i / (float)frames);
                    Raise(g.pickedObject != null ? On_Drag : On_Swipe, g);
                    StandIn.Engine.Step();
                }
                Raise(g.pickedObject != null ? On_DragEnd : On_SwipeEnd, g);
            }
            Raise(On_TouchUp, g);
            if (!moves) Raise(On_SimpleTap, g);
            StandIn.Engine.Step();
        }

        static void Raise(TouchHandler handler, Gesture g)
        {
            if (handler == null) return;
            foreach (TouchHandler h in handler.GetInvocationList())
            {
                try { h(g); }
                catch (Exception ex) { StandIn.Engine.LogException(ex); }
            }
        }
    }
}
