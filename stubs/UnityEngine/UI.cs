// Stand-in for Unity's UI components (UnityEngine.UI: Text, Image, Button) and UnityEngine.Events.UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Unity's UnityEvent also runs listeners set in the Inspector; this stub keeps only the ones
    /// added through AddListener.
    /// </summary>
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
        internal UnityEvent Clone()
        {
            var e = (UnityEvent)MemberwiseClone();
            e.calls = new List<UnityAction>(calls);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static readonly Material defaultMaterial = new Material { name = "Default UI Material" };
        internal override bool NeedsRect => true;
        public Color color = Color.white;
        public bool raycastTarget = true;
        Material mat;
        public virtual Material material { get => mat ?? defaultMaterial; set => mat = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
        internal override bool NeedsRect => true;
        public bool interactable = true;
        Image img;
        // The button's target graphic; by default the Image on the same object, as the editor wires it.
        public Image image { get => img != null ? img : GetComponent<Image>(); set => img = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
