// Stand-in for the Unity engine: the UI components. As the stand-in for the renderer, a text
// prints a line when it shows new content.
namespace UnityEngine.UI
{
    /// <summary>
    /// At the end of a frame, a text that is shown with other content than it last showed prints it.
    /// </summary>
    public class Text : Component
    {
        private string content = string.Empty;
        private string shown;

        public Color color { get; set; } = new Color(1, 1, 1);

        public string text
        {
            get { return content; }
            set
            {
                content = value;
                OnChanged();
            }
        }

        internal override void OnChanged()
        {
            Host.AtEndOfFrame(Render);
        }

        private void Render()
        {
            string now = gameObject.activeInHierarchy ? content : null;
            if (now != shown && !string.IsNullOrEmpty(now))
            {
                Host.Print("text", gameObject.Path + ": " + now);
            }
            shown = now;
        }
    }

    public class Image : Component
    {
        public Color color { get; set; } = new Color(1, 1, 1);
    }

    public class Button : Component
    {
        public bool interactable { get; set; } = true;
    }
}
