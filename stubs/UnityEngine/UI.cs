// Stands in for the Unity engine: UI elements, drag events and tilemaps, as plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.UI
{
    /// <summary>Adding one gives the object a RectTransform.</summary>
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// The value is stored as given, unlike Unity's Slider, which keeps it between minValue and
        /// maxValue (0 and 1 by default).
        /// </summary>
        public float value;
    }

    public class Scrollbar : Behaviour
    {
        float barSize;
        /// <summary>Kept within 0 to 1.</summary>
        public float size { get => barSize; set => barSize = Math.Clamp(value, 0, 1); }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tilemap : Component
    {
        readonly Dictionary<(int, int, int), TileBase> tiles = new Dictionary<(int, int, int), TileBase>();
        public void SetTile(Vector3Int position, TileBase tile) => tiles[(position.x, position.y, position.z)] = tile;
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue((position.x, position.y, position.z), out TileBase t) ? t : null;
    }
}
